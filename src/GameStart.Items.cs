using UnityEngine;
using UnityEngine.UI;

public static partial class GameStart
{
	/// <summary>
	/// The item controllers and panels: inventory, hotkeys, crafting, storage, equipment, shop,
	/// item info, treasure, recipes and discoveries, with their slot prefabs.
	/// </summary>
	static void BuildItems(GameController gc, HudController hud)
	{
		GameObject root = gc.gameObject;
		gc.hotkey = root.AddComponent<HotkeyController>();
		gc.storage = root.AddComponent<StorageController>();
		gc.iap = root.AddComponent<IAPController>();
		Set(gc.iap, "farmingList", GameData.farmingShop);
		Set(gc.iap, "craftingList", GameData.craftingShop);
		Set(gc.iap, "equipList", GameData.equipShop);
		Set(gc.iap, "diamondAsset", GameData.diamond);
		gc.quest = root.AddComponent<QuestController>();
		gc.quest.mainGameQuest = GameData.mainQuest;

		Transform parent = hud.transform;
		GameObject slotPrefab = Prefab<UI_InventorySlot>("UI_InventorySlot").gameObject;
		GameObject craftSlotPrefab = Prefab<UI_CraftSlot>("UI_CraftSlot").gameObject;
		UI_LootItemAnimation loot = Prefab<UI_LootItemAnimation>("UI_LootItemAnimation");
		loot.myTransform = loot.transform;

		hud.ui_Inventory = Item<UI_Inventory>(parent);
		hud.ui_Inventory.inventorySlotPrefab = slotPrefab;
		hud.ui_Inventory.lootAnimationPrefab = loot;
		hud.ui_Inventory.inventoryList = Node("inventoryList", hud.ui_Inventory.transform).AddComponent<GridLayoutGroup>().transform;
		Image dragging = Node("draggingIcon", hud.ui_Inventory.transform).AddComponent<Image>();
		Set(hud.ui_Inventory, "draggingIcon", dragging);
		Set(hud.ui_Inventory, "draggingIconTransform", dragging.transform);
		Fill(hud.ui_Inventory);

		hud.ui_InventoryMenu = Filled(Item<UI_InventoryMenu>(parent));

		hud.ui_HotKeys = Item<UI_HotKeys>(parent);
		hud.ui_HotKeys.hotKeyPrefab = Prefab<UI_HotKeySlot>("UI_HotKeySlot").gameObject;
		Fill(hud.ui_HotKeys);

		hud.ui_Crafting = Item<UI_Crafting>(parent);
		hud.ui_Crafting.craftSlotPrefab = craftSlotPrefab;
		hud.ui_Crafting.discoverySlotPrefab = Prefab<UI_DiscoverSlot>("UI_DiscoverSlot").gameObject;
		Fill(hud.ui_Crafting);
		hud.ui_Crafting.craftChildren = new Image[] { Node("icon", hud.ui_Crafting.craftButton.transform).AddComponent<Image>(), Node("text", hud.ui_Crafting.craftButton.transform).AddComponent<Image>() };

		hud.ui_Storage = Item<UI_Storage>(parent);
		hud.ui_Storage.slotPrefab = slotPrefab;
		Fill(hud.ui_Storage);

		UI_EquipmentSlot equipmentSlot = Node("UI_EquipmentSlot", prefabs).AddComponent<UI_EquipmentSlot>();
		Node("frame", equipmentSlot.transform);
		Set(equipmentSlot, "icons", Blanks("EquipmentSlot", 5));
		Fill(equipmentSlot);
		hud.ui_Equipment = Item<UI_Equipment>(parent);
		hud.ui_Equipment.slotPrefab = equipmentSlot.gameObject;
		Fill(hud.ui_Equipment);

		hud.ui_IAP = Item<UI_IAP>(parent);
		CanvasGroup questPanel = Node("questPanel", hud.ui_IAP.transform).AddComponent<CanvasGroup>();
		CanvasGroup sellPanel = Node("sellPanel", hud.ui_IAP.transform).AddComponent<CanvasGroup>();
		CanvasGroup contentPanel = Node("contentPanel", hud.ui_IAP.transform).AddComponent<CanvasGroup>();
		CanvasGroup descPanel = Node("descPanel", hud.ui_IAP.transform).AddComponent<CanvasGroup>();
		Set(hud.ui_IAP, "contentPanel", contentPanel);
		Set(hud.ui_IAP, "list", Node("list", contentPanel.transform).transform);
		Set(hud.ui_IAP, "descPanel", descPanel);
		Set(hud.ui_IAP, "selectedTitle", Add<TMPro.TextMeshProUGUI>("selectedTitle", descPanel.transform));
		Set(hud.ui_IAP, "selectedDesc", Add<TMPro.TextMeshProUGUI>("selectedDesc", descPanel.transform));
		UI_Quest quest = Add<UI_Quest>("UI_Quest", questPanel.transform);
		Set(hud.ui_IAP, "questPanel", questPanel);
		Set(hud.ui_IAP, "sellPanel", sellPanel);
		Set(hud.ui_IAP, "quest", quest);
		Set(hud.ui_IAP, "completeButton", quest.transform.Find("completeButton").GetComponent<Button>());
		Set(hud.ui_IAP, "sellSlot", Add<UI_SellSlot>("UI_SellSlot", sellPanel.transform));
		Set(hud.ui_IAP, "slotPrefab", Prefab<UI_IAPItem>("UI_IAPItem").gameObject);
		Set(hud.ui_IAP, "menuButtons", new CanvasGroup[] {
			Node("farmingButton", hud.ui_IAP.transform).AddComponent<CanvasGroup>(),
			Node("craftingButton", hud.ui_IAP.transform).AddComponent<CanvasGroup>(),
			Node("equipButton", hud.ui_IAP.transform).AddComponent<CanvasGroup>() });
		Fill(hud.ui_IAP);

		hud.ui_DeleteSlot = Filled(Item<UI_DeleteSlot>(parent));
		hud.ui_ItemInfo = Filled(Item<UI_ItemInfo>(parent));

		hud.ui_Craftable = Item<UI_Craftable>(parent);
		Set(hud.ui_Craftable, "prefab", craftSlotPrefab);
		Fill(hud.ui_Craftable);

		hud.ui_Discovery = Item<UI_Discovery>(parent);
		Set(hud.ui_Discovery, "prefab", Prefab<UI_DiscoveryItem>("UI_DiscoveryItem").gameObject);
		Fill(hud.ui_Discovery);
		hud.ui_Discovery.useCanvas = true;

		hud.ui_Treasure = Item<UI_Treasure>(parent);
		hud.ui_Treasure.slotPrefab = slotPrefab;
		hud.ui_Treasure.sound = false;
		Fill(hud.ui_Treasure);
	}

	/// <summary>
	/// A panel named after its class under parent; its fields are set, then filled.
	/// </summary>
	static T Item<T>(Transform parent) where T : Component
	{
		return Node(typeof(T).Name, parent).AddComponent<T>();
	}

	static T Filled<T>(T c) where T : Component
	{
		Fill(c);
		return c;
	}
}
