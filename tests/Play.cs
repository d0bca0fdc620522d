using System;
using System.IO;
using System.Reflection;
using ControlFreak2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player program does: the backend, a fresh engine and data folder, the
/// game's start and its first frames. The engine's log is kept to read what the game printed.
/// </summary>
public class Play
{
	public readonly StringWriter Log = new StringWriter();
	public readonly string DataDir;

	public Play(string dataDir = null)
	{
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		GameBackend.StartLocal();
		EngineHost.Reset();
		foreach (Type t in typeof(GameController).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly)
					f.SetValue(null, null);
		EngineHost.Log = Log;
		EngineHost.Start(typeof(GameController).Assembly);
		Wait(0.5f);
	}

	public GameController Gc { get { return GameController.instance; } }

	public void Wait(float seconds)
	{
		EngineHost.Run(seconds);
	}

	public object Call(string obj, string method, params string[] args)
	{
		return EngineHost.Call(obj, method, args);
	}

	/// <summary>
	/// Starts a slot and creates its character with that name when the slot has none.
	/// </summary>
	public void StartSlot(int slot, string name = "Ann")
	{
		Call("GameController", "PlaySlot", slot.ToString());
		Wait(1f);
		if (Gc.hud.ui_CharacterCreate.Active)
		{
			EngineHost.Type("nameInput", name);
			Call("UI_CharacterCreate", "Create");
		}
		Wait(1f);
	}

	/// <summary>
	/// Starts slot 0 with the wild spawns off and the tutorial's first prompt declined.
	/// </summary>
	public void StartWorld()
	{
		foreach (WorldSpawnAsset.FloorSpawn floor in GameData.spawns.spawns)
			floor.limit = 0;
		StartSlot(0);
		EngineHost.Call("UI_Confirm", "No");
		Wait(0.5f);
	}

	/// <summary>
	/// Puts the player at (x, y) and turns it with the aim stick to face that way.
	/// </summary>
	public void Stand(float x, float y, float faceX, float faceY)
	{
		Gc.player.MyTransform.position = new Vector3(x, y, 0f);
		CF2Input.SetAxis("WHorizontal", faceX);
		CF2Input.SetAxis("WVertical", faceY);
		Wait(0.5f);
		CF2Input.SetAxis("WHorizontal", 0f);
		CF2Input.SetAxis("WVertical", 0f);
	}

	/// <summary>
	/// Presses and releases the attack button: the held item acts once.
	/// </summary>
	public void Hit()
	{
		CF2Input.SetButton("Attacking", true);
		Wait(0.05f);
		CF2Input.SetButton("Attacking", false);
		Wait(0.5f);
	}

	/// <summary>
	/// Fails when the game logged an exception.
	/// </summary>
	public void NoExceptions()
	{
		string log = Log.ToString();
		Assert.True(!log.Contains("Exception"), log);
	}
}
