/*
 * Level panel whose canvas is toggled by show and hide, and each show refreshes the level text
 * from the level controller. At Start, paid mode hides the menu and the screen's width to height
 * ratio decides whether the extra bar shows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_Level : UI_Panel
{
    [SerializeField] private UI_LevelBar[] levelBars;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private GameObject menu;
    [SerializeField] private GameObject tabletBar;

    protected override void Setup()
    {
        CanvasOn(false);
    }

    private void Start()
    {
        if (GameController.instance.PaidMode)
        {
            menu.SetActive(false);
        }

        // A 4:3 screen gives 1.33, at or below 1.35, so the bar shows. A 16:9 screen gives 1.78,
        // which hides it.
        float width = Screen.width;
        float height = Screen.height;
        float ratio = width / height;
        if (ratio <= 1.35f)
        {
            tabletBar.SetActive(true);
        }
        else
        {
            tabletBar.SetActive(false);
        }
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn(true);
        levelText.text = Helpers.LevelText(GameController.instance.level.Level);
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        CanvasOn(false);
    }
}
