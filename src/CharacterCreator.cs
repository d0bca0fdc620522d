/*
 * Drives character creation and reloading of the character for the current save slot. Start hooks
 * six events on the character-creation HUD and builds a comma-joined list of the names stored in
 * three save slots. Hair and face choices are indexes into playerAsset arrays that the HUD steps
 * through or randomises; each change hands the chosen sprite back through the supplied callback.
 * Init calls Load, which restores the slot's saved choices or, when none exist, waits for play and
 * opens the creation UI, whose create event saves the settings and raises onCharacterCreated. Load
 * also checks the slot's stored slot number or GUID and, on a mismatch, sends the player back to
 * the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using ExitGames.Client.Photon;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;

public class CharacterCreator : MonoBehaviour
{
    public delegate void OnCharacterCreated();
    public event OnCharacterCreated onCharacterCreated;

    public PlayerAsset playerAsset;
    /// <summary>
    /// Index into playerAsset.hair; the navigation handlers keep it in 0..hair.Length-1 by
    /// wrapping, and currentFace does the same for playerAsset.face.
    /// </summary>
    private ObscuredInt currentHair = 0;
    private ObscuredInt currentFace = 0;	
    /// <summary>
    /// Saved as one five-element array: 0 hair index, 1 face index, 2 name, 3 GameController UID, 4
    /// game slot number.
    /// </summary>
    private string[] setting;
    private string myName;

    /// <summary>
    /// Starts as "newPlayer" and Start appends slot names to it, so the first slot's name follows
    /// this prefix with no separator.
    /// </summary>
    private ObscuredString concatName="newPlayer";

    void Start()
	{
		// Allocated here so SavePlayerSetting has five entries to fill even when Load never found
		// a save.
		setting = new string[5];
		GameController.instance.hud.ui_CharacterCreate.onNextHair += GameController_instance_hud_ui_CharacterCreate_onNextHair;
		GameController.instance.hud.ui_CharacterCreate.onPrevHair += GameController_instance_hud_ui_CharacterCreate_onPrevHair;
		GameController.instance.hud.ui_CharacterCreate.onNextFace += GameController_instance_hud_ui_CharacterCreate_onNextFace;
		GameController.instance.hud.ui_CharacterCreate.onPrevFace += GameController_instance_hud_ui_CharacterCreate_onPrevFace;
		GameController.instance.hud.ui_CharacterCreate.onRandom += GameController_instance_hud_ui_CharacterCreate_onRandom;
		GameController.instance.hud.ui_CharacterCreate.onCreate += GameController_instance_hud_ui_CharacterCreate_onCreate;

        // Element 2 of each slot's array is the character name. Example: slot one "Ann", slot two
        // missing, slot three "Bo" gives "newPlayerAnn,,Bo"; an empty slot still gets its comma,
        // so positions line up.
        if (ES2.Exists(Definitions.kSavePath + "&tag=" + "pAsset")) { concatName += ES2.LoadArray<string>(Definitions.kSavePath + "&tag=" + "pAsset")[2]; }
        concatName += ",";
        if (ES2.Exists(Definitions.kSavePath_2 + "&tag=" + "pAsset")) { concatName += ES2.LoadArray<string>(Definitions.kSavePath_2 + "&tag=" + "pAsset")[2]; }
        concatName += ",";
        if (ES2.Exists(Definitions.kSavePath_3 + "&tag=" + "pAsset")) { concatName += ES2.LoadArray<string>(Definitions.kSavePath_3 + "&tag=" + "pAsset")[2]; }
    }

    void GameController_instance_hud_ui_CharacterCreate_onCreate(string name)
    {
        GameController.instance.sound.PlayClick();

        // An empty name is replaced by "Player_" plus a number from 1000 to 9999, since the int
        // overload of Random.Range excludes the upper bound.
        myName = name.Length <= 0 ? "Player_" + Random.Range(1000, 10000) : name;

        SavePlayerSetting(myName);

        // Settings are saved before the UI closes and before listeners of onCharacterCreated run,
        // so any listener that reads the save finds the new character.
        GameController.instance.hud.ui_CharacterCreate.Close();
        if (onCharacterCreated != null)
            onCharacterCreated();
    }


    public string CharNamesConcat
    {
        get
        {
            return concatName;
        }
    }

    private string SavePath
    {
        get
        {
            return GameController.instance.SlotSavePath + "&tag=" + "pAsset";
        }
    }

    public void Load()
    {
        if (ES2.Exists(SavePath))
        {
            //found save
            setting = ES2.LoadArray<string>(SavePath);
            // The hair and face indexes are stored as text, so a non-numeric entry makes int.Parse
            // throw here.
            currentHair = int.Parse(setting[0]);
            currentFace = int.Parse(setting[1]);
            myName = setting[2];

            // Set only when the slot has no stored GUID, which marks a save that predates the
            // slot-number and GUID tags; it is then rewritten with those tags below.
            bool defNew = false;
            if (!ES2.Exists(GameController.instance.SlotSavePath + "&tag=gid"))
            {
                defNew = true;
            }
            else if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=snum"))
            {
                // The stored slot number wins over the GUID test: the GUID is compared only when
                // the slot has a GUID but no slot number.
                if (ES2.Load<int>(GameController.instance.SlotSavePath + "&tag=snum") != GameController.instance.gameSlot)
                {
                    Timing.RunCoroutine(_WaitAndDelete());
                }               
            }
            else if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=gid"))
            {
                if (ES2.Load<string>(GameController.instance.SlotSavePath + "&tag=gid")!=GameController.instance.GUID)
                {
                    Timing.RunCoroutine(_WaitAndDelete());
                }
            }

            if (defNew)
            {
                // A fresh five-element array replaces the loaded one so SavePlayerSetting can
                // write indexes 3 and 4 even if the old array was shorter; hair, face and name
                // were already taken from it above.
                setting = new string[5];
                SavePlayerSetting(myName);
            }
        }
        else
            Timing.RunCoroutine(_WaitAndCreate());
    }

    IEnumerator<float> _WaitAndCreate()
    {
        int tries = 0;
        while (true)
        {
            // Polls every 0.25 s and gives up after 301 failed checks, about 75 seconds.
            yield return Timing.WaitForSeconds(0.25f);
            if (GameController.instance.IsPlaying())
            {
                // Time is slowed to 1% while the creation UI is open.
                Time.timeScale = 0.01f;
                GameController.instance.hud.ui_CharacterCreate.Show();
                yield break;

            }
            tries++;
            if (tries > 300) yield break;
        }
    }

    IEnumerator<float> _WaitAndDelete()
    {
        int tries = 0;
        while (true)
        {
            // Polls every 2 s for at most 31 checks, about a minute, then stops without acting if
            // play never started.
            yield return Timing.WaitForSeconds(2f);
            if (GameController.instance.IsPlaying())
            {
                // The lock comes before the return to the menu.
                FController.Instance.Lock();
                GameController.instance.ReturnToMenu();
                yield break;
            }
            tries++;
            if (tries > 30) yield break;
        }
    }

    public void Init()
    {
        Load();
    }

    void SavePlayerSetting(string name)
    {
        // Uses the public properties, so the ints stored in the obscured fields are written out as
        // plain decimal text.
        setting[0] = CurrentHair + "";
        setting[1] = CurrentFace + "";
        setting[2] = name;
        setting[3] = GameController.instance.UID;
        setting[4] = GameController.instance.gameSlot + "";
        ES2.Save<string>(setting, SavePath);
        // The same array goes to both the slot path and its raw form, and the slot number and GUID
        // written next are what Load compares on its next run.
        ES2.Save<string>(setting, GameController.instance.SlotSavePathRaw + "&tag=" + "pAsset");

        ES2.Save<int>(GameController.instance.gameSlot, GameController.instance.SlotSavePath + "&tag=snum");
        ES2.Save<string>(GameController.instance.GUID, GameController.instance.SlotSavePath + "&tag=gid");

        // A vhsh value in the global save, when one exists, is copied into this slot.
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=vhsh"))
        {
            ES2.Save<string>(ES2.Load<string>(Definitions.kSavePath_g + "&tag=vhsh"), GameController.instance.SlotSavePath + "&tag=vhsh");
        }
    }


    void GameController_instance_hud_ui_CharacterCreate_onRandom(UI_CharacterCreate.SetFaceCallback callback, UI_CharacterCreate.SetHairCallback callback2)
    {
        // Random.Range with ints never returns the upper bound, so both picks are valid indexes
        // when the arrays are not empty.
        currentHair = (ObscuredInt)Random.Range(0, playerAsset.hair.Length);
        currentFace = (ObscuredInt)Random.Range(0, playerAsset.face.Length);
        GameController.instance.sound.PlaySfx(Sfx.dice);
        callback(playerAsset.face[CurrentFace]);
        callback2(playerAsset.hair[CurrentHair]);

    }
    void GameController_instance_hud_ui_CharacterCreate_onPrevFace(UI_CharacterCreate.SetFaceCallback callback)
    {
        currentFace--;
        // Stepping back from 0 wraps to the last entry; with 4 faces, 0 becomes 3.
        if (currentFace < 0) currentFace = playerAsset.face.Length - 1;
        GameController.instance.sound.PlayClick();
        callback(playerAsset.face[CurrentFace]);

    }
    void GameController_instance_hud_ui_CharacterCreate_onNextFace(UI_CharacterCreate.SetFaceCallback callback)
    {
        currentFace++;
        // Stepping past the end wraps to the first entry; with 4 faces, 3 becomes 4 and then 0.
        if (currentFace >= playerAsset.face.Length) currentFace = 0;
        GameController.instance.sound.PlayClick();
        callback(playerAsset.face[CurrentFace]);

    }
    void GameController_instance_hud_ui_CharacterCreate_onPrevHair(UI_CharacterCreate.SetHairCallback callback)
    {
        currentHair--;
        if (currentHair < 0) currentHair = playerAsset.hair.Length - 1;
        GameController.instance.sound.PlayClick();
        callback(playerAsset.hair[CurrentHair]);
    }

    void GameController_instance_hud_ui_CharacterCreate_onNextHair(UI_CharacterCreate.SetHairCallback callback)
    {
        currentHair++;
        if (currentHair >= playerAsset.hair.Length) currentHair = 0;
        GameController.instance.sound.PlayClick();
        callback(playerAsset.hair[CurrentHair]);

    }

    public string CharName
    {
        get
        {
            return myName;
        }
    }

    public Sprite FaceSprite
    {
        get
        {
            return playerAsset.face[CurrentFace];
        }

    }

    public Sprite HairSprite
    {
        get
        {
            // Hair entries are objects carrying a sprite field, while face entries are sprites
            // themselves (see FaceSprite above).
            return playerAsset.hair[CurrentHair].sprite;
        }
    }

    public int CurrentFace
    {
        get
        {
            return currentFace;
        }
    }
    public int CurrentHair
    {
        get
        {
            return currentHair;
        }
    }
}
