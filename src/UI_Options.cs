/*
 * Runs the options panel: it sets the sound and music icons from saved preferences, forwards
 * language, Google sign-in, support and toggle buttons to the shared controllers, and drives cloud
 * save and restore. Each cloud request sets its own flag before it starts. The SaveController
 * completion events are acted on only while that flag is set, so only this panel's requests show a
 * result and lift the blackout. Cloud options stay hidden until the Google authentication event
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class UI_Options : UI_Panel {


    [SerializeField]
     TextMeshProUGUI languageText;

    [SerializeField]
    Image soundImage;
    [SerializeField]
    Image musicImage;
    [SerializeField]
    Button returnToMenu;

    [SerializeField]
    Button googleSignin;
    [SerializeField]
    Button googleLoad;
    [SerializeField]
    GameObject cloudOptions;

    bool savingToCloud = false;
    bool loadingFromCloud = false;

    /// <summary>
    /// Starts with the canvas hidden and the return button disabled, then reflects the stored
    /// settings as icon opacity: 1 when on, 0.4 when off.
    /// </summary>
    void Start()
    {
        CanvasOn(false);

        ShowReturnToMenuButton(false);


        // The default of 1 treats a missing key as enabled.
        bool soundActive = (PlayerPrefs.GetInt("sound", 1) == 1) ? true : false;
        bool musicActive = (PlayerPrefs.GetInt("music", 1) == 1) ? true : false;


        Color col = soundImage.color;
        col.a = (soundActive) ? 1f : 0.4f;
        soundImage.color = col;

        // col still holds the sound image's RGB, so the music image gets those colour values with
        // its own alpha.
        col.a = (musicActive) ? 1f : 0.4f;
        musicImage.color = col;

        googleLoad.gameObject.SetActive(false);

        cloudOptions.SetActive(false);
        

        // Subscribes once here; the handlers only react while a request flag is set.
        SocialController.instance.googleAuthenticated += googleAuthenticated;

        SaveController.instance.doneLoadingFromCloud += SaveController_instance_doneLoadingFromCloud;
        SaveController.instance.doneSavingFromCloud += SaveController_instance_doneSavingFromCloud;
    }


    private void SaveController_instance_doneSavingFromCloud(bool success)
    {
        // Results of saves not started by SaveCloud are ignored here.
        if (savingToCloud)
        {
            savingToCloud = false;
            GameController.instance.hud.HideFade();

            if (success)
            {
                GameController.instance.hud.ui_Message.Show(Translations.kCloudSaved, true);
            } else
            {
                GameController.instance.hud.ui_Message.Show(Translations.kCloudFailed, true);
            }
        }
    }

    private void SaveController_instance_doneLoadingFromCloud()
    {
        if (loadingFromCloud)
        {
            GameController.instance.hud.HideFade();
            GameController.instance.hud.ui_Message.Show("Data Restored", true);

            // remember when the last restore happened
            SaveRestoredTime();
            // Cleared only after the timestamp is stored, so later load events are ignored.
            loadingFromCloud = false;
        }
    }

    void SaveRestoredTime ()
    {
        DateTime unixTime = DateTime.UtcNow;

        // Stores the current UTC time as a Unix timestamp under the tag that CanRestore reads
        // back.
        ES2.Save<double>(Helpers.ConvertToUnixTimestamp(unixTime), Definitions.kSavePath_g + "&tag=rstime");
    }

    void googleAuthenticated ()
    {
        cloudOptions.SetActive(true);
    }

    public void Language ()
    {
        LanguageController.instance.SwitchLanguage();
    }

    public void GoogleSignin ()
    {
        SocialController.instance.SigninGoogle();
    }

    public void ClearCloud()
    {
        SaveController.instance.DeleteSaves();
    }

    public void SaveCloud ()
    {
        // Cloud actions are refused while a game is in progress.
        if (GameController.instance.IsPlaying(true))
        {
            GameController.instance.hud.ui_Message.Show("You can not use cloud when game is in process", true);
            return;
        }

            GameController.instance.sound.PlayClick();

        // A false return means the request never started, so no flag is set and no blackout is
        // shown. On true, doneSavingFromCloud later clears the flag and the fade.
        if (SaveController.instance.SaveToCloud())
        {
            savingToCloud = true;
            GameController.instance.hud.ui_Message.Show("Saving..", true);
            GameController.instance.hud.BlackOut();
        } else
        {
            GameController.instance.hud.ui_Message.Show(Translations.kCloudFailed, true);
        }
    }

    /// <summary>
    /// Allows a restore only when the server state is updated and TimeHacker reports false. It also
    /// limits restores to one per 1440 minutes: a restore stamped at 10:00 UTC blocks further
    /// restores until just after 10:00 the next day. With no stored stamp, a restore is allowed.
    /// </summary>
    bool CanRestore ()
    {
        if (!ServerController.IsUpdated || Helpers.TimeHacker())
        {
            GameController.instance.hud.ui_Message.Show(Translations.kConnectInternet, true);
            return false;
        }


        if (ES2.Exists(Definitions.kSavePath_g + "&tag=rstime"))
        {

            DateTime unixTime = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(Definitions.kSavePath_g + "&tag=rstime"));
            if (unixTime.AddMinutes(1440d) < DateTime.UtcNow)
            {
                // can restore
                return true;
            } else
            {
                GameController.instance.hud.ui_Message.Show("You have exceeded load limit.", true);
                return false;
            }

        }

        return true;
    }

    public void LoadCloud ()
    {
        if (GameController.instance.IsPlaying(true))
        {
            GameController.instance.hud.ui_Message.Show("You can not use cloud when game is in process", true);
            return;
        }

        if (!CanRestore())
        {
            GameController.instance.hud.ui_Message.Show("Unable to load from cloud at the moment.  Please try again later.", true);
            return;
        }


        GameController.instance.sound.PlayClick();
        // The actual restore waits for the confirm dialog; ConfirmLoad runs only when Yes is
        // chosen.
        GameController.instance.hud.ui_Confirm.ShowConfirm(LanguageController.instance.Translate("cloud.warn"), ConfirmLoad, LanguageController.instance.Translate(Translations.kYes), null, LanguageController.instance.Translate(Translations.kCancel), null, true, true);
    }

    void ConfirmLoad ()
    {
        GameController.instance.sound.PlayClick();

        // The flag is set before the request so the completion event is recognised when it
        // arrives.
        loadingFromCloud = true;
        GameController.instance.hud.ui_Message.Show("Loading..", true);
        GameController.instance.hud.BlackOut();
        SaveController.instance.LoadSaveMetaDataAndRestore();
    }

    public void Sound ()
    {
        // toggle sound fx
        bool canPlay = GameController.instance.sound.ToggleSound(true);

        Color col = soundImage.color;
        col.a = (canPlay) ? 1f : 0.4f;
        soundImage.color = col;
    }

    public void Music()
    {
        // toggle music
        bool canPlay = GameController.instance.sound.ToggleMusic(true);

        Color col = musicImage.color;
        col.a = (canPlay) ? 1f : 0.4f;
        musicImage.color = col;
    }

    /// <summary>
    /// Only interactability changes; the button stays visible either way.
    /// </summary>
    public void ShowReturnToMenuButton (bool show)
    {
        returnToMenu.interactable = show;
    }

    public void Support()
    {
        OptionsController.instance.SupportEmail();
    }

    public void Cancel()
    {
        Close();
    }
}
