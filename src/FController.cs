/*
 * Tracks cheat-detection flags and applies penalties. Awake stores the marker paths and crypto
 * keys and compares the Android signing-certificate hash with a fixed value. Start hooks the
 * speed, obscured-value and injection detectors, then Load restores flags from the marker files
 * that exist. Each detection writes its marker, locks the slot, disconnects if online and quits
 * after three seconds. On later runs, Load turns any flag into repeating interstitial ads and,
 * past the age threshold, a server reset. The flags are ObscuredBool, so their in-memory values
 * are encoded.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using MadLevelManager;
using System.Collections;
using UnityEngine;

public class FController : MonoBehaviour
{
    static FController _instance;
    public static FController Instance { get { return _instance; } }

    /// <summary>
    /// Each of these flags has a marker file under the global save path, and Load restores the flag
    /// from that file's existence.
    /// </summary>
    ObscuredBool fingHacker;
    ObscuredBool fingSpeedHacker;
    ObscuredBool fingDll;
    ObscuredBool fingGemHack;

    ObscuredBool stopTimer;
    ObscuredBool ufo;

    ObscuredBool googleDiffer;
    ObscuredBool amazonDiffer;
    ObscuredBool sheep;
    ObscuredBool lockdown;

    ObscuredString path;
    ObscuredString speedHack;
    ObscuredString dllInjected;
    ObscuredString gemHack;


    void Awake()
    {
        _instance = this;
        // Marker paths sit under the global save path so they apply across save slots;
        // UpdateSlotHack copies set flags into the current slot.
        path = Definitions.kSavePath_g + "&tag=cccc";
        speedHack = Definitions.kSavePath_g + "&tag=cbcb";
        dllInjected = Definitions.kSavePath_g + "&tag=dldl";
        gemHack = Definitions.kSavePath_g + "&tag=ghgh";

        ObscuredPrefs.CryptoKey = "PREFS_CRYPTO_KEY_PLACEHOLDER";
        ObscuredInt.SetNewCryptoKey(92173826);

        // Any hash other than the expected value sets ufo and writes its marker. This includes the
        // 0 returned when the lookup fails.
        if (GetSignatureHash() != 954742845)
        {
            ufo = true;
            ES2.Save(true, Definitions.kSavePath_g + "&tag=ufo");
        }

    }

    void Start()
    {
        SpeedHackDetector.StartDetection(OnSpeedHackDetected);
        ObscuredCheatingDetector.StartDetection(OnFingHackerDetected);
        InjectionDetector.StartDetection(OnInjectionDetected);
        // Subscribed so that set flags are copied into the slot save each time a game starts.
        GameController.instance.onGameStarted += GameController_instance_onGameStarted;
        Load();
    }

    private void GameController_instance_onGameStarted(bool host)
    {
        UpdateSlotHack();
    }


    public void Load()
    {
        fingHacker = ES2.Exists(path) ? true : false;
        fingSpeedHacker = ES2.Exists(speedHack) ? true : false;
        fingDll = ES2.Exists(dllInjected) ? true : false;
        fingGemHack = ES2.Exists(gemHack) ? true : false;

        // The ufo marker is logged. Once HowOldAreYou exceeds 2, it also writes the global
        // lockdown marker and starts a loop that returns to the menu every 600 seconds.
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=ufo"))
        {
            MyAnalytics.LogEvent("Ufo", "ConfirmedHack");
            if (GameController.instance.HowOldAreYou() > 2f)
            {
                ES2.Save(true, Definitions.kSavePath_g + "&tag=lkdw");
                StartCoroutine(_AssClownUFO());
            }
        }
        else ufo = false;

        // Read after the ufo branch, so a lockdown marker written just above already counts toward
        // AnyHacker.
        lockdown = ES2.Exists(Definitions.kSavePath_g + "&tag=lkdw") ? true : false;

        // Any flag starts an interstitial every 60 seconds for the rest of the session; past the
        // same age threshold the server state is also reset.
        if (AnyHacker)
        {
            StartCoroutine(_AssFuk());

            if (GameController.instance.HowOldAreYou() > 2f)
            {
                ServerController.Reset();
            }
        }
    }

    void UpdateSlotHack()
    {
        // Writes slot-path markers only for flags that are set; a false flag deletes nothing.
        if (fingHacker) ES2.Save(true, GameController.instance.SlotSavePath + "&tag=cccc");
        if (fingSpeedHacker) ES2.Save(true, GameController.instance.SlotSavePath + "&tag=cbcb");
        if (fingDll) ES2.Save(true, GameController.instance.SlotSavePath + "&tag=dldl");
        if (fingGemHack) ES2.Save(true, GameController.instance.SlotSavePath + "&tag=ghgh");
        if (ufo) ES2.Save(true, GameController.instance.SlotSavePath + "&tag=ufo");
    }

    IEnumerator _AssClownUFO()
    {
        while (true)
        {
            yield return new WaitForSeconds(600F);
            GameController.instance.ReturnToMenu();
        }
    }

    IEnumerator _AssFuk()
    {
        while (true)
        {
            yield return new WaitForSeconds(60F);
            AdMediation.Instance.ShowInterstitial();
        }
    }

    public bool LockDown { get { return lockdown; } }

    public void Lock()
    {
        // Lock writes the slot-path marker, while Load reads lockdown from the global marker;
        // SheepShave deletes both.
        ES2.Save(true, GameController.instance.SlotSavePath + "&tag=lkdw");
    }

    public bool AnyHacker
    {
        get
        {
            return Hacker || SpeedHacker || UFO || FingDLL || FingGemHack || LockDown;
        }
    }

    public bool FingGemHack { get { return fingGemHack; } }

    public bool FingDLL { get { return fingDll; } }

    public bool UFO { get { return ufo; } }

    public bool Hacker { get { return fingHacker; } }

    public bool SpeedHacker { get { return fingSpeedHacker; } }

    public bool GoogleInvalid { get { return googleDiffer; } }

    public bool AmazonInvalid { get { return amazonDiffer; } }

    public bool StopTimer { get { return stopTimer; } }

    public void GoogleIdNotTheSame()
    {
        googleDiffer = true;
    }

    public void AmazonIdNotTheSame()
    {
        amazonDiffer = true;
    }

    public void Sheep()
    {
        sheep = true;
    }

    public void SheepShave()
    {
        // Clears the hacker, speed, injection and lockdown markers and flags; the gem and ufo
        // markers are left, and UnGem clears the gem one.
        MyAnalytics.LogSuccess("SheepShave");
        ES2.Delete(path);
        fingHacker = false;
        ES2.Delete(speedHack);
        fingSpeedHacker = false;
        ES2.Delete(dllInjected);
        fingDll = false;
        ES2.Delete(Definitions.kSavePath_g + "&tag=lkdw");
        ES2.Delete(GameController.instance.SlotSavePath + "&tag=lkdw");
        lockdown = false;
    }

    public void GemHack()
    {
        MyAnalytics.LogEvent("GEMHACK", "ConfirmedHack");
        // Load checks only that the marker exists; the stored string is not read here.
        ES2.Save("true", (string)gemHack);
        fingGemHack = true;
        Lock();
        if (GameController.instance.multiplayer.online)
        {
            GameController.instance.networkController.Disconnect();
        }
    }

    public void DamageHack()
    {

        MyAnalytics.LogEvent("DMGHack", "ConfirmedHack");
        // Reuses the obscured-value handler, so a damage hack is also marked, locked, disconnected
        // and quit.
        OnFingHackerDetected();
    }

    public void UnGem()
    {
        fingGemHack = false;
        ES2.Delete(gemHack);
    }

    void Quit()
    {
        GameController.instance.Quit();
    }

    void OnInjectionDetected()
    {
        MyAnalytics.LogEvent("DLLINJECTION", "ConfirmedHack");
        ES2.Save("true", (string)dllInjected);
        fingDll = true;
        Lock();
        if (GameController.instance.multiplayer.online)
        {
            GameController.instance.networkController.Disconnect();
        }
        // Quit is called by name through Invoke, so renaming the Quit method breaks this call
        // without a compile error.
        Invoke("Quit", 3);
    }


    void OnFingHackerDetected()
    {
        ES2.Save("true", (string)path);
        fingHacker = true;
        MyAnalytics.LogEvent("OnFingHackerDetected", "ConfirmedHack");
        Lock();
        if (GameController.instance.multiplayer.online)
        {
            GameController.instance.networkController.Disconnect();
        }
        Invoke("Quit", 3);
    }

    void OnSpeedHackDetected()
    {
        ES2.Save("true", (string)speedHack);
        fingSpeedHacker = true;
        // stopTimer is set only for speed hacks and is exposed as StopTimer.
        stopTimer = true;
        MyAnalytics.LogEvent("OnSpeedHackDetected", "ConfirmedHack");
        Lock();
        if (GameController.instance.multiplayer.online)
        {
            GameController.instance.networkController.Disconnect();
        }
        Invoke("Quit", 3);
    }

    public static int GetSignatureHash()
    {
        // Reads the first package signature through JNI from the Unity player activity and returns
        // its Java hashCode. It returns 0 when there are no signatures or any call throws; the
        // using blocks release the Java references.
        try
        {
            using (var ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var currentActivity = ajc.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
            {
                var packageName = currentActivity.Call<string>("getPackageName");
                int GET_SIGNATURES = packageManager.GetStatic<int>("GET_SIGNATURES");
                using (var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, GET_SIGNATURES))
                {
                    AndroidJavaObject[] signatures = packageInfo.Get<AndroidJavaObject[]>("signatures");
                    if (signatures != null && signatures.Length > 0)
                    {
                        var sig = signatures[0];
                        var signatureHash = sig.Call<int>("hashCode");
                        return signatureHash;
                    }
                }
            }
        }
        catch (System.Exception)
        {
            return 0;
        }
        return 0;
    }


}
