using UnityEngine;

/// <summary>
/// Counts the units the player kills; each kill gives its combat experience.
/// </summary>
public class StatsController : MonoBehaviour
{
	int kills;

	public void UnitKilled(Vector2 position, Objects unit, bool playerKilled)
	{
		if (!playerKilled)
			return;
		kills++;
		if (unit.asset.Exp > 0)
			GameController.instance.level.GainExp(LevelSkills.Combat, unit.asset.Exp);
	}
}
