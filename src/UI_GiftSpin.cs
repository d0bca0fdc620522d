/*
 * Prize wheel with twelve slots. The spin controller's onShowSpin event fills the slots, arms one
 * ad offer and shows the spin button. Spin raises onSpin and runs a coroutine that turns the wheel
 * 30 degrees per step with growing delays. The wheel stops on a slot whose never flag is false,
 * and the coroutine reports that slot through onSpinEnd. After the first spin, offline players get
 * a watch-ad button, and the ad callback re-enables spinning.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_GiftSpin : UI_Panel
{
    [SerializeField]
    private Image[] slotsImage = null;

    [SerializeField]
    public Transform[] slotsContainers;

    [SerializeField]
    public TextMeshProUGUI[] slotsQty;

    [SerializeField]
    private Transform spinner = null;

    [SerializeField]
    private DOTweenAnimation blinker = null;

    public CanvasGroup mainSpinButton;

    public GameObject spinButton;
    public GameObject watchAdSpinButton;

    private Vector3 rotate;

    private int spins;
    private ObscuredInt item;
    private int currentSpin;

    /// <summary>
    /// 12 slots × 30 degrees make a full turn, so the step count modulo 12 names the slot the wheel
    /// stops on.
    /// </summary>
    private readonly ObscuredInt GIFTS = 12;
    private readonly ObscuredInt degree = 30;
    private Vector3 endZ = Vector3.zero;

    /// <summary>
    /// Per-step delays in seconds, from fastest to slowest; _DoSpin picks one according to how far
    /// the spin has got.
    /// </summary>
    float fastSpin = 0.025f;

    float fastSpin2 = 0.035f;

    float fastSpin3 = 0.045f;

    float fastSpin4 = 0.055f;

    float fastSpin5 = 0.065f;
    float fastSpin6 = 0.075f;
    float fastSpin7 = 0.1f;

    float fastSpin8 = 0.2f;

    /// <summary>
    /// Set on each onShowSpin and cleared after a spin, so each showing offers the ad spin at most
    /// once.
    /// </summary>
    ObscuredBool spinAgain;

    bool[] never;

    public event OnSpinEnd onSpinEnd;

    public delegate void OnSpinEnd(int slot);

    public event OnSpin onSpin;

    public delegate void OnSpin();

    public delegate void OnAdWatch();

    public event OnAdWatch onAdWatch;

    protected override void HidePanel()
    {
        base.HidePanel();
        CanvasOn(false);
        blinker.DOPause();
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
        GameController.instance.sound.PlayGiftMusic();
        blinker.DORestart();
        blinker.DOPlay();
    }

    private void Start()
    {
        // Holds one flag per slot; SetPrizes writes one entry per slot image, so prizes, slotsQty
        // and this array need at least as many entries as slotsImage.
        never = new bool[12];
        GameController.instance.spin.onShowSpin += GameController_instance_spin_onShowSpin;
        CanvasOn(false);
        ShowMainSpinButton(false);
        watchAdSpinButton.SetActive(false);
    }

    private void GameController_instance_spin_onShowSpin(GiftsSpinnerAsset.GiftSlot[] assets)
    {
        spinAgain = true;
        SetPrizes(assets);
        ShowSpin();
        ShowMainSpinButton(true);
    }

    public void Close()
    {
        HidePanel();
    }

    private void ShowMainSpinButton(bool show)
    {
        if (show)
        {
            mainSpinButton.alpha = 1;
            mainSpinButton.blocksRaycasts = true;
            mainSpinButton.gameObject.SetActive(true);
        }
        else
        {
            mainSpinButton.alpha = 0;
            mainSpinButton.blocksRaycasts = false;
            mainSpinButton.gameObject.SetActive(false);
        }
    }

    public void SetPrizes(GiftsSpinnerAsset.GiftSlot[] prizes)
    {
        for (int i = 0; i < slotsImage.Length; i++)
        {
            never[i] = prizes[i].Never;
            slotsImage[i].sprite = prizes[i].gift.ItemSprite;
            slotsQty[i].text = Helpers.QuantityString(prizes[i].Qty);
        }
    }

    private void ShowSpin()
    {
        ShowMainSpinButton(true);
        spinButton.SetActive(true);
    }

    public void Spin()
    {
        if (onSpin != null)
        {
            onSpin();
        }
        ShowMainSpinButton(false);
        spinButton.SetActive(false);
        Timing.RunCoroutine(_DoSpin());
    }

    public void WatchAdSpin()
    {
        MyAnalytics.LogClick("Spin_Ad", "Click");
        watchAdSpinButton.SetActive(false);
        AdMediation.Instance.ShowAd(ShowAdSpin);
    }

    private void ShowAdSpin()
    {
        spinButton.SetActive(true);
        ShowMainSpinButton(true);
        if (onAdWatch != null)
        {
            onAdWatch();
        }
    }

    private IEnumerator<float> _DoSpin()
    {
        currentSpin = 0;
        rotate = Vector3.zero;
        // Random.Range with int bounds gives 100–149. The do-while adds at least one step and
        // stops only when spins % 12 is an unflagged slot, so at least one slot must be unflagged.
        // Example: 120 becomes 121, giving item 1.
        spins = UnityEngine.Random.Range(100, 150);
        item = spins % GIFTS;
        do
        {
            spins++;
            item = spins % GIFTS;
        }
        while (never[item]);
        // Each step adds 30 degrees, so after spins steps the wheel sits at item × 30 degrees
        // modulo 360.
        endZ.z = item * -degree;

        // Example for spins = 121: fifth is 20, so the bounds are 50, 60, 80, 100, 110, 114 and
        // 119. Steps 1–49 wait 0.025 s, steps 80–99 wait 0.055 s, and steps 119–121 wait 0.2 s.
        int fifth = (int)(spins / 6);

        int slow1 = (int)(fifth * 2.5f);
        int slow2 = (int)(fifth * 3f);
        int slow3 = (int)(fifth * 4f);
        int slow4 = (int)(fifth * 5f);
        int slow5 = (int)(fifth * 5.5f);

        int prelast = spins - 7;
        int last = spins - 2;

        while (currentSpin < spins)
        {
            currentSpin++;
            rotate.z += degree;

            if (currentSpin < slow1)
            {
                yield return Timing.WaitForSeconds(fastSpin);
            }
            else if (currentSpin < slow2)
            {
                yield return Timing.WaitForSeconds(fastSpin2);
            }
            else if (currentSpin < slow3)
            {
                yield return Timing.WaitForSeconds(fastSpin3);
            }
            else if (currentSpin < slow4)
            {
                yield return Timing.WaitForSeconds(fastSpin4);
            }
            else if (currentSpin < slow5)
            {
                yield return Timing.WaitForSeconds(fastSpin5);
            }
            else if (currentSpin < prelast)
            {
                yield return Timing.WaitForSeconds(fastSpin6);
            }
            else if (currentSpin < last)
            {
                yield return Timing.WaitForSeconds(fastSpin7);
            }
            else
            {
                yield return Timing.WaitForSeconds(fastSpin8);
            }
            GameController.instance.sound.PlaySfx(Sfx.spinner);

            spinner.DOLocalRotate(rotate, 0.05f);
        }

        GameController.instance.sound.PlaySfx(Sfx.spinDone);
        for (int i = 0; i < slotsContainers.Length; i++)
        {
            slotsContainers[i].DOLocalRotate(endZ, 0.05f);
        }

        yield return Timing.WaitForSeconds(fastSpin7);

        // Runs 0.1 s after the slot containers start their final rotation to -item × 30 degrees.
        slotsContainers[item].DOShakeScale(2, 0.5f, 10, 90, true);

        if (onSpinEnd != null)
        {
            onSpinEnd(item);
        }

        // Online multiplayer never gets the ad offer; clearing spinAgain stops the ad-paid spin
        // from offering another.
        if (spinAgain && !GameController.instance.multiplayer.online)
        {
            spinAgain = false;
            watchAdSpinButton.SetActive(true);
        }
    }
}
