/*
 * Tracks experience and level for five skills, each measured against the ordered thresholds in its
 * own SkillLevelAsset, and broadcasts changes through two static events that any listener can
 * subscribe to. Awake allocates the per-skill arrays, and Init must run after it: Reset zeroes
 * them, then Load reads saved experience and rebuilds levels. GainExp adds experience and lets
 * CheckLevel raise the level and refresh the progress bar. Save writes only experience, since
 * levels are recomputed on load.
 */
using UnityEngine;

public class LevelController : MonoBehaviour
{
    public delegate void OnExpGain(LevelSkills skill, int current, int max);
    public delegate void OnLevelGain(LevelSkills skill, int level);
    public static event OnLevelGain onLevelGain;
    public static event OnExpGain onExpGain;

    [SerializeField]
    private SkillLevelAsset farming;
    [SerializeField]
    private SkillLevelAsset harvesting;
    [SerializeField]
    private SkillLevelAsset crafting;
    [SerializeField]
    private SkillLevelAsset combat;
    [SerializeField]
    private SkillLevelAsset treasureHunting;
    /// <summary>
    /// Both arrays hold one entry per skill, indexed by casting LevelSkills to int.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] currentLevel;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] exp;
    private int[] saveData;
    [SerializeField]
    private Sprite[] rankIcon;

    private void Awake()
    {
        exp = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[5];
        currentLevel = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[5];
        saveData = new int[5];
    }

    private void Load()
    {
        // Without a save for this slot, every skill stays at level 0; the bars show the levels
        // either way.
        if (ES2.Exists(SavePath))
        {
            // The loop below reads exp.Length (five) entries, so the saved array must hold at
            // least that many.
            saveData = ES2.LoadArray<int>(SavePath);

            for (int i = 0; i < exp.Length; i++)
            {
                exp[i] = saveData[i];
                // The buffer is cleared once copied into exp; Save refills it before writing.
                saveData[i] = 0;
            }
        }

        LoadLevels();
    }

    /// <summary>
    /// A skill's level counts how many thresholds, in order, its experience strictly exceeds,
    /// stopping at the first one it doesn't. With thresholds 100 and 250, 100 exp gives level 0,
    /// 101 gives level 1 and 251 gives level 2. Levels only go up here, so Init resets them first.
    /// </summary>
    private void LoadLevels()
    {
        for (int i = 0; i < farming.levels.Length; i++)
        {
            if (exp[(int)LevelSkills.Farming] > farming.levels[i].ExpRequired)
                currentLevel[(int)LevelSkills.Farming]++;
            else
                break;
        }

        for (int i = 0; i < harvesting.levels.Length; i++)
        {
            if (exp[(int)LevelSkills.Harvesting] > harvesting.levels[i].ExpRequired)
                currentLevel[(int)LevelSkills.Harvesting]++;
            else
                break;
        }

        for (int i = 0; i < combat.levels.Length; i++)
        {
            if (exp[(int)LevelSkills.Combat] > combat.levels[i].ExpRequired)
                currentLevel[(int)LevelSkills.Combat]++;
            else
                break;
        }

        for (int i = 0; i < treasureHunting.levels.Length; i++)
        {
            if (exp[(int)LevelSkills.TreasureHunting] > treasureHunting.levels[i].ExpRequired)
                currentLevel[(int)LevelSkills.TreasureHunting]++;
            else
                break;
        }

        for (int i = 0; i < crafting.levels.Length; i++)
        {
            if (exp[(int)LevelSkills.Crafting] > crafting.levels[i].ExpRequired)
                currentLevel[(int)LevelSkills.Crafting]++;
            else
                break;
        }

        if (onLevelGain != null)
        {
            onLevelGain(LevelSkills.Farming, currentLevel[(int)LevelSkills.Farming]);
            onLevelGain(LevelSkills.Harvesting, currentLevel[(int)LevelSkills.Harvesting]);
            onLevelGain(LevelSkills.Crafting, currentLevel[(int)LevelSkills.Crafting]);
            onLevelGain(LevelSkills.Combat, currentLevel[(int)LevelSkills.Combat]);
            onLevelGain(LevelSkills.TreasureHunting, currentLevel[(int)LevelSkills.TreasureHunting]);
        }

        if (onExpGain != null)
        {
            UpdateExpBar(LevelSkills.Farming, farming);
            UpdateExpBar(LevelSkills.Harvesting, harvesting);
            UpdateExpBar(LevelSkills.Crafting, crafting);
            UpdateExpBar(LevelSkills.Combat, combat);
            UpdateExpBar(LevelSkills.TreasureHunting, treasureHunting);
        }
    }

    public void Save()
    {
        for (int i = 0; i < exp.Length; i++)
        {
            saveData[i] = exp[i];
        }

        ES2.Save(saveData, SavePath);
        // The same array is written a second time, under the slot's raw path with the same tag.
        ES2.Save(saveData, GameController.instance.SlotSavePathRaw + Tag);
    }

