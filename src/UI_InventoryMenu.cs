/*
 * Menu panel whose canvas turns on with show and off with hide. At Start the craftable and
 * discovery buttons are always hidden, and in paid mode the IAP and purchase buttons are hidden as
 * well.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InventoryMenu : UI_Panel
{
    [SerializeField] private GameObject iapButton;
    [SerializeField] private GameObject purchaseButton;
    [SerializeField] private GameObject craftableButton;
    [SerializeField] private GameObject discoveryButton;

    protected override void Setup()
    {
        CanvasOn(false);
    }

    private void Start()
    {
        if (GameController.instance.PaidMode)
        {
            iapButton.SetActive(false);
            purchaseButton.SetActive(false);
            craftableButton.SetActive(false);
            discoveryButton.SetActive(false);
        }
        else
        {
            craftableButton.SetActive(false);
            discoveryButton.SetActive(false);
        }

    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        CanvasOn(false);
    }
}
