/*
 * Builds the recipe book from a recipe list: one slot per recipe, locked unless its Id is among
 * the unlocked ids, with a count of discovered over total. Unlock later brightens a slot and
 * raises the count; selecting a slot leaves only it marked, tells the controller and fills the
 * info box with the product's title and requirements.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The recipe book: every recipe that can be unlocked, the unlocked ones bright and selectable to
/// see what they need.
/// </summary>
public class UI_Craftable : UI_Panel
{
	[SerializeField] private GameObject prefab;
	[SerializeField] private Transform list;
	[SerializeField] private TextMeshProUGUI discovered;
	[SerializeField] private GameObject infoBox;
	[SerializeField] private TextMeshProUGUI infoBoxTitle;
	[SerializeField] private TextMeshProUGUI infoBoxReq;

	private List<UI_CraftSlot> slots = new List<UI_CraftSlot>();
	private CraftableController controller;
	private int unlocked;

	protected override void Setup()
	{
		useCanvas = true;
		CanvasOn(false);
		infoBox.SetActive(false);
	}

	/// <summary>
	/// Each call instantiates new slots appended after any existing ones and adds to the unlocked
	/// count.
	/// </summary>
	public void Init(AllCraftAssetList list, List<int> unlocked, CraftableController controller)
	{
		this.controller = controller;
		for (int i = 0; i < list.items.Length; i++)
		{
			GameObject go = Instantiate(prefab);
			go.transform.SetParent(this.list, false);
			UI_CraftSlot slot = go.GetComponent<UI_CraftSlot>();
			slot.Init(list.items[i]);
			go.name = "RecipeSlot_" + list.items[i].Id;
			bool unlock = unlocked.Contains(list.items[i].Id);
			slot.Lock(!unlock);
			slot.onSelectSlot += OnSelectSlot;
			slots.Add(slot);
			if (unlock)
				this.unlocked++;
		}
		UpdateCount();
	}

	/// <summary>
	/// Stops at the first slot holding this recipe; a recipe not in the book changes nothing.
	/// </summary>
	public void Unlock(CraftingRecipeAsset craft)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			if (slots[i].Recipe == craft)
			{
				slots[i].Lock(false);
				unlocked++;
				UpdateCount();
				return;
			}
		}
	}

	void UpdateCount()
	{
		// With 3 of 20 recipes unlocked this reads the translated label followed by 3/20.
		discovered.text = LanguageController.instance.Translate(Translations.kDiscovered) + " " + unlocked + "/" + slots.Count;
	}

	void OnSelectSlot(int craftId)
	{
		for (int i = 0; i < slots.Count; i++)
		{
			slots[i].Deselect(craftId);
			if (slots[i].Recipe.Id == craftId)
			{
				controller.ShowCraftable(slots[i].Recipe);
				infoBoxTitle.text = Helpers.ItemTitleString(slots[i].Recipe.productAsset);
				infoBoxReq.text = Helpers.RequiredString(slots[i].Recipe.required);
				infoBox.SetActive(true);
			}
		}
	}

	public void HideInfoBox()
	{
		GameController.instance.sound.PlayClick();
		infoBox.SetActive(false);
	}

	protected override void HidePanel()
	{
		base.HidePanel();
		infoBox.SetActive(false);
	}
}
