// Stand-in for the ad mediation service (AdMediation): a rewarded ad "plays" at once and is counted in the global save; interstitials are logged.
using System;
using UnityEngine;

public class AdMediation : MonoBehaviour
{
    /// <summary>The global save file and tag holding the number of ads watched.</summary>
    public const string CountPath = "psg3.es?tag=adcount";

    static AdMediation instance;

    /// <summary>The scene's component (made on a hidden object when the scene has none).</summary>
    public static AdMediation Instance
    {
        get
        {
            if (instance == null)
                instance = new GameObject("[AdMediation]") { hideFlags = HideFlags.HideAndDontSave }.AddComponent<AdMediation>();
            return instance;
        }
    }

    void Awake() { instance = this; }

    /// <summary>Ads watched on this install, read from the global save (so a restored save brings its own).</summary>
    public int Count => ES2.Exists(CountPath) ? ES2.Load<int>(CountPath) : 0;

    /// <summary>Reloads the count: it is read from the save on every use, so nothing is cached.</summary>
    public void Load() { }

    /// <summary>Plays a rewarded ad: counts it, then calls back with success.</summary>
    public void ShowAd(Action onSuccess)
    {
        int count = Count + 1;
        ES2.Save(count, CountPath);
        Debug.Log("Ad: rewarded ad watched (" + count + ")");
        onSuccess?.Invoke();
    }

    public void ShowInterstitial() => Debug.Log("Ad: interstitial shown");
}
