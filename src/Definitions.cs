/*
 * Shared static settings for the game: version strings, object pool ids, layer indexes, slot
 * counts, tile tag keys, sorting orders, animator hashes, UI colours, save file specifiers and
 * status effect numbers. Each save path property reads GameController.instance.PaidMode every time
 * it is accessed and picks one of two password sets, so these properties can only be read once
 * that controller exists. The helpers at the end wrap text in rich text colour tags for UI labels.
 * Most fields are public static and not readonly, so any code can reassign them at runtime.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Definitions
{
	/// <summary>
	/// ObscuredString from the Anti-Cheat Toolkit keeps its text in obscured form in memory and
	/// converts implicitly to and from string literals.
	/// </summary>
	public static ObscuredString PUNServerVersion = ".07";
	public static ObscuredString AppBuildVersion = ".95";

	/// <summary>
	/// Consecutive ids, one for each pooled object kind.
	/// </summary>
	public static int kUIMessagePoolId = 29999;
	public static int kMessagePoolId = 30000;
	public static int kLootAnimationPoolId = 30001;
	public static int kDmgTextPoolId = 30002;
	
	/// <summary>
	/// These are layer indexes, not masks. A physics layer mask for one of them is 1 &lt;&lt;
	/// index, for example 1 &lt;&lt; 8 = 256 for kPlayerLayer.
	/// </summary>
	public static int kPlayerLayer = 8;
	public static int kEnemyLayer = 9;
	public static int kNPCLayer = 10;
	public static int kPetLayer = 11;
	public static int kMap = 12;
	public static int kFOV = 13;
	public static int kItemLayer = 14;
	public static int kWeaponLayer = 15;
	public static int kAttackableObjectLayer = 16;
    public static int kAmmoLayer = 19;
	public static int kDefaultFOV = 3;

	public static int MAXSLOTS = 36;
	public static int MAXCOL = 6;
	public static int MAXHOTKEY = 9;
	public static int kDiscoverySlots = 5;

	public static Vector2 kQuaterVector = new Vector2(0.25f, 0.25f);
	public static Vector2 kHalfVector = new Vector2(0.5f, 0.5f);
	public static string kTileHoe = "digTo";
	public static string kTilePick = "pickTo";
	public static string kTileAxe = "axeTo";
	public static string kTileInteract = "brushTo";
	public static string kTileToAsset = "objectAsset";
	public static string kTileWalkable = "walkable";

	/// <summary>
	/// Within one sorting layer, Unity draws higher orders in front. Loot (-3) therefore appears
	/// above status icons (-4), which appear above placed objects (-5).
	/// </summary>
	public static int kPlacedSortingOrder = -5;
	public static int kMachineStatusIconSortingOrder = -4;
	public static int kLootSortingOrder = -3;

	public static float kWeaponStatusEffectPerc = 0.1f;

	public static float kShakeSpeed = 0.15f;
	public static float kShakePower = 0.15f;

	public static Vector3 kShiverPower = new Vector3(0.0f, 0.0f, 5.0f);
	public static float kShiverDuration = 1.0f;

	/// <summary>
	/// Animator.StringToHash turns each parameter name into its int id once, when the class loads.
	/// Animator calls can then pass the int instead of hashing the string on every call.
	/// </summary>
	public static readonly int anim_Direction = Animator.StringToHash("Direction");
	public static readonly int anim_Move = Animator.StringToHash("Move");
	public static readonly int anim_Idle = Animator.StringToHash("Idle");
	public static readonly int anim_Attack = Animator.StringToHash("Attack");
	public static readonly int anim_Moving = Animator.StringToHash("Moving");
	public static readonly int anim_Idling = Animator.StringToHash("Idling");

	public static Color CursedCol = new Color(0.5607843f, 0.2588235f, 0.2588235f);
	public static Color DiscoverCol = new Color(0.9647059f, 0.8f, 0.3058824f);
	public static Color LockedCol = new Color(0.1960784f, 0.1960784f, 0.1960784f);
	public static Color SlotCol = new Color(0.3f, 0.3f, 0.3f);
	/// <summary>
	/// Used as a tint, white with alpha 0.4 keeps the sprite's colours and only makes it 40%
	/// opaque.
	/// </summary>
	public static Color DisabledCol = new Color(1.0f, 1.0f, 1.0f,0.4f);
	public static Color PlayerDamageCol = new Color(0.85f, 0.22f, 0.22f);
	public static Color EnemyDamageCol = new Color(0.85f, 0.73f, 0.36f);
    /// <summary>
    /// Fully transparent black.
    /// </summary>
    public static Color FadeColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);


	/// <summary>
	/// GetRandomWord picks from this array. Entries can be added or removed without other changes,
	/// because the index range comes from Length.
	/// </summary>
	public static string [] RandomWord = new string [] {"Loving","Extroverted","Needy","Witty","Hard","Soft","Jealous","Denomination","Convictious","Worship","Altrusitic","Kind","Fliratious","Waffling","Shallow","Smoking","Prudent","Evangelism","Classic","Fanatic","Wealth","Education"};

    // RAW SAVE
    public static string kSavePath_Raw
    {
        get
        {
            // The string is an Easy Save specifier whose query parameters turn on encryption with
            // the chosen password. Reading it again after PaidMode changes gives the same file
            // name with the other password. A null GameController.instance makes this getter
            // throw.
            return GameController.instance.PaidMode ? "raw.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "raw.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }
    public static string kSavePath_Raw2
    {
        get
        {
            return GameController.instance.PaidMode ? "raw2.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "raw2.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }
    public static string kSavePath_Raw3
    {
        get
        {
            return GameController.instance.PaidMode ? "raw3.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "raw3.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }
    public static string kSavePath_g
    {
        get
        {
            // The g paths, here and kTSavePath_g, use the second password set; the other
            // PaidMode-based paths use the first.
            return GameController.instance.PaidMode ? "psg3.es?encrypt=true&password=SAVE_PASSWORD_2_PAID" : "psg3.es?encrypt=true&password=SAVE_PASSWORD_2";
        }
    }

    // REFINED DATA
    public static string kSavePath
    {
        get
        {
            // The d, d2 and d3 files follow the same pattern as the raw files. In each pair of
            // branches, only the password suffix differs.
            return GameController.instance.PaidMode ? "d.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "d.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kSavePath_2
    {
        get
        {
            return GameController.instance.PaidMode ? "d2.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "d2.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kSavePath_3
    {
        get
        {
            return GameController.instance.PaidMode ? "d3.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "d3.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kTSavePath_g
    {
        get
        {
            return GameController.instance.PaidMode ? "tpsg3.es?encrypt=true&password=SAVE_PASSWORD_2_PAID" : "tpsg3.es?encrypt=true&password=SAVE_PASSWORD_2";
        }
    }

    public static string kTSavePath
    {
        get
        {
            return GameController.instance.PaidMode ? "td.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "td.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kTSavePath_2
    {
        get
        {
            return GameController.instance.PaidMode ? "td2.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "td2.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kTSavePath_3
    {
        get
        {
            return GameController.instance.PaidMode ? "td3.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "td3.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kTmp
    {
        get
        {
            return GameController.instance.PaidMode ? "tmp.es?encrypt=true&password=SAVE_PASSWORD_PAID" : "tmp.es?encrypt=true&password=SAVE_PASSWORD";
        }
    }

    public static string kTmp2
    {
        get
        {
            return GameController.instance.PaidMode ? "tmp.es?encrypt=true&password=SAVE_PASSWORD_2_PAID" : "tmp.es?encrypt=true&password=SAVE_PASSWORD_2";
        }
    }

	public static string kDummy1 {
		// Unlike the paths above, the b and c specifiers never check PaidMode and always use the
		// base password.
		get {return "b1.es?encrypt=true&password=SAVE_PASSWORD"; }
	}

	public static string kDummy2 {
		get {return "b2.es?encrypt=true&password=SAVE_PASSWORD"; }
	}

	public static string kDummy3 {
		get {return "b3.es?encrypt=true&password=SAVE_PASSWORD"; }
	}

	public static string kDummy4 {
		get {return "c1.es?encrypt=true&password=SAVE_PASSWORD"; }
	}

	public static string kDummy5 {
		get {return "c2.es?encrypt=true&password=SAVE_PASSWORD"; }
	}

	public static string kDummy6 {
		get {return "c3.es?encrypt=true&password=SAVE_PASSWORD"; }
	}

    /// <summary>
    /// Returns a constant, so every read gives 1.
    /// </summary>
    public static int kHandsDamage { get {return 1;} }

	public static float kHungerRate { get{return 1.55f;}}

    public static int BurningDuration
    {
        get
        {
            // The burning, poison, bleed and ice getters each return a fixed constant and are
            // meant to be read in pairs. For example, burning has duration 5 and damage 3, and
            // poison has duration 15 and damage 1.
            return 5;
        }
    }

    public static int BurningDamage
    {
        get
        {
            return 3;
        }
    }

    public static int PoisonDuration
    {
        get
        {
            return 15;
        }
    }

    public static int PoisonDamage
    {
        get
        {
            return 1;
        }
    }

    public static int BleedDuration
    {
        get
        {
            return 10;
        }
    }

    public static int BleedDamage
    {
        get
        {
            return 1;
        }
    }

    public static int IceDuration
    {
        get
        {
            return 5;
        }
    }

    public static int IceSlow
    {
        get
        {
            return 2;
        }
    }

    public static string GetRandomWord()
    {
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to 21
        // across the 22 words. An empty array would make the lookup at index 0 throw.
        return RandomWord[UnityEngine.Random.Range(0, RandomWord.Length)];
    }

    public static string ColorString(string s, string color) {
		// For example, ColorString("5", "red") returns "<color=red>5</color>". The color argument
		// can be a colour name or a hex code that the rich text parser accepts.
		return "<color="+color+">"+s+"</color>";
	}

	public static string DamageColor(string s) {
		return "<color=red>"+s+"</color>";
	}

	public static string HeroColor(string s) {
		// Uses the bare hex opening tag form that TextMeshPro rich text parses, rather than
		// <color=...>.
		return "<#3CA6B5FF>"+s+"</color>";
	}

	public static string EnemyColor(string s) {
		return "<color=red>"+s+"</color>";
	}

	public static string ItemColor(string s) {
		return "<color=yellow>"+s+"</color>";
	}

	public static string PoisonColor(string s) {
		return "<color=purple>"+s+"</color>";
	}

	public static string CoinText(string s) {
		// CoinText("10") gives "10 <color=yellow>G</color>", with a space before the yellow G.
		return s + " <color=yellow>G</color>";
	}

	public static string GemText(string s) {
		// Returns s unchanged, with no colour tags.
		return s;
	}

  public static void Log(string s) {
  }
} 
