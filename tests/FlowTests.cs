/*
 * Drives whole game flows through Play and EngineHost and checks both the screens and the saved
 * data: creating a character and reloading it, refusing a copied save, keeping a quick save across
 * a fresh Play, skill levels, the gem balance, the options panel and the opening tutorial. Each
 * test builds its own Play and reaches buttons and methods by object name and member name through
 * Call. Wait is used where a step needs time to pass.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class FlowTests
{
	[Fact]
	public void NewSlotCreatesTheCharacterAndTheNextStartLoadsIt()
	{
		Play play = new Play();
		play.Call("Slot1", "onClick");
		play.Wait(1f);
		// While the creator screen is open, Time.timeScale must be 0.01; it must be back at 1 once
		// the character is created.
		Assert.True(play.Gc.hud.ui_CharacterCreate.Active);
		Assert.Equal(0.01f, Time.timeScale);
		// From the starting look, the previous hair is Hair_3; one step forward on face gives
		// Face_1, which the spawned Player(Clone) must also wear.
		play.Call("prevHairButton", "onClick");
		Assert.Equal("Hair_3", EngineHost.Find("UI_CharacterCreate/hair").GetComponent<UnityEngine.UI.Image>().sprite.name);
		play.Call("nextHairButton", "onClick");
		play.Call("nextFaceButton", "onClick");
		Assert.Equal("Face_1", EngineHost.Find("UI_CharacterCreate/face").GetComponent<UnityEngine.UI.Image>().sprite.name);
		EngineHost.Type("nameInput", "Ann");
		play.Call("createButton", "onClick");
		Assert.Equal("Face_1", EngineHost.Find("Player(Clone)/Sprite/face").GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(play.Gc.hud.ui_CharacterCreate.Active);
		Assert.Equal(1f, Time.timeScale);
		// The first three strings saved under the pAsset tag must be "0", "1" and the typed name.
		Assert.Equal(new[] { "0", "1", "Ann" }, ES2.LoadArray<string>(play.Gc.SlotSavePath + "&tag=pAsset")[0..3]);

		play.Call("UI_Confirm/noButton", "onClick");
		play.Call("OptionsButton", "onClick");
		play.Call("returnToMenu", "onClick");
		Assert.False(play.Gc.IsPlaying());
		// Clicking Slot1 again after returning to the menu must skip the creator and load Ann with
		// the same face.
		play.Call("Slot1", "onClick");
		play.Wait(1f);
		Assert.False(play.Gc.hud.ui_CharacterCreate.Active);
		Assert.Equal("Ann", play.Gc.character.CharName);
		Assert.Equal("Face_1", EngineHost.Find("Player(Clone)/Sprite/face").GetComponent<SpriteRenderer>().sprite.name);
		play.NoExceptions();
	}

	[Fact]
	public void AnEmptyNameGivesAPlayerNumber()
	{
		Play play = new Play();
		// An empty name becomes Player_ followed by four digits, 1000 to 9999 by the pattern.
		play.StartSlot(1, "");
		Assert.Matches("^Player_[1-9][0-9]{3}$", play.Gc.character.CharName);
	}

	[Fact]
	public void ASlotMovedFromAnotherSlotIsRejected()
	{
		Play play = new Play();
		play.StartSlot(0);
		play.Gc.ReturnToMenu();
		// d.es is copied byte for byte to d2.es and slot "1" is played; after three seconds the
		// game must not be playing and the menu must be showing.
		File.Copy(Path.Combine(play.DataDir, "d.es"), Path.Combine(play.DataDir, "d2.es"));
		play.Call("GameController", "PlaySlot", "1");
		play.Wait(3f);
		Assert.False(play.Gc.IsPlaying());
		Assert.True(play.Gc.hud.menu.activeSelf);
	}

	[Fact]
	public void QuickSavedSlotComesBackAfterTheMenu()
	{
		Play play = new Play();
		play.StartSlot(0);
		play.Gc.inventory.AddToInventory(GameData.wood, 5);
		play.Gc.level.GainExp(LevelSkills.Farming, 60);
		play.Gc.diamond.AddDiamond(7);
		play.Gc.QuickSave();
		play.Gc.ReturnToMenu();

		// A new Play over the same DataDir sees only what QuickSave wrote: 5 wood, level 2 from 60
		// Farming experience, 7 diamonds and "7" on the label.
		play = new Play(play.DataDir);
		play.StartSlot(0);
		Assert.Equal(5, play.Gc.inventory.GetQuantityOf(GameData.wood));
		Assert.Equal(2, play.Gc.level.Level);
		Assert.Equal(7, play.Gc.diamond.Count);
		Assert.Equal("7", play.Gc.hud.ui_Diamonds.text);
		play.NoExceptions();
	}

	[Fact]
	public void ExperienceRaisesLevelsPastEachThreshold()
	{
		Play play = new Play();
		play.StartSlot(0);
		// 50 experience keeps CraftLevel at 0, one more point (51) reaches 1, and 500 more (551)
		// reaches 2.
		play.Gc.level.GainExp(LevelSkills.Crafting, 50);
		Assert.Equal(0, play.Gc.level.CraftLevel);
		play.Gc.level.GainExp(LevelSkills.Crafting, 1);
		Assert.Equal(1, play.Gc.level.CraftLevel);
		play.Gc.level.GainExp(LevelSkills.Crafting, 500);
		Assert.Equal(2, play.Gc.level.CraftLevel);
		play.Gc.hud.ui_Level.Show();
		Assert.Equal("2", EngineHost.Find("UI_Level/Crafting/level").GetComponent<TMPro.TextMeshProUGUI>().text);
		Assert.Contains("3", EngineHost.Find("UI_Level/levelText").GetComponent<TMPro.TextMeshProUGUI>().text);
		play.Gc.ReturnToMenu();
		// Slot 1 starts fresh, so its Crafting label must read "0", not slot 0's 2.
		play.StartSlot(1);
		Assert.Equal("0", EngineHost.Find("UI_Level/Crafting/level").GetComponent<TMPro.TextMeshProUGUI>().text);
	}

	[Fact]
	public void GemBalanceShowsAndAnImpossibleBalanceIsFlagged()
	{
		Play play = new Play();
		play.StartSlot(0);
		play.Gc.diamond.AddDiamond(10);
		play.Gc.diamond.RemoveDiamond(4);
		Assert.Equal("6", play.Gc.hud.ui_Diamonds.text);
		Assert.False(FController.Instance.FingGemHack);
		// The balance is 10 - 4 = 6, so removing 7 would take it below zero; only then must
		// FingGemHack turn true.
		play.Gc.diamond.RemoveDiamond(7);
		Assert.True(FController.Instance.FingGemHack);
	}

	[Fact]
	public void OptionsToggleSoundAndMusicSwitchLanguageAndMailSupport()
	{
		Play play = new Play();
		// Each Sound call flips the "sound" pref, 1 to 0 and back, and the off state dims
		// soundImage to alpha 0.4, compared to three decimals.
		play.Call("UI_Options", "Sound");
		Assert.Equal(0, PlayerPrefs.GetInt("sound", 1));
		Assert.Equal(0.4f, EngineHost.Find("UI_Options/soundImage").GetComponent<UnityEngine.UI.Image>().color.a, 3);
		play.Call("UI_Options", "Music");
		Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
		play.Call("UI_Options", "Sound");
		Assert.Equal(1, PlayerPrefs.GetInt("sound", 1));
		TMPro.TextMeshProUGUI title = EngineHost.Find("UI_Options/Title").GetComponent<TMPro.TextMeshProUGUI>();
		// Over eight Language presses the title never reads "Options", and the fourth gives
		// "Opciones".
		for (int i = 1; i < 9; i++)
		{
			play.Call("UI_Options", "Language");
			Assert.NotEqual("Options", title.text);
			if (i == 4)
				Assert.Equal("Opciones", title.text);
		}
		play.Call("UI_Options", "Support");
		Assert.Contains("Open URL: mailto:support@game-backend.example", play.Log.ToString());
	}

	[Fact]
	public void TheOpeningTutorialShowsOnceThenNextAndSkip()
	{
		Play play = new Play();
		// Starting a slot opens UI_Confirm; after Yes and 2.5 seconds it shows a left-stick hint,
		// No stores notut as 1, and neither a new sword nor a restart shows it again.
		play.StartSlot(0);
		UI_Confirm confirm = play.Gc.hud.ui_Confirm;
		Assert.True(confirm.Active);
		play.Call("UI_Confirm", "Yes");
		play.Wait(2.5f);
		Assert.True(confirm.Active);
		Assert.Contains("left stick", EngineHost.Find("UI_Confirm/message").GetComponent<TMPro.TextMeshProUGUI>().text);
		play.Call("UI_Confirm", "No");
		Assert.Equal(1, PlayerPrefs.GetInt("notut", 0));
		play.Gc.inventory.AddToInventory(GameData.sword, 1);
		Assert.False(confirm.Active);
		play.Gc.ReturnToMenu();
		play.StartSlot(0);
		Assert.False(confirm.Active);
	}
}
