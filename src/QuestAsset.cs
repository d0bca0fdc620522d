using UnityEngine;

/// <summary>
/// Bring the required items to complete the quest for its reward; a quest with a prerequisite is
/// offered only once that one is completed.
/// </summary>
public class QuestAsset : ScriptableObject
{
	public int id;
	public string titleKey;
	public string descKey;
	public ItemRequirement[] required;
	public ObjectAsset reward;
	public int rewardQty = 1;
	public QuestAsset prerequisite;
}
