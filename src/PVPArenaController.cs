/*
 * Holds the arena's battle flag: a new player clears it and subscribes to that player's death,
 * which clears it again; EnterBattle shows one translated message per second, then sets it.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

/// <summary>
/// The PVP arena: after a countdown the battle starts and players may hurt each other until this
/// player dies.
/// </summary>
public class PVPArenaController : MonoBehaviour
{
	[SerializeField]
	private int countdown = 3;

	bool battleMode;

	void Start()
	{
		GameController.instance.onPlayerCreated += GameController_instance_onPlayerCreated;
	}

	void GameController_instance_onPlayerCreated()
	{
		battleMode = false;
		GameController.instance.player.onPlayerDead += GameController_instance_player_onPlayerDead;
	}

	void GameController_instance_player_onPlayerDead()
	{
		battleMode = false;
	}

	public bool BattleMode
	{
		get { return battleMode; }
	}

	public void EnterBattle()
	{
		// Killing by tag stops a repeated call from running two countdowns.
		Timing.KillCoroutines("pvpCountdown");
		Timing.RunCoroutine(_Countdown(), "pvpCountdown");
	}

	IEnumerator<float> _Countdown()
	{
		// With countdown 3, messages show 3, 2, 1, a second apart.
		for (int i = countdown; i > 0; i--)
		{
			GameController.instance.hud.ui_Message.Show(string.Format(LanguageController.instance.Translate(Translations.kMatchStarts), i), false);
			yield return Timing.WaitForSeconds(1f);
		}
		battleMode = true;
	}
}
