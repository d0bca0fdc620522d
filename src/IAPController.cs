using UnityEngine;

/// <summary>
/// The NPC shop: the offer chosen in the shop panel is bought with coins, gems (the diamond) or
/// another item, and lands in the inventory.
/// </summary>
public class IAPController : MonoBehaviour
{
	[SerializeField]
	private IAPAsset[] farmingList;
	[SerializeField]
	private IAPAsset[] craftingList;
	[SerializeField]
	private IAPAsset[] equipList;
	[SerializeField]
	private ObjectAsset diamondAsset;

	private IAPAsset selected;

	void Start()
	{
		GameController.instance.hud.ui_IAP.onBuy += Buy;
	}

	public IAPAsset[] FarmingList { get { return farmingList; } }
	public IAPAsset[] CraftingList { get { return craftingList; } }
	public IAPAsset[] EquipList { get { return equipList; } }

	public void OnShopItemSelected(IAPAsset asset)
	{
		selected = asset;
	}

	/// <summary>
	/// Pays for the chosen offer and adds it; nothing is paid when the price can't be met or the
	/// inventory has no room for it.
	/// </summary>
	void Buy()
	{
		if (selected == null)
			return;
		InventoryController inventory = GameController.instance.inventory;
		if (inventory.GetSameOrEmptySlot(selected.item, selected.Qty) == -1 && selected.item != diamondAsset)
		{
			GameController.instance.hud.ui_Message.Show(Translations.kInventoryFullText, true);
			return;
		}
		if (selected.Coins)
		{
			if (!inventory.ConsumeCoins(selected.Cost))
			{
				GameController.instance.hud.ui_Message.Show(Translations.kNotEnoughCoins, true);
				return;
			}
		}
		else if (selected.costCurrency == diamondAsset)
		{
			if (GameController.instance.diamond.Count < selected.Cost)
			{
				NotEnough();
				return;
			}
			GameController.instance.diamond.RemoveDiamond(selected.Cost);
		}
		else
		{
			if (!inventory.HasEnoughItems(selected.costCurrency, selected.Cost))
			{
				NotEnough();
				return;
			}
			inventory.RemoveItemsFromInventory(selected.costCurrency, selected.Cost);
		}
		GameController.instance.sound.PlaySfx(Sfx.purchase);
		inventory.AddToInventory(selected.item, selected.Qty, default(ItemProperties));
	}

	void NotEnough()
	{
		GameController.instance.hud.ui_Message.Show(string.Format(LanguageController.instance.Translate(Translations.kNotEnoughItem), selected.costCurrency.Title), false);
	}

	/// <summary>
	/// A key opened a chest.
	/// </summary>
	public void KeyUsed()
	{
		MyAnalytics.LogEvent("KeyUsed", "Treasure");
	}
}
