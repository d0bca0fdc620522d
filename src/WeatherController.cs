/*
 * Runs daily weather while offline: on each new day at floor 0 it rolls for rain or fog, and
 * otherwise clears both. The two effects are kept mutually exclusive, and rain also plays rain
 * music and waters all tilled tiles. The effect objects follow the current map chunk. They are
 * hidden below floor 0 and restored on return while their flag stays set.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;
using UnityEngine;
using Random = UnityEngine.Random;

public class WeatherController : MonoBehaviour {

    [SerializeField]
    GameObject fog;
    [SerializeField]
    GameObject rain;

    Transform fogTransform;
    Transform rainTransform;

    /// <summary>
    /// The flags record the chosen weather apart from the objects' active state, so a floor change
    /// can hide the effects without forgetting them.
    /// </summary>
    ObscuredBool raining;
    ObscuredBool fogging;

    static WeatherController _instance;

    public static WeatherController instance {
        get {
            return _instance;
        }
    }

    void Awake() {
        _instance = this;
        fogTransform = fog.transform;
        rainTransform = rain.transform;
    }

    // Use this for initialization
    void Start () {
        GameController.instance.map.onChunkChanged += GameController_instance_map_onChunkChanged;
        GameController.instance.time.onNextDay += GameController_instance_time_onNextDay;
        GameController.instance.map.onFloorChanged += GameController_instance_map_onFloorChanged;
    }

    private void GameController_instance_map_onFloorChanged(Vector2 holePosition, int floor) {
        if (GameController.instance.multiplayer.online == false) {
            if (floor != 0) {
                if(raining) {
                    rain.gameObject.SetActive(false);
                }

                if (fogging) {
                    fog.gameObject.SetActive(false);
                }
            }
            else {
                if (raining) {
                    rain.gameObject.SetActive(true);
                }

                if (fogging) {
                    fog.gameObject.SetActive(true);
                }
            }

        }
    }

    void GameController_instance_time_onNextDay(int day) {
        if (GameController.instance.multiplayer.online == false && GameController.instance.map.CurrentFloor == 0) {
            // These are two separate rolls: rain comes 1 time in 10, fog 9 in 100 (the remaining
            // 9/10 times 1/10), and clear weather otherwise.
            if (Random.Range(0, 10) == 2) {
                Rain();
            }
            else if (Random.Range(0, 10) == 3) {
                Fog();
            }
            else {
                DisableAll();
            }
        }
    }

    void DisableAll() {

        raining = false;
        rain.SetActive(false);

        fogging = false;
        fog.SetActive(false);
    }

    void Rain(bool on = true) {

        raining = on;
        rain.SetActive(on);

        if (on) {
            GameController.instance.sound.PlayMusic(Music.RainMusic);
            GameController.instance.map.WaterAllTilled();

            // Rain(false) and Fog(false) only switch the other effect off; only the on-branch of
            // each calls the other, so the calls do not loop.
            Fog(false);
        }
    }

    void Fog(bool on = true) {
        fogging = on;
        fog.SetActive(on);

        if (on) {
            Rain(false);
        }
    }

    void GameController_instance_map_onChunkChanged(int x, int y) {
        fogTransform.position = new Vector2(x, y);
        rainTransform.position = new Vector2(x, y);
    }

    public bool Raining {
        get {
            return raining;
        }
    }

    public bool Fogging {
        get {
            return fogging;
        }
    }
}
