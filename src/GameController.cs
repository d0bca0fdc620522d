using System;
using System.Collections;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// Holds every controller of the game and runs its flow: the menu's slot start loads the slot and
/// creates the player, QuickSave writes every controller that saves, ReturnToMenu ends the game.
/// Identifiers of the install (UID, GUID) and its first game are kept in the global save.
/// </summary>
public class GameController : MonoBehaviour
{
	static GameController _instance;
	public static GameController instance { get { return _instance; } }

	public delegate void OnGameStarted(bool host);
	public event OnGameStarted onGameStarted;
	public delegate void OnPlayerCreated();
	public event OnPlayerCreated onPlayerCreated;

	public InventoryController inventory;
	public HotkeyController hotkey;
	public EquipmentController equipment;
	public CraftingController craft;
	public CraftableController craftable;
	public LevelController level;
	public FishingController fishing;
	public DController diamond;
	public SpinController spin;
	public SoundController sound;
	public LanguageController lang;
	public TimeController time;
	public WorldStateController world;
	public MapController map;
	public StorageController storage;
	public IAPController iap;
	public QuestController quest;
	public StatsController stats;
	public CameraController camera;
	public MultiplayerController multiplayer;
	public NetworkController networkController;
	public ArenaController arenaController;
	public PVPArenaController pvpArenaController;
	public DungeonController dungeonController;
	public CharacterCreator character;
	public HudController hud;
	public GameObject playerPrefab;
	public PlayerController player;

	public bool validateAccount;
	public int gameSlot;

	ObscuredString uid;
	ObscuredString guid;
	bool playing;
	bool paused;

	void Awake()
	{
		_instance = this;
		if (ES2.Exists(Definitions.kSavePath_g + "&tag=uuui"))
			uid = ES2.Load<string>(Definitions.kSavePath_g + "&tag=uuui");
		else
			SetUID(Guid.NewGuid().ToString("N").Substring(0, 10));
		if (ES2.Exists(Definitions.kSavePath_g + "&tag=gguid"))
			guid = ES2.Load<string>(Definitions.kSavePath_g + "&tag=gguid");
		else
			SetGUID(Guid.NewGuid().ToString());
	}

	IEnumerator Start()
	{
		do
			yield return null;
		while (!ServerController.IsUpdated);
		UpdateRequired();
	}

	/// <summary>
	/// True, with the update message shown, when the server forces an update to a newer version
	/// than this build; its button opens the store page.
	/// </summary>
	bool UpdateRequired()
	{
		if (!ServerController.ForceUpdate || ServerController.ServerVersion <= float.Parse(Definitions.AppBuildVersion, CultureInfo.InvariantCulture))
			return false;
		hud.ui_Confirm.ShowConfirm(lang.Translate(Translations.kUpdateRequired), Rate, lang.Translate(Translations.kUpdateNow), null, null, null, false, false);
		return true;
	}

	/// <summary>
	/// The free build: purchases stay unpaid and the free saves are used.
	/// </summary>
	public bool PaidMode
	{
		get { return false; }
	}

	public string UID { get { return uid; } }
	public string GUID { get { return guid; } }

	public void SetUID(string id)
	{
		uid = id;
		ES2.Save<string>(id, Definitions.kSavePath_g + "&tag=uuui");
	}

	public void SetGUID(string id)
	{
		guid = id;
		ES2.Save<string>(id, Definitions.kSavePath_g + "&tag=gguid");
	}

	public string SlotSavePath
	{
		get { return gameSlot == 1 ? Definitions.kSavePath_2 : gameSlot == 2 ? Definitions.kSavePath_3 : Definitions.kSavePath; }
	}

	public string SlotSavePathRaw
	{
		get { return gameSlot == 1 ? Definitions.kSavePath_Raw2 : gameSlot == 2 ? Definitions.kSavePath_Raw3 : Definitions.kSavePath_Raw; }
	}

	/// <summary>
	/// Days since the first game of this install, from the timestamp the first slot start stores
	/// in the global save; 0 before any game.
	/// </summary>
	public float HowOldAreYou()
	{
		if (!ES2.Exists(Definitions.kSavePath_g + "&tag=firstg"))
			return 0f;
		DateTime first = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(Definitions.kSavePath_g + "&tag=firstg"));
		return (float)(DateTime.UtcNow - first).TotalDays;
	}

	/// <summary>
	/// True while a slot is being played; with unpaused, also false while a screen such as the
	/// character creation holds the game.
	/// </summary>
	public bool IsPlaying(bool unpaused = false)
	{
		return playing && (!unpaused || !paused);
	}

	public void Pause(bool pause)
	{
		paused = pause;
	}

	/// <summary>
	/// The menu's slot button: loads the character, inventory, hotkeys, equipment, levels and
	/// world of the slot, creates the player and starts the game.
	/// </summary>
	public void PlaySlot(int slot)
	{
		if (playing || UpdateRequired())
			return;
		gameSlot = slot;
		if (!ES2.Exists(Definitions.kSavePath_g + "&tag=firstg"))
			ES2.Save<double>(Helpers.ConvertToUnixTimestamp(DateTime.UtcNow), Definitions.kSavePath_g + "&tag=firstg");
		world.MyWorld = true;
		hud.ShowMenu(false);
		character.Init();
		inventory.Init(hud.ui_Inventory);
		hotkey.Init();
		equipment.Init();
		level.Init();
		storage.Load();
		time.Init();
		map.Init();
		player = Instantiate(playerPrefab).GetComponent<PlayerController>();
		player.Init();
		if (onPlayerCreated != null)
			onPlayerCreated();
		playing = true;
		paused = false;
		world.Init();
		sound.Init(map.CurrentFloor, time.dayTime);
		FovController.Instance.Init(map.CurrentFloor, time.CurrentTimeState);
		if (onGameStarted != null)
			onGameStarted(true);
	}

	/// <summary>
	/// Writes every controller that saves. The character and the player's own state always; the
	/// world (objects, plants, machines, storage, units and tiles) and the global controllers when
	/// asked.
	/// </summary>
	public void QuickSave(bool showMessage = true, bool saveWorld = true, bool saveGlobal = true)
	{
		if (!playing)
			return;
		inventory.Save();
		hotkey.Save();
		equipment.Save();
		level.Save();
		player.Save();
		time.Save();
		if (saveWorld)
		{
			map.Save();
			world.Save();
		}
		if (saveGlobal)
		{
			craftable.Save();
			multiplayer.Save();
			SaveController.instance.PrepareValidation();
		}
		if (showMessage)
			hud.ui_Message.Show(Translations.kGameSaved, true);
	}

	/// <summary>
	/// Ends the game without saving and shows the menu; the slot can be started again.
	/// </summary>
	public void ReturnToMenu()
	{
		if (!playing)
			return;
		playing = false;
		paused = false;
		Time.timeScale = 1f;
		MovementEffects.Timing.KillCoroutines("worldLoop");
		hud.CloseAll();
		if (player != null)
			Destroy(player.gameObject);
		player = null;
		world.Reset(true);
		map.Clear();
		hud.ShowMenu(true);
	}

	public void Quit()
	{
		Application.Quit();
	}

	public void Rate()
	{
		Application.OpenURL("market://details?id=" + Application.identifier);
	}
}
