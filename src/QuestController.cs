using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quests of the played slot: a quest is completed by handing in its required items from the
/// inventory, which gives its reward. The completed quests are saved with the slot.
/// </summary>
public class QuestController : MonoBehaviour
{
	public QuestAsset mainGameQuest;

	private List<int> completed = new List<int>();

	void Start()
	{
		GameController.instance.onGameStarted += Load;
	}

	string SavePath { get { return GameController.instance.SlotSavePath + "&tag=quests"; } }

	void Load(bool host)
	{
		completed = ES2.Exists(SavePath) ? ES2.LoadList<int>(SavePath) : new List<int>();
	}

	public bool IsCompleted(QuestAsset quest)
	{
		return completed.Contains(quest.id);
	}

	/// <summary>
	/// Takes the required items and gives the reward; a quest whose prerequisite is not completed,
	/// or whose items are missing, is refused with a message.
	/// </summary>
	public bool Complete(QuestAsset quest)
	{
		if (IsCompleted(quest))
			return false;
		InventoryController inventory = GameController.instance.inventory;
		if (quest.prerequisite != null && !IsCompleted(quest.prerequisite))
		{
			GameController.instance.hud.ui_Message.Show(string.Format(LanguageController.instance.Translate(Translations.kQuestNeedsCompleted), LanguageController.instance.Translate(quest.prerequisite.titleKey)), false);
			return false;
		}
		for (int i = 0; i < quest.required.Length; i++)
		{
			if (!inventory.HasEnoughItems(quest.required[i].item, quest.required[i].Quantity))
			{
				GameController.instance.hud.ui_Message.Show(Translations.kQuestItemMissing, true);
				return false;
			}
		}
		for (int i = 0; i < quest.required.Length; i++)
			inventory.RemoveItemsFromInventory(quest.required[i].item, quest.required[i].Quantity);
		if (inventory.AddToInventory(quest.reward, quest.rewardQty, default(ItemProperties)) == -1)
			GameController.instance.map.LootSpawn(GameController.instance.player.MyPosition, quest.reward, true, -1, quest.rewardQty);
		completed.Add(quest.id);
		ES2.Save<int>(completed, SavePath);
		GameController.instance.sound.PlaySfx(Sfx.purchase);
		GameController.instance.hud.ui_Message.Show(Translations.kCompleted, true);
		return true;
	}
}