    public Sprite RankIcon
    {
        get
        {
            // Indexes past the last icon fall back to it; since Level starts at 1, index 0 is
            // never returned here.
            int i = Level >= rankIcon.Length ? rankIcon.Length - 1 : Level;
            return rankIcon[i];
        }
    }

    public Sprite RankIconForLevel(int level)
    {
        int i = level >= rankIcon.Length ? rankIcon.Length - 1 : level;
        return rankIcon[i];
    }

    public bool MinPlaceLevel
    {
        get
        {
            // True once the skill levels add up to at least three.
            return Level >= 4;
        }
    }

    public int CraftLevel
    {
        get { return currentLevel[(int)LevelSkills.Crafting]; }
    }

    public int Level
    {
        get
        {
            // The overall level is 1 plus every skill's level, so five skills at level 2 give 11.
            int level = 1;
            for (int i = 0; i < currentLevel.Length; i++)
            {
                level += currentLevel[i];
            }
            return level;
        }
    }

    public void Init()
    {
        // Reset must come first because LoadLevels only increments levels.
        Reset();
        Load();
    }

    private void Reset()
    {
        for (int i = 0; i < currentLevel.Length; i++)
        {
            currentLevel[i] = 0;
            exp[i] = 0;
        }
    }

    private string SavePath
    {
        get { return GameController.instance.SlotSavePath + Tag; }
    }

    public string Tag
    {
        get { return "&tag=lvcont"; }
    }

    public void GainExp(LevelSkills skill, int exp, bool showExp = false)
    {
        if (showExp)
        {
            GameController.instance.hud.ui_Message.Show(Helpers.Exp(exp), true);
        }

        // The parameter shadows the field, hence this.exp for the array.
        this.exp[(int)skill] += exp;

        CheckLevel(skill);
    }

    public void ADDEXP(int i)
    {
        // Grants combat experience without showing a message.
        GainExp(LevelSkills.Combat, i);
    }

    private void UpdateExpBar(LevelSkills skill, SkillLevelAsset skillAsset)
    {
        int currentLevelIndex = currentLevel[(int)skill];

        int currentExp = exp[(int)skill];
        int lastLevelExpRequire = 0;

        // Progress and max are both measured from the previous threshold. With thresholds 100 and
        // 250, 180 exp at level 1 reports 80 of 150.
        if (currentLevelIndex > 0)
        {
            lastLevelExpRequire = skillAsset.levels[currentLevelIndex - 1].ExpRequired;
        }

        if (onExpGain != null)
        {
            // Past the last threshold the bar reports 1 of 1, i.e. full.
            if (currentLevelIndex >= skillAsset.levels.Length)
            {
                onExpGain(skill, 1, 1);
            }
            else
            {
                onExpGain(skill, currentExp - lastLevelExpRequire, skillAsset.levels[currentLevelIndex].ExpRequired - lastLevelExpRequire);
            }
        }
    }


    /// <summary>
    /// Compares total experience with the threshold for the skill's next level and raises the level
    /// by at most one per call, so a single gain crossing two thresholds only adds one level here.
    /// At max level it returns before updating the bar.
    /// </summary>
    private void CheckLevel(LevelSkills skill)
    {
        // These defaults stay in use only for a skill outside the five cases.
        int max = 100;
        SkillLevelAsset skillAsset = farming;
        switch (skill)
        {
            case LevelSkills.Farming:
                if (currentLevel[(int)skill] >= farming.levels.Length) return;
                max = farming.levels[currentLevel[(int)skill]].ExpRequired;
                break;
            case LevelSkills.Harvesting:
                skillAsset = harvesting;
                if (currentLevel[(int)skill] >= harvesting.levels.Length) return;
                max = harvesting.levels[currentLevel[(int)skill]].ExpRequired;
                break;
            case LevelSkills.Crafting:
                skillAsset = crafting;
                if (currentLevel[(int)skill] >= crafting.levels.Length) return;
                max = crafting.levels[currentLevel[(int)skill]].ExpRequired;
                break;
            case LevelSkills.Combat:
                skillAsset = combat;
                if (currentLevel[(int)skill] >= combat.levels.Length) return;
                max = combat.levels[currentLevel[(int)skill]].ExpRequired;
                break;
            case LevelSkills.TreasureHunting:
                skillAsset = treasureHunting;
                if (currentLevel[(int)skill] >= treasureHunting.levels.Length) return;
                max = treasureHunting.levels[currentLevel[(int)skill]].ExpRequired;
                break;
        }
        // Strictly greater, matching LoadLevels, so exactly reaching a threshold doesn't level up.
        if (exp[(int)skill] > max)
        {
            currentLevel[(int)skill]++;
            GameController.instance.hud.ui_Message.Show(skill.ToString() + " leveled up!", true);

            if (onLevelGain != null)
                onLevelGain(skill, currentLevel[(int)skill]);
        }
        // The bar is updated after the level-up, so it reflects the level this gain reached.
        UpdateExpBar(skill, skillAsset);
    }
}
