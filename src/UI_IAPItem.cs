/*
 * Shop list entry. Init shows an asset's icon, title, a quantity when it is above 1, the price,
 * and a durability marker for weapons with HP. It then stores the asset and makes the entry
 * visible. Coin prices are split into gold, silver and copper; other prices show the amount beside
 * the cost currency's sprite. Select hands the stored asset to onSelectSlot, and Disable hides the
 * entry through its canvas group so the shop can reuse it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_IAPItem : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup = null;

    [SerializeField]
    private Image icon = null;

    [SerializeField]
    private TextMeshProUGUI title = null;

    [SerializeField]
    private TextMeshProUGUI quantity = null;

    #region Wallet

    [SerializeField]
    private GameObject goldContainer = null;

    [SerializeField]
    private TextMeshProUGUI goldCost = null;

    [SerializeField]
    private GameObject silverContainer = null;

    [SerializeField]
    private TextMeshProUGUI silverCost = null;

    [SerializeField]
    private GameObject copperContainer = null;

    [SerializeField]
    private TextMeshProUGUI copperCost = null;

    [SerializeField]
    private GameObject customCostContainer = null;

    [SerializeField]
    private Image customCostIcon = null;

    [SerializeField]
    private TextMeshProUGUI customCostCost = null;

    #endregion Wallet

    [SerializeField]
    private CanvasGroup durability = null;

    /// <summary>
    /// Asset from the last Init; Select passes it unchanged, so it is null before any Init.
    /// </summary>
    private IAPAsset current;

    public event OnSelectSlot onSelectSlot;

    public delegate void OnSelectSlot(IAPAsset asset);

    private void Awake()
    {
        customCostContainer.SetActive(false);
        // The custom-cost price and the durability marker start hidden until Init decides whether
        // to show them.
        durability.alpha = 0;
    }

    public void Init(IAPAsset asset)
    {
        icon.sprite = asset.item.ItemSprite;
        title.text = asset.item.Title;
        if (asset.Qty > 1)
        {
            quantity.text = Helpers.QuantityString(asset.Qty);
        }
        else
        {
            quantity.text = string.Empty;
        }

        if (asset.Coins)
        {
            // Coin prices are split into denominations; otherwise the cost is shown with
            // costCurrency's sprite and the coin containers are hidden.
            UpdateCost((int)asset.Cost);
        }
        else
        {
            UpdateGemsCost((int)asset.Cost, asset.costCurrency);
        }

        if (asset.item.Weapon && asset.item.HP > 0)
        {
            durability.alpha = 1;
        }
        else
        {
            durability.alpha = 0;
        }

        current = asset;

        // Makes an entry hidden by Disable visible again when the shop reuses it.
        CanvasOn(true);
    }

    protected void CanvasOn(bool on = true)
    {
        if (on)
        {
            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// Special IAP for inappians, better to hardocede
    /// </summary>
    /// <param name="cost"></param>
    /// <param name="asset"></param>
    private void UpdateGemsCost(int cost, ObjectAsset asset)
    {
        goldContainer.SetActive(false);
        silverContainer.SetActive(false);
        copperContainer.SetActive(false);
        customCostContainer.SetActive(true);

        customCostCost.text = cost.ToString();
        customCostIcon.sprite = asset.ItemSprite;
    }

    private void UpdateCost(int cost)
    {
        customCostContainer.SetActive(false);
        int copper = 0;
        int silver = 0;
        int gold = 0;
        // Same copper-based split as the shop wallet. For example, 250 gives 0 gold, 2 silver and
        // 50 copper, so only the silver and copper containers show.
        gold = cost / 10000;
        cost -= gold * 10000;
        silver = cost / 100;
        copper = cost % 100;

        if (gold > 0)
        {
            goldCost.text = gold.ToString();
            goldContainer.SetActive(true);
        }
        else
        {
            goldContainer.SetActive(false);
        }

        if (silver > 0)
        {
            silverCost.text = silver.ToString();
            silverContainer.SetActive(true);
        }
        else
        {
            silverContainer.SetActive(false);
        }

        if (copper > 0)
        {
            copperCost.text = copper.ToString();
            copperContainer.SetActive(true);
        }
        else
        {
            copperContainer.SetActive(false);
        }
    }

    public void Select()
    {
        if (onSelectSlot != null)
        {
            onSelectSlot(current);
        }
    }

    public void Disable()
    {
        CanvasOn(false);
    }
}
