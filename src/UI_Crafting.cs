/*
 * Drives the crafting panel: it lists the recipes the crafting controller allows, lets the player
 * pick one and passes the craft request on. Opening the panel rebuilds the recipe list from the
 * controller's crafting list, filtered by the discovery slots when the controller needs discovery.
 * ShowCraftables then refills the craft slot widgets, creating new ones only when there are more
 * recipes than widgets. Discovery slot widgets made by AddUISlot report hover, selection and
 * content changes back here, so changing their contents refilters the list. The hovered discovery
 * slot is remembered, so releasing a dragged inventory or hotkey slot over it sends its content
 * there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Crafting : MonoBehaviour {

	public delegate void OnClosed();
	public event OnClosed onClosed; //llamado al cerrar el panel

	public Transform craftingList; //panel en el que se introducen los crafteos posibles
	public Transform discoveryList; //panel en el que se seleccionan los slots que se desean crafetar

	public GameObject tryBox; //panel del crafteo
	public GameObject craftBox; //panel del botón de crafteo

	public GameObject craftSlotPrefab; //prefab de los objetos que se pueden crafetar en el crafteo
	public GameObject discoverySlotPrefab; //prefab de los objetos que se pueden seleccionar en el crafteo

	public Button craftButton; //botón de crafteo
	public Image[] craftChildren;
	/// <summary>
	/// One entry per discovery slot index, filled by AddUISlot; OnDiscoverySlotSelected walks the
	/// whole array.
	/// </summary>
	private UI_DiscoverSlot[] discoverySlots;

	[SerializeField]
	private ScrollRect craftScrollRect; //slider que contiene todo el contenido del crafteo

	[SerializeField]
	private CanvasGroup infoText; //texto que aparece cuando no hay opciones de crafteo

	public GameObject stationContainer; //panel que muestra el nombre de la máquina cuando se crafetea a través de una
	public TextMeshProUGUI stationTitle;
	public CanvasGroup stationContainerCanvas;

	public CanvasGroup canvasGroup;

	[SerializeField]
	private GameObject tabletBar;

	private CraftingController craftController;
	private List<CraftingRecipeAsset> recipes = new List<CraftingRecipeAsset>();
	private List<UI_CraftSlot> craftSlots = new List<UI_CraftSlot>();
	/// <summary>
	/// Id of the recipe the player last picked; ShowCraftables reselects the slot whose recipe has
	/// this id, and HideCrafting resets it to -1.
	/// </summary>
	private int currentCraftId;

	private bool tablet;

	/// <summary>
	/// Index of the discovery slot under the pointer, or -1 when there is none; it is read when a
	/// dragged slot is released.
	/// </summary>
	private int currentHoverSlot = -1;

	void Awake(){
		// Sized to Definitions.kDiscoverySlots; AddUISlot writes into it, so slotIndex must be
		// below that count.
		discoverySlots = new UI_DiscoverSlot[Definitions.kDiscoverySlots];
		CanvasOn (false);
	}

	void Start(){
		craftController = GameController.instance.craft;

		float width = Screen.width;
		float height = Screen.height;
		var ratio = width / height;

		// Screens at most 1.35 times as wide as they are high count as tablets: 1024x768 gives
		// 1.33 and shows the tablet bar, while 1920x1080 gives 1.78 and hides it.
		if (ratio <= 1.35f) {
			tablet = true;
			tabletBar.SetActive (true);
		} else {
			tabletBar.SetActive (false);
		}
	}

	#region View

	/// <summary>
	/// Hides by alpha and raycast blocking instead of deactivating, so the panel stays active but a
	/// hidden panel does not catch clicks.
	/// </summary>
	protected void CanvasOn(bool on = true){
		if (on) {
			canvasGroup.alpha = 1.0f;
			canvasGroup.blocksRaycasts = true;
		} else {
			canvasGroup.alpha = 0.0f;
			canvasGroup.blocksRaycasts = false;
		}
	}

	/// <summary>
	/// Needs at least two images in craftChildren; both are tinted with the disabled colour or
	/// white to match the button state.
	/// </summary>
	private void CraftButtonActive(bool active){

		craftButton.interactable = active;
		if (!active) {
			craftChildren [0].color = Definitions.DisabledCol;
			craftChildren [1].color = Definitions.DisabledCol;
		} else {
			craftChildren [0].color = Color.white;
			craftChildren [1].color = Color.white;
		}
	}
		
	public UI_DiscoverSlot AddUISlot(InventorySlot invSlot, int slotIndex){
		GameObject newSlot = Instantiate(discoverySlotPrefab) as GameObject;

		newSlot.transform.SetParent(discoveryList, false);

		UI_DiscoverSlot dSlot = newSlot.GetComponent<UI_DiscoverSlot> ();
		discoverySlots [slotIndex] = dSlot;

		dSlot.Init (invSlot,false, slotIndex);

		// Hover enter and exit set currentHoverSlot, and content changes refilter the recipes
		// through DSlot_onSlotUpdated.
		dSlot.onEnterSlot += OnEnterSlot;
		dSlot.onExitSlot += OnExitSlot;
		dSlot.onSlotUpdated += DSlot_onSlotUpdated;

		dSlot.onSelectSlot += OnDiscoverySlotSelected; //ds el controlador de crafteo llamamos a OnDiscoverySlotSlected y nos devolverá una lista de recetas posibles a ser crafeteadas
		dSlot.onDownSlot += GameController.instance.hud.ui_Inventory.OnDownSlot; //que el inventario sepa que estamos sobre el dSlot
		dSlot.onDragging += GameController.instance.hud.ui_Inventory.OnDragging;
		// The release of this slot goes to both the inventory and the hotkey bar.
		dSlot.onUpSlot += GameController.instance.hud.ui_Inventory.OnDiscoveryUpSlot;
		dSlot.onUpSlot += GameController.instance.hud.ui_HotKeys.OnDiscoveryUpSlot;

		return dSlot;
	}

	public void Toggle(){
		// The panel counts as open while tryBox is active in the hierarchy.
		if (tryBox.activeInHierarchy)
			HideCrafting ();
		else
			ShowCrafting ();
	}

	public void Close(){
		if (tryBox.activeInHierarchy)
			HideCrafting ();
	}
	#endregion
	#region Public Functions

	public void ShowCrafting(string stationName = ""){

		// An empty name hides the station header by alpha only; the previous title text stays in
		// place.
		if (stationName == string.Empty) {
			stationContainerCanvas.alpha = 0;
		} else {
			stationContainerCanvas.alpha = 1;
			stationTitle.text = stationName;
		}

		// Recipes are rebuilt before the canvas is shown, so the panel does not appear with the
		// previous list.
		UpdateCraftingRecipes ();

		CanvasOn ();
	}

	public void HideCrafting(){
		
		recipes.Clear ();
		CraftButtonActive (false);
		CanvasOn(false);
		// With the id cleared, the next opening shows no recipe preselected and the craft button
		// disabled.
		currentCraftId = -1;

		for (int i = 0; i < craftSlots.Count; i++) {
			// -1 matches the cleared currentCraftId.
			craftSlots [i].Deselect (-1);
		}

		if (onClosed != null) {
			onClosed ();
		}
			
	}
		
	private void ShowCraftables(){



		if (tablet) {
			craftScrollRect.PadScrollToTop ();
		} else {
			craftScrollRect.ScrollToTop ();
		}

		// Every existing widget is disabled first. Those within the recipe count are initialised
		// again below, and the rest stay disabled: 5 widgets and 3 recipes leave widgets 3 and 4
		// disabled.
		ClearSlots ();
		CraftButtonActive (false);

		int recipesCount = recipes.Count;

		// With no recipes, the info text shows and the craft button stays disabled.
		if (recipesCount == 0) {
			infoText.alpha = 1;
			return;
		}

		infoText.alpha = 0;

		for (int i = 0; i < recipesCount; i++) {
			// Widgets are reused by position, and only recipes past the current widget count get
			// new ones, so the widget list only grows. The button turns back on only if the recipe
			// picked earlier is still listed.
			if (i < craftSlots.Count) {
				craftSlots [i].Init (recipes[i]);

				if (recipes [i].Id == currentCraftId) {
					CraftButtonActive (true);
					craftSlots [i].Select ();
				}
			} else {
				CreateCraftSlot (recipes[i]);
			}
		}


	}

	#endregion

		
	public void DoCraft(){
		craftController.DoCraft ();
	}

	private void CreateCraftSlot(CraftingRecipeAsset recipe){

		GameObject go = Instantiate (craftSlotPrefab) as GameObject;
		go.transform.SetParent (craftingList, false);

		UI_CraftSlot newCraft = go.GetComponent<UI_CraftSlot> ();
		newCraft.Init (recipe);
		craftSlots.Add (newCraft);

		// Handlers run in the order they were added: the controller hears the selection before
		// this panel updates its highlight and button.
		newCraft.onSelectSlot += craftController.OnCrafting;
		newCraft.onSelectSlot += CSlot_onSelectSlot;

	}

	void CSlot_onSelectSlot (int craftId){
		// Every slot receives the chosen id, including the selected one.
		for (int i = 0; i < craftSlots.Count; i++) {
			craftSlots [i].Deselect (craftId);
		}
			
		currentCraftId = craftId;
		CraftButtonActive (true);

		GameController.instance.sound.PlaySfx (Sfx.click);
	}

	private void ClearSlots(){
		for (int i = 0; i < craftSlots.Count; i++) {
			craftSlots [i].Disable ();
		}
	}

	public void OnDiscoverySlotSelected(int slot){
		// Deselects every other discovery slot; each entry of discoverySlots must have been filled
		// by AddUISlot.
		for (int i = 0; i < discoverySlots.Length; i++) {
			if (i == slot)
				continue;

			discoverySlots [i].Deselect ();
		}

		craftController.OnDiscoverySlotSelected (slot);
	}

	private void UpdateCraftingRecipes(){
		recipes.Clear ();
		// Without discovery, every recipe is listed; with it, only those that CanCraftFromThese
		// accepts for the current discovery slots and EasyDiscover setting.
		for (int i = 0; i < craftController.CraftingList.items.Length; i++) {
			if (craftController.NeedDiscover) {
				if (craftController.CraftingList.items [i].CanCraftFromThese (craftController.DiscoverySlots,craftController.EasyDiscover))
					recipes.Add (craftController.CraftingList.items [i]);
			} else {
				recipes.Add (craftController.CraftingList.items [i]);
			}
		}
		ShowCraftables ();
	}

	void DSlot_onSlotUpdated (){
		// When discovery is off, the list already holds every recipe, so slot changes leave it
		// alone.
		if (craftController.NeedDiscover) {
			recipes.Clear ();
			for (int i = 0; i < craftController.CraftingList.items.Length; i++) {
				if (craftController.CraftingList.items [i].CanCraftFromThese (craftController.DiscoverySlots,craftController.EasyDiscover))
					recipes.Add (craftController.CraftingList.items [i]);
			}
			ShowCraftables ();
		}
	}

	public void OnInventorySlotUpSlot(int up){
		
		// Called when inventory slot up is released. If the pointer is over a discovery slot, the
		// controller is asked to replace that slot's content. Hover is cleared either way, so a
		// later release elsewhere does nothing.
		if (currentHoverSlot != -1)
			craftController.ReplaceInventorySlotContent (up, currentHoverSlot);

		currentHoverSlot = -1;

	}

	public void OnHotKeyUpSlot(int up){
		// Same as OnInventorySlotUpSlot, for a hotkey slot.
		if (currentHoverSlot != -1)
			craftController.ReplaceHotKeySlotContent (up, currentHoverSlot);

		currentHoverSlot = -1;

	}

	public void OnEnterSlot(int enter){
		currentHoverSlot = enter;
	}

	public void OnExitSlot (int exit){
		// Clears the hover whichever slot was left.
		currentHoverSlot = -1;
	}

}
