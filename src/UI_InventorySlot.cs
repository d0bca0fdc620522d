/*
 * Displays one inventory slot and turns pointer input on it into events. Init binds the view to an
 * InventorySlot, whose change, enchant and life events redraw the icon, count, enchant label and
 * life bar. Down starts a drag coroutine that hides the icon and reports the mouse position on
 * each pass. Up stops it, restores the icon and then raises onUpSlot with this slot's index.
 * Enter, Exit and Select raise index events that the inventory panel uses to track hover and keep
 * a single selection.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_InventorySlot : MonoBehaviour
{
    [SerializeField] protected bool hotKey = false;
    [SerializeField] protected Image cursedImage;
    [SerializeField] protected Image itemImage;
    [SerializeField] protected TextMeshProUGUI qty;
    [SerializeField] protected Image selected;
    [SerializeField] protected Button button;
    [SerializeField] protected TextMeshProUGUI status;
    [SerializeField] protected TextMeshProUGUI enchantment;
    [SerializeField] protected Slider lifeBar;

    protected int slotIndex;
    protected Transform myTransform;
    protected bool locked;

    /// <summary>
    /// True while a drag started by this slot is running. The coroutine loops until OnUp clears it.
    /// </summary>
    private bool moving;

    public event OnSelectSlot onSelectSlot;
    public event OnDownSlot onDownSlot;
    public event OnUpSlot onUpSlot;
    public event OnEnterSlot onEnterSlot;
    public event OnExitSlot onExitSlot;
    public event OnDragging onDragging;
    /// <summary>
    /// Every part starts hidden until the bound InventorySlot reports an item.
    /// </summary>
    private void Awake()
    {
        myTransform = transform;
        itemImage.enabled = false;
        qty.enabled = false;
        selected.enabled = false;
        status.enabled = false;
        cursedImage.enabled = false;
        enchantment.enabled = false;
        lifeBar.gameObject.SetActive(false);
    }
    /// <summary>
    /// Redraws follow the data slot's events from here on. The object is renamed, for example to
    /// InventorySlot_4, and the button stays interactable unless locked is set.
    /// </summary>
    public virtual void Init(InventorySlot slot, bool hotkey, int index)
    {
        hotKey = hotkey;
        slotIndex = index;
        name = "InventorySlot_" + slotIndex;
        slot.onChange += Slot_onChange;
        slot.onEnchant += Slot_onEnchant;
        slot.onDecreaseLife += Slot_onDecreaseLife;
        button.interactable = !locked;
    }

    public Sprite Sprite { get { return itemImage.sprite; } }

    #region Event Handlers
    /// <summary>
    /// A life of zero or less selects the slot, which raises onSelectSlot, instead of updating the
    /// bar.
    /// </summary>
    protected void Slot_onDecreaseLife(int currentHP)
    {
        if (currentHP <= 0)
        {
            Select();
        }
        else
        {
            lifeBar.value = currentHP;
        }
    }
    protected virtual void Slot_onIdentified(ItemProperties properties)
    {
        qty.text = properties.quantity.ToString();

        // A quantity of 1 or less hides the count, while a quantity of 5 shows "5".
        if (properties.quantity <= 1)
        {
            qty.enabled = false;
        }
        else
        {
            qty.enabled = true;
        }

        if (properties.HaveLife)
        {
            lifeBar.gameObject.SetActive(true);
            lifeBar.maxValue = properties.MaxHP;
            lifeBar.value = properties.CurrentHP;
        }
        else
        {
            lifeBar.gameObject.SetActive(false);
        }

        Slot_onEnchant(properties.Enchant);
    }
    /// <summary>
    /// 0 hides the label. A value of -2 shows in red and +3 shows in green, with the text built by
    /// Helpers.EnchantValue.
    /// </summary>
    protected void Slot_onEnchant(int value)
    {
        if (value == 0)
        {
            enchantment.enabled = false;
        }
        else
        {
            enchantment.enabled = true;
            enchantment.text = Helpers.EnchantValue(value);
            if (value < 0)
            {
                enchantment.color = Color.red;
            }
            else
            {
                enchantment.color = Color.green;
            }
        }
    }
    protected void Slot_onChange(Sprite sprite, ItemProperties properties)
    {
        // A null sprite means the slot is empty, so every overlay is hidden along with the icon.
        if (sprite == null)
        {
            itemImage.sprite = null;
            itemImage.enabled = false;
            qty.enabled = false;
            enchantment.enabled = false;
            selected.enabled = false;
            status.enabled = false;
            lifeBar.gameObject.SetActive(false);
        }
        else
        {
            itemImage.sprite = sprite;
            itemImage.enabled = true;
            Slot_onIdentified(properties);
        }
    }
    #endregion

    #region Public Methods
    public void Deselect()
    {
        selected.enabled = false;
    }
    public void Unlock()
    {
        locked = false;
        button.interactable = !locked;
    }
    public virtual void Select()
    {
        if (onSelectSlot != null)
        {
            onSelectSlot(slotIndex);
        }
        selected.enabled = true;
    }
    public Vector2 Position()
    {
        return myTransform.position;
    }
    #endregion

    #region Button
    public virtual void Enter()
    {
        if (onEnterSlot != null)
        {
            onEnterSlot(slotIndex);
        }
    }
    public virtual void Exit()
    {
        if (onExitSlot != null)
        {
            onExitSlot(slotIndex);
        }
    }
    public virtual void Down()
    {
        OnDown();
        if (onDownSlot != null)
        {
            onDownSlot(slotIndex, itemImage.sprite);
        }
    }
    /// <summary>
    /// A drag only starts when the slot shows an item, so an empty slot raises onDownSlot but
    /// starts no drag.
    /// </summary>
    protected virtual void OnDown()
    {
        if (itemImage.enabled)
        {
            moving = true;
            MovementEffects.Timing.RunCoroutine(_Moving());
        }
    }
    protected IEnumerator<float> _Moving()
    {
        itemImage.enabled = false;
        while (moving)
        {
            Vector3 pos = Input.mousePosition;
            pos.z = 0;
            if (onDragging != null)
            {
                onDragging(pos, true);
            }
            // Yields between passes, so the loop follows the mouse until moving is cleared.
            yield return 0;
        }
    }
    /// <summary>
    /// OnUp runs before onUpSlot, so its hover check sees currentHoverSlot before the inventory
    /// panel resets it to -1.
    /// </summary>
    public virtual void Up()
    {
        OnUp();
        if (onUpSlot != null)
        {
            onUpSlot(slotIndex);
        }
    }
    protected virtual void OnUp()
    {
        if (moving)
        {
            moving = false;

            if (GameController.instance.hud.ui_Inventory.CurrentHoverSlot == slotIndex)
            {
                itemImage.enabled = true;
            }
            HideDragging();
        }
    }
    /// <summary>
    /// Tells listeners to hide the drag icon, then shows this slot's icon whenever it has a sprite.
    /// </summary>
    protected void HideDragging()
    {
        if (onDragging != null)
        {
            onDragging(Vector3.zero, false);
        }

        if (itemImage.sprite == null)
        {
            itemImage.enabled = false;
        }
        else
        {
            itemImage.enabled = true;
        }
    }
    #endregion
    public delegate void OnDownSlot(int down, Sprite sprite);
    public delegate void OnDragging(Vector3 position, bool dragging);
    public delegate void OnEnterSlot(int enter);
    public delegate void OnExitSlot(int exit);
    public delegate void OnSelectSlot(int slot);
    public delegate void OnUpSlot(int up);
}
