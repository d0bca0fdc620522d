using UnityEngine;

public static partial class GameData
{
	public static IAPAsset[] farmingShop, craftingShop, equipShop, npcShop;
	public static QuestAsset mainQuest, npcQuest;

	/// <summary>
	/// Shop offers and quests: offers paid with coins (in copper), gems or an item; the main game
	/// quest and the shop NPC's quest after it.
	/// </summary>
	public static void BuildShop()
	{
		farmingShop = new IAPAsset[] { Offer(seed, 5, 20), Offer(carrot, 1, 10), Offer(feeder, 1, 150) };
		craftingShop = new IAPAsset[] { Offer(wood, 10, 30), Offer(stone, 10, 30), Offer(storageChest, 1, 20, wood) };
		equipShop = new IAPAsset[] { Offer(helmet, 1, 150), Offer(arrow, 20, 40), Offer(key, 1, 5, diamond), Offer(enchantWeapon, 1, 10, diamond), Offer(shield, 1, 20, wood),
			Offer(enchantArmor, 1, 10, diamond), Offer(fireScroll, 1, 10, diamond), Offer(immunePoison, 1, 5, diamond), Offer(repairKit, 1, 60) };
		npcShop = new IAPAsset[] { Offer(seed, 5, 20), Offer(recipePage, 1, 2, diamond), Offer(arrow, 20, 10, wood) };

		mainQuest = Quest(600, "Supplies", "Bring wood and stone for the village.", null, lockedChest, 1, wood, 10, stone, 5);
		npcQuest = Quest(601, "Fresh Fish", "Bring me three fish.", mainQuest, key, 2, fish, 3);
		shopNpc.shop = npcShop;
		shopNpc.quest = npcQuest;
	}

	/// <summary>
	/// Qty of item for cost copper, or for cost of currency when one is given.
	/// </summary>
	static IAPAsset Offer(ObjectAsset item, int qty, int cost, ObjectAsset currency = null)
	{
		IAPAsset offer = ScriptableObject.CreateInstance<IAPAsset>();
		offer.name = item.titleKey;
		offer.item = item;
		offer.Qty = qty;
		offer.Cost = cost;
		offer.Coins = currency == null;
		offer.costCurrency = currency;
		return offer;
	}

	/// <summary>
	/// A quest of the required items, from pairs of item and quantity.
	/// </summary>
	static QuestAsset Quest(int id, string title, string desc, QuestAsset prerequisite, ObjectAsset reward, int rewardQty, params object[] required)
	{
		QuestAsset quest = ScriptableObject.CreateInstance<QuestAsset>();
		quest.name = title;
		quest.id = id;
		quest.titleKey = title;
		quest.descKey = desc;
		quest.prerequisite = prerequisite;
		quest.reward = reward;
		quest.rewardQty = rewardQty;
		quest.required = Requirements(required);
		return quest;
	}
}
