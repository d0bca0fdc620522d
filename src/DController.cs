/*
 * Tracks the player's diamond balance and spending, along with purchase counts, in the global save
 * using obscured types. Awake builds the two storage paths and loads the balance, the running
 * totals and the per-product purchase counts. Adding or removing diamonds updates the balance,
 * refreshes the HUD text, runs CheckHack and saves. AddPurchase counts a product and adds its coin
 * value to the running total. CheckHack compares the balance and running totals against fixed
 * limits and can set a suspicion flag or call FController.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DController : MonoBehaviour
{
    ObscuredInt count;
    ObscuredString path;
    ObscuredString purchasePath;
    /// <summary>
    /// One purchase counter per product id, so AddPurchase accepts ids 0 to 9.
    /// </summary>
    int[] purchases = new int[10];

    /// <summary>
    /// Sum of coin values of every purchase, compared in CheckHack against what was spent.
    /// </summary>
    ObscuredInt runningTotal = 0;
    /// <summary>
    /// Diamonds spent so far; only RemoveDiamond raises it.
    /// </summary>
    ObscuredInt runningUsed = 0;
    ObscuredBool suspious = false;

    void MySave()
    {
        ES2.Save<int>(Count,path);
        ES2.Save<int>(RunningUsed, Definitions.kSavePath_g + "&tag=" + "drunningu");
    }

    void SavePurchases()
    {
        ES2.Save<int>(purchases, purchasePath);
        ES2.Save<int>(RunningTotal, Definitions.kSavePath_g + "&tag=" + "drunning");
    }

    public void LoadPurchases()
    {

        if (ES2.Exists(purchasePath))
        {
            purchases = ES2.LoadArray<int>(purchasePath);
        }
        else
        {
            purchases = new int[10];
        }
    }

    public void Load()
    {
        if (!ES2.Exists(path))
        {

            // On the first run, when no balance is stored yet, seven tags receive random values
            // from 0 to 99998 and the balance starts at 0.
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "aaaa");
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "abab");
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "abbb");
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "bbbb");
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "bbaa");
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "abba");
            ES2.Save<int>(Random.Range(0, 99999), Definitions.kSavePath_g + "&tag=" + "bbba");
    
            count = 0;
        }
        else
        {
            count = ES2.Load<int>(path);
        }

        if (!ES2.Exists(Definitions.kSavePath_g + "&tag=" + "drunning"))
        {
            runningTotal = 0;
        }
        else
        {
            runningTotal = ES2.Load<int>(Definitions.kSavePath_g + "&tag=" + "drunning");
        }

        if (ES2.Exists(Definitions.kSavePath_g + "&tag=" + "drunningu"))
        {
            runningUsed = ES2.Load<int>(Definitions.kSavePath_g + "&tag=" + "drunningu");
        }
        else
        {
            runningUsed = 0;
        }
    }

    void Awake()
    {
        path = (Definitions.kSavePath_g + "&tag=" + "baba");
        purchasePath = (Definitions.kSavePath_g + "&tag=" + "aabb");
        
        Load();
        LoadPurchases();
    }

    public void UpdateDiamonds()
    {
        GameController.instance.hud.ui_Diamonds.text = "" + Count;

        CheckHack();
    }

    void CheckHack()
    {
        // A player flagged by FingGemHack who has made a purchase and holds diamonds gets UnGem.
        if (FController.Instance.FingGemHack && Count>0 && Purchased) FController.Instance.UnGem();

        // A balance below 0 or above 25000 calls GemHack and Lock, but only for a player with no
        // purchases.
        if (Count < 0||Count>25000)
        {
            if(!Purchased)
            {
                FController.Instance.GemHack();
                FController.Instance.Lock();
            }
        }

        // Spending is compared with the ad count times two plus purchases plus 100. Example: 10
        // ads and a total of 50 allow 20 + 50 + 100 = 170, so using 171 sets the flag, and nothing
        // here clears it again.
        if ((((int)AdMediation.Instance.Count) * 2 + RunningTotal + 100) < RunningUsed)
        {
            suspious = true;
        }

        // Checked on every update: a player with no purchases for whom HowOldAreYou is under 3 and
        // who has spent more than 200 gets GemHack.
        if (GameController.instance.HowOldAreYou() < 3 && !Purchased && RunningUsed>200)
        {
            FController.Instance.GemHack();
        }


    }

    public bool Suspicous
    {
        get
        {
            return suspious;
        }
    }

    public bool FreeSuspicous
    {
        get
        {
            return Suspicous && !Purchased;
        }
    }

    public void AddDiamond(int count)
    {
        // The obscured value is cast to int to do the addition and the result is stored back.
        this.count = (int)this.count+count;
        UpdateDiamonds();
        MySave();
    }

    public void AddPurchase(int id)
    {
        // An id outside 0 to 9 throws here before anything is saved; the diamond balance is not
        // changed by a purchase.
        purchases[id]++;
        runningTotal = ((int)runningTotal) + PPPP.Instance.CoinsValue(id);
        SavePurchases();
    }

    /// <summary>
    /// True as soon as any product has been bought at least once.
    /// </summary>
    public bool Purchased
    {
        get
        {
            for(int i=0;i<purchases.Length;i++)
            {
                if (purchases[i] > 0) return true;
            }

            return false;
        }
    }

    /// <summary>
    /// There is no balance check here; a result below zero shows up through CheckHack in
    /// UpdateDiamonds.
    /// </summary>
    public void RemoveDiamond(int count)
    {
        this.count = (int)this.count-count;
        runningUsed = ((int)runningUsed) + count;
        UpdateDiamonds();
        MySave();
    }


    public int Count
    {
        get
        {
            return (int)count;
        }
    }

    public int RunningUsed
    {
        get
        {
            return (int)runningUsed;
        }
    }

    public int RunningTotal
    {
        get
        {
            return (int)runningTotal;
        }
    }
}
