/*
 * Runs dungeon instances shared by everyone in a Photon room. Start hides all instances and the
 * dungeon content. InitDungeon, on the master, checks the player's level against the chosen
 * instance and then tells every client through RpcInitDungeon to show that instance and start it.
 * While a dungeon runs, the master polls the player detector every five seconds, and once the
 * waiting area holds as many players as the room, Reset ends the run. Units registered through
 * AddUnits are killed and, on the master, network-destroyed in batches. When the local player
 * dies, the master reopens the room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class DungeonController : MonoBehaviour
{
    [SerializeField]
    GameObject dungeonContent;

    [SerializeField]
    GameObject[] dungeonInstances;

    [SerializeField]
    PlayerDetector playerDetector;

    PhotonView photonView;

    ObscuredBool inDungeon;
    ObscuredBool started;
    /// <summary>
    /// Index into dungeonInstances; Reset sets it back to 0, so CurrentMapTransform then points at
    /// the first instance.
    /// </summary>
    int currentDungeon;
    DungeonInstanceController currentDungeonController;

    /// <summary>
    /// Units spawned for the running dungeon, each at most once, cleared by Reset.
    /// </summary>
    List<Objects> units = new List<Objects>();


    void Awake()
    {
        photonView = GetComponent<PhotonView>();
    }

    void Start()
    {
        GameController.instance.onPlayerCreated += Init;
        playerDetector.inDungeonWaitingArea += HandleInDungeonWaitingArea;
        for (int i = 0; i < dungeonInstances.Length; i++)
        {
            dungeonInstances[i].SetActive(false);
        }

        dungeonContent.SetActive(false);
    }

    void HandleInDungeonWaitingArea(int count)
    {
        // Resets only after a start and once the detected count reaches the number of players in
        // the room, meaning everyone has returned to the waiting area.
        if (started && count>= PhotonNetwork.playerList.Length)
        {
            Reset();
        }
    }

    void Init()
    {
        GameController.instance.player.onPlayerDead += GameController_instance_player_onPlayerDead;
    }

    void GameController_instance_player_onPlayerDead()
    {
        inDungeon = false;
        // Only the master reopens the room, which RpcInitDungeon closed when the dungeon began.
        if (GameController.instance.multiplayer.MasterRpc)
        {
            GameController.instance.networkController.OpenRoom();
        }
    }

    public void Detect()
    {
        playerDetector.Detect();
    }

    public void Reset(bool turnOff =false)
    {
        inDungeon = false;
        GameController.instance.multiplayer.Dungeon = false;
        started = false;
        currentDungeon = 0;
        currentDungeonController = null;
        // The coroutine works on a copy, so units spawned by a new dungeon meanwhile are kept.
        Timing.RunCoroutine(_Reset(new List<Objects>(units),turnOff));
        units.Clear();
        // Stops the detection loop, which was started with this object's tag; _Reset was started
        // without a tag and keeps running.
        Timing.KillCoroutines(tag);

        // Unhooking the death handler only on turnOff keeps it in place for the next dungeon after
        // an ordinary reset.
        if (turnOff && GameController.instance.player != null)
            GameController.instance.player.onPlayerDead -= GameController_instance_player_onPlayerDead;
    }

    IEnumerator<float> _Reset(List<Objects> units, bool turnOff)
    {
        for (int i = 0; i < units.Count; i++)
        {
            if (units[i] != null)
            {
                units[i].Dead(false);
                if (GameController.instance.multiplayer.MasterRpc)
                {
                    PhotonNetwork.Destroy(units[i].gameObject);
                }
            }

            // Pauses 0.1 s after units 0, 10, 20 and so on; 25 units take three pauses.
            if (i % 10 == 0) yield return Timing.WaitForSeconds(0.1f);
        }

        units.Clear();

        // The content is hidden only after every unit has been handled.
        if(turnOff) dungeonContent.SetActive(false);
    }

    public void AddUnits(Objects unit)
    {
        if (!units.Contains(unit)) units.Add(unit);
    }

    public void InitDungeon(int dungeon)
    {
        // A dungeon already running shows the in-progress message instead.
        if (!started)
        {

            MyAnalytics.LogEvent("Dungeon_" + dungeon, "Dungeon");
            // Only the master checks the level and sends the RPC; on other clients this call only
            // logs the analytics event.
            if (GameController.instance.multiplayer.MasterRpc)
            {
                currentDungeonController = dungeonInstances[dungeon].GetComponent<DungeonInstanceController>();

                if (GameController.instance.level.Level > currentDungeonController.MaxLevel
                   || GameController.instance.level.Level < currentDungeonController.MinLevel)
                {
                    GameController.instance.hud.ui_Message.Show(Helpers.MinMaxLevel(currentDungeonController.MinLevel, currentDungeonController.MaxLevel), false);
                    return;
                }

                photonView.RPC("RpcInitDungeon", PhotonTargets.All, dungeon);
            }
        }
        else
        {
            GameController.instance.hud.ui_Message.Show(Translations.kDungeonInProgress, true);
        }
    }

    public Transform CurrentMapTransform
    {
        get { return dungeonInstances[currentDungeon].transform; }
    }

    public void SpawnUnit(float x, float y, ObjectAsset unitAsset)
    {
        if (currentDungeonController != null)
        {

            Vector2 position = new Vector2(x, y);
            currentDungeonController.SpawnUnit(position, unitAsset);
        }
    }


    [PunRPC]
    void RpcInitDungeon(int dungeon)
    {
        // An index past the end is ignored before any instance is switched.
        if (dungeon >= dungeonInstances.Length) return;

        for (int i = 0; i < dungeonInstances.Length; i++)
        {
            if (i == dungeon)
            {
                dungeonInstances[i].SetActive(true);
            }
            else
            {
                dungeonInstances[i].SetActive(false);
            }
        }

        currentDungeonController = dungeonInstances[dungeon].GetComponent<DungeonInstanceController>();

        // Every client repeats the level check with its own level; a client out of range has
        // already switched instances but returns before marking the dungeon started.
        if (GameController.instance.level.Level > currentDungeonController.MaxLevel
           || GameController.instance.level.Level < currentDungeonController.MinLevel)
        {
            GameController.instance.hud.ui_Message.Show(Helpers.MinMaxLevel(currentDungeonController.MinLevel, currentDungeonController.MaxLevel), false);
            return;
        }

        currentDungeon = dungeon;
        started = true;
        inDungeon = true;
        GameController.instance.multiplayer.Dungeon = true;

        currentDungeonController.InitDungeon();
        // The loop runs until Reset stops it by tag, polling every 5 s and detecting only on the
        // master.
        Timing.RunCoroutine(_DetectPlayers(), tag);

        // The master closes the room to new players while the dungeon runs.
        if (GameController.instance.multiplayer.MasterRpc)
            GameController.instance.networkController.CloseRoom(4);
    }

    /// <summary>
    /// Runs until stopped by tag; detection happens only on the master, but the loop runs on every
    /// client.
    /// </summary>
    private IEnumerator<float> _DetectPlayers()
    {
        while (true)
        {
            if (GameController.instance.multiplayer.MasterRpc) Detect();
            yield return Timing.WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Content is turned on here and only hidden again by Reset(true).
    /// </summary>
    public void TurnOn()
    {
        dungeonContent.SetActive(true);
    }
}
