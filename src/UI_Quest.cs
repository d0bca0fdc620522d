using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest view of the shop panel: what to bring, the reward, and the complete button.
/// </summary>
public class UI_Quest : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI desc;
	[SerializeField] private TextMeshProUGUI required;
	[SerializeField] private Image reward;
	[SerializeField] private TextMeshProUGUI rewardQty;
	[SerializeField] private Button completeButton;
	[SerializeField] private TextMeshProUGUI completeText;

	private QuestAsset quest;

	/// <summary>
	/// A null quest (an NPC without one) shows nothing to complete.
	/// </summary>
	public void ShowQuest(QuestAsset quest)
	{
		this.quest = quest;
		if (quest == null)
		{
			title.text = desc.text = required.text = rewardQty.text = completeText.text = string.Empty;
			reward.enabled = false;
			completeButton.interactable = false;
			return;
		}
		bool done = GameController.instance.quest.IsCompleted(quest);
		title.text = LanguageController.instance.Translate(quest.titleKey);
		desc.text = LanguageController.instance.Translate(quest.descKey);
		required.text = Helpers.RequiredString(quest.required);
		reward.enabled = true;
		reward.sprite = quest.reward.ItemSprite;
		rewardQty.text = Helpers.QuantityString(quest.rewardQty);
		completeText.text = LanguageController.instance.Translate(done ? Translations.kCompleted : Translations.kComplete);
		completeButton.interactable = !done;
	}

	/// <summary>
	/// The complete button.
	/// </summary>
	public void Complete()
	{
		GameController.instance.sound.PlayClick();
		if (quest != null && GameController.instance.quest.Complete(quest))
			ShowQuest(quest);
	}
}
