using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's screen: every panel, the gem balance, the fade and the menu. A menu is active while
/// a panel that takes the whole screen is open, and then the player does not move. A panel that a
/// hit opens (station, chest, shop) takes the touch, as the engine's UI would: the attack ends.
/// </summary>
public class HudController : MonoBehaviour
{
	public UI_Inventory ui_Inventory;
	public UI_InventoryMenu ui_InventoryMenu;
	public UI_HotKeys ui_HotKeys;
	public UI_Crafting ui_Crafting;
	public UI_Storage ui_Storage;
	public UI_Equipment ui_Equipment;
	public UI_IAP ui_IAP;
	public UI_DeleteSlot ui_DeleteSlot;
	public UI_ItemInfo ui_ItemInfo;
	public UI_Confirm ui_Confirm;
	public UI_Message ui_Message;
	public UI_CharacterCreate ui_CharacterCreate;
	public UI_Craftable ui_Craftable;
	public UI_Discovery ui_Discovery;
	public UI_Fishing ui_Fishing;
	public UI_GiftSpin ui_GiftSpin;
	public UI_Treasure ui_Treasure;
	public UI_Level ui_Level;
	public UI_Options ui_Options;
	public UI_Gameover ui_Gameover;
	public UI_Emotes ui_Emotes;
	public UI_FriendsList ui_FriendsList;
	public UI_FriendRequest ui_FriendRequest;
	public UI_LobbyChat ui_LobbyChat;
	public UI_Leaderboard ui_Leaderboard;
	public UI_Loading ui_Loading;
	public UI_Multiplayer ui_Multiplayer;
	public UI_MultiplayerOptions ui_MultiplayerOptions;
	public TextMeshProUGUI ui_Diamonds;
	public GameObject menu;
	public GameObject gameButtons;
	public Image fader;

	void Start()
	{
		fader.gameObject.SetActive(false);
		GameController.instance.diamond.UpdateDiamonds();
		GameController.instance.inventory.onShowMessage += InventoryMessage;
		GameController.instance.inventory.onInventoryFull += InventoryFull;
	}

	void InventoryMessage(string msg)
	{
		ui_Message.Show(msg, true);
	}

	void InventoryFull(ObjectAsset item)
	{
		ui_Message.Show(Translations.kInventoryFullText, true);
	}

	/// <summary>
	/// True while a panel that covers the game is open.
	/// </summary>
	public bool MenuActive
	{
		get
		{
			return ui_Inventory.Active || ui_IAP.Active || ui_Storage.Active || ui_CharacterCreate.Active || ui_Options.Active
				|| ui_Level.Active || ui_Discovery.Active || ui_Craftable.Active || ui_GiftSpin.Active || ui_Gameover.Active;
		}
	}

	public void ShowMenu(bool show)
	{
		menu.SetActive(show);
		gameButtons.SetActive(!show);
		ui_Options.ShowReturnToMenuButton(!show);
	}

	/// <summary>
	/// Closes every panel, as returning to the menu does.
	/// </summary>
	public void CloseAll()
	{
		UI_Panel[] panels = GetComponentsInChildren<UI_Panel>(true);
		for (int i = 0; i < panels.Length; i++)
			panels[i].Close();
		ui_Crafting.Close();
		ui_Confirm.Close();
	}

	public void ToggleInventory()
	{
		if (ui_Inventory.Active)
		{
			ui_Inventory.Close();
			ui_Crafting.Close();
		}
		else
		{
			ui_Inventory.Show();
			ui_Crafting.ShowCrafting();
		}
	}

	/// <summary>
	/// Opens the inventory with a station's own crafting list, titled with the station's name.
	/// </summary>
	public void ToggleInventoryCustomCrafting(string title)
	{
		PlayerWeapon.ATTACKING = false;
		ui_Inventory.Show();
		ui_Crafting.ShowCrafting(title);
	}

	/// <summary>
	/// Shows a shop's items in the storage panel, beside the inventory.
	/// </summary>
	public void ToggleShop(List<InventorySlot> slots, int count, string title)
	{
		PlayerWeapon.ATTACKING = false;
		ui_Inventory.Show();
		ui_Storage.ShowSlots(slots, count, title);
	}

	/// <summary>
	/// A stationed NPC opens its shop and quest beside the inventory.
	/// </summary>
	public void ShowNPC(NPCAsset npc)
	{
		PlayerWeapon.ATTACKING = false;
		ui_Inventory.Show();
		ui_IAP.ShowNPC(npc.shop, npc.sprite, npc.Title, npc.quest);
	}

	/// <summary>
	/// Selling shows the sell slot; it needs the inventory open to drag from.
	/// </summary>
	public void SellMode(bool sell)
	{
		if (sell)
			ui_Inventory.Show();
	}

	public void BlackOut()
	{
		fader.gameObject.SetActive(true);
		fader.DOFade(1f, 0.25f);
	}

	public void HideFade()
	{
		fader.DOFade(0f, 0.25f).OnComplete(HideFader);
	}

	void HideFader()
	{
		fader.gameObject.SetActive(false);
	}
}
