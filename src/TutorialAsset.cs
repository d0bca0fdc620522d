using UnityEngine;

/// <summary>
/// A prompt shown once: on game start (tutId 77701) or when objectCondition first enters the
/// inventory; nextTutorial follows after waitForNext seconds.
/// </summary>
public class TutorialAsset : ScriptableObject
{
	public int tutId;
	public string text;
	public ObjectAsset objectCondition;
	public TutorialAsset nextTutorial;
	public float waitForNext;
}
