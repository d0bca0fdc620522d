/*
 * Checks services through a fresh game per test, so a test can set backend fields before the game
 * starts or restart on the same data folder. Owned totals what the player holds, to tell whether
 * the prize wheel paid out. The other tests cover the startup server and time checks, the cloud
 * options with their daily load limit, uploads after a save, a forced update, and the clock's
 * lighting and music.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The prize wheel, the server check with the backend's uploads and reports, the cloud options,
/// and the day's turn to night.
/// </summary>
public class ServiceTests
{
	/// <summary>
	/// Gems and the stacks held in the inventory and the hotbar.
	/// </summary>
	static int Owned(GameController gc)
	{
		// Gems count one each, while a slot counts once whatever its quantity: 3 gems and two
		// stacks give 5.
		int count = gc.diamond.Count;
		for (int i = 0; i < Definitions.MAXSLOTS; i++)
			if (gc.inventory.HasItem(i))
				count++;
		for (int i = 0; i < 9; i++)
			if (gc.hotkey.GetInventorySlot(i).item != null)
				count++;
		return count;
	}

	[Fact]
	public void OnlyAnAdSpinOfTheWheelGivesAPrize()
	{
		Play play = new Play();
		play.StartWorld();
		play.Call("GameController", "ShowSpin");
		Assert.True(EngineHost.Find("Hud/mainSpinButton").activeSelf);
		play.Call("UI_GiftSpin", "Show");
		play.Call("UI_GiftSpin", "Spin");
		play.Wait(20f);
		// A spin without the ad pays nothing, even after 20 s of play.
		Assert.Equal(0, Owned(play.Gc));
		Assert.True(EngineHost.Find("watchAdSpinButton").activeSelf);
		play.Call("UI_GiftSpin", "WatchAdSpin");
		play.Call("UI_GiftSpin", "Spin");
		play.Wait(20f);
		Assert.True(Owned(play.Gc) > 0);
		play.NoExceptions();
	}

	[Fact]
	public void TheServerIsCheckedSavesUploadedAndRestoresLimitedToOneADay()
	{
		Play play = new Play();
		Assert.True(ServerController.IsUpdated);
		Assert.False(Helpers.TimeHacker());
		play.Call("UI_Options", "GoogleSignin");
		play.Call("UI_Options", "ClearCloud");
		play.Call("UI_Options", "SaveCloud");
		Assert.Contains("Message: Cloud Failed", play.Log.ToString());
		play.Call("UI_Options", "LoadCloud");
		play.Call("UI_Confirm", "Yes");
		play.Wait(1f);
		Assert.Contains("Message: Data Restored", play.Log.ToString());
		play.Call("UI_Options", "LoadCloud");
		// Clear, a failed save and one restore are allowed; the second load the same day is
		// refused with the limit message.
		Assert.Contains("Message: You have exceeded load limit.", play.Log.ToString());

		play.StartSlot(0);
		play.Gc.QuickSave();
		play.Call("UI_Multiplayer", "Connect");
		play.Wait(2f);
		string account = play.Gc.multiplayer.AccountID;
		// After a save and a connect, the backend holds the account's slot and global uploads and
		// a validation report keyed by the UID.
		Assert.True(GameBackend.Uploads.ContainsKey(account + "_S1"));
		Assert.True(GameBackend.Uploads.ContainsKey(account + "_SG"));
		Assert.Contains(GameBackend.Validations, v => v.Key == play.Gc.UID && v.Value.Contains("\"1000001\":"));
	}

	[Fact]
	public void AForcedUpdateToANewerVersionHoldsTheGameAtTheMenu()
	{
		GameBackend.Version = "1.5";
		GameBackend.ForceUpdate = true;
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// The German culture writes decimals with a comma, so version 1.5 must still read as 1.5.
		// The finally block restores the culture and the backend fields for later tests.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try
		{
			Play play = new Play();
			Assert.Equal(1.5f, ServerController.ServerVersion);
			Assert.Equal("Update is required", EngineHost.Find("UI_Confirm/message").GetComponent<TMPro.TextMeshProUGUI>().text);
			play.Call("UI_Confirm", "Yes");
			Assert.Contains("Open URL: market://details", play.Log.ToString());
			play.Call("Slot1", "onClick");
			Assert.False(play.Gc.IsPlaying());
			Assert.True(play.Gc.hud.ui_Confirm.Active);
		}
		finally
		{
			System.Globalization.CultureInfo.CurrentCulture = culture;
			GameBackend.Version = null;
			GameBackend.ForceUpdate = false;
		}
	}

	[Fact]
	public void DuskDarkensTheSurfaceAndPlaysTheNightMusic()
	{
		Play play = new Play();
		play.StartWorld();
		SpriteRenderer fov = EngineHost.Find("FovController").GetComponent<SpriteRenderer>();
		Assert.False(fov.enabled);
		// Waits eleven game hours, which the assertion expects to bring the clock to dusk.
		play.Wait((19 - 8) * TimeController.Instance.HourInSeconds);
		Assert.Equal(TimeController.TimeState.Dusk, TimeController.Instance.CurrentTimeState);
		Assert.True(fov.enabled);
		// Only the last music line counts, so earlier day music in the log does not match.
		Assert.EndsWith("Audio: music NightMusic (volume 0.25)", play.Log.ToString().Split('\n').Last(l => l.Contains("Audio: music")).Trim());
	}

	[Fact]
	public void AMorningLoadIsDay()
	{
		Play play = new Play();
		play.StartSlot(0);
		// A time record is written into the slot's save, and the slot is restarted on the same
		// data folder so it loads that record; the FOV overlay must then be off.
		ES2.Save<int>(new int[] { 1, 6 }, play.Gc.SlotSavePath + "&tag=time");
		play = new Play(play.DataDir);
		play.StartSlot(0);
		Assert.False(EngineHost.Find("FovController").GetComponent<SpriteRenderer>().enabled);
	}
}
