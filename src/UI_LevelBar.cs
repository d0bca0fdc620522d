/*
 * Shows one skill's level and experience. Start subscribes to the level controller's static gain
 * events and sets the translated title for this bar's skill. Each event updates the bar only when
 * its skill matches this bar's skill.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_LevelBar : MonoBehaviour
{
    [SerializeField] private UI_CustomRepeatBar levelBar;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI level;
    [SerializeField] private Image icon;
    [SerializeField] private LevelSkills skill;
    [SerializeField] private Slider expBar;

    private void Start()
    {
        // Events are static and shared by every bar, so each handler filters on its own skill.
        // OnDestroy unsubscribes, so a destroyed bar is not left registered.
        LevelController.onLevelGain += LevelController_onLevelGain;
        LevelController.onExpGain += LevelController_onExpGain;
        // A skill outside these five cases leaves the title text as it was set in the scene.
        switch (skill)
        {
            case LevelSkills.Farming:
                title.text = GameController.instance.lang.Translate(Translations.kFarmingSkill);
                break;
            case LevelSkills.Harvesting:
                title.text = GameController.instance.lang.Translate(Translations.kHarvestingSkill);
                break;
            case LevelSkills.Crafting:
                title.text = GameController.instance.lang.Translate(Translations.kCraftingSkill);
                break;
            case LevelSkills.Combat:
                title.text = GameController.instance.lang.Translate(Translations.kCombatSkill);
                break;
            case LevelSkills.TreasureHunting:
                title.text = GameController.instance.lang.Translate(Translations.kTreasureHuntingSkill);
                break;
        }
    }

    private void OnDestroy()
    {
        LevelController.onLevelGain -= LevelController_onLevelGain;
        LevelController.onExpGain -= LevelController_onExpGain;
    }

    /// <summary>
    /// Experience 40 of 100 sets the slider's max to 100 and its value to 40.
    /// </summary>
    private void LevelController_onExpGain(LevelSkills skill, int current, int max)
    {
        if (this.skill == skill)
        {
            expBar.maxValue = max;
            expBar.value = current;
        }
    }

    private void LevelController_onLevelGain(LevelSkills skill, int level)
    {
        if (this.skill == skill)
        {
            SetLevel(level);
        }
    }

    /// <summary>
    /// Updates both the repeat bar and the number text, whether it is called from a level gain or
    /// directly.
    /// </summary>
    public void SetLevel(int level)
    {
        levelBar.SetValue(level);
        this.level.text = level.ToString();
    }
}
