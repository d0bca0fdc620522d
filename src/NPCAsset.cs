using UnityEngine;

/// <summary>
/// NPCs walk to their station object and stay; a stationed shop NPC opens its shop and quest.
/// Players wearing followProperty are followed.
/// </summary>
public class NPCAsset : UnitAsset
{
	public Sprite wantBubble;
	public ObjectAsset station;
	public ItemProperty followProperty;
	public IAPAsset[] shop;
	public QuestAsset quest;
}
