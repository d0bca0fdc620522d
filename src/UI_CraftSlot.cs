using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One recipe in the crafting list or the recipe book: its product's icon and quantity. Slots are
/// reused: Init shows a recipe, Disable hides the slot.
/// </summary>
public class UI_CraftSlot : MonoBehaviour
{
	public delegate void OnSelectSlot(int craftId);
	public event OnSelectSlot onSelectSlot;

	[SerializeField] private Image icon;
	[SerializeField] private TextMeshProUGUI qty;
	[SerializeField] private Image selected;
	[SerializeField] private Button button;
	[SerializeField] private CanvasGroup canvasGroup;

	private CraftingRecipeAsset recipe;

	public CraftingRecipeAsset Recipe { get { return recipe; } }

	public void Init(CraftingRecipeAsset recipe)
	{
		this.recipe = recipe;
		name = "CraftSlot_" + recipe.Id;
		icon.sprite = recipe.productAsset.sprite;
		qty.text = recipe.Quantity > 1 ? recipe.Quantity.ToString() : string.Empty;
		selected.enabled = false;
		canvasGroup.alpha = 1;
		canvasGroup.blocksRaycasts = true;
	}

	/// <summary>
	/// A locked recipe shows a faint dark icon and can't be chosen.
	/// </summary>
	public void Lock(bool locked)
	{
		Color color = Color.white;
		if (locked)
		{
			color = Color.black;
			color.a = 0.1f;
		}
		icon.color = color;
		button.interactable = !locked;
	}

	public void Select()
	{
		if (onSelectSlot != null)
			onSelectSlot(recipe.Id);
		selected.enabled = true;
	}

	/// <summary>
	/// Only the slot of craftId stays marked; -1 clears every mark.
	/// </summary>
	public void Deselect(int craftId)
	{
		selected.enabled = recipe != null && recipe.Id == craftId;
	}

	public void Disable()
	{
		selected.enabled = false;
		canvasGroup.alpha = 0;
		canvasGroup.blocksRaycasts = false;
	}
}
