/*
 * Runs a daily gift spinner. It keeps one gift set, saves the date of the last spin and the index
 * for the next set with ES2, and offers a free spin after a delay once a day has passed and the
 * server time checks pass. The HUD spinner drives the rest: a spin saves the date, and the spin
 * result grants its slot's gift only while the legit flag is set. That flag is set by a free spin
 * or by an ad watch.
 */
using UnityEngine;
using UIEnums;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpinController : MonoBehaviour {

    //All the gifts
    public GiftsSpinnerAsset gifts;
    ObscuredString spinSave;
    System.DateTime lastSpin;
    ObscuredBool legit;

	public delegate void OnShowSpin(GiftsSpinnerAsset.GiftSlot[] assets);
	public event OnShowSpin onShowSpin;

	GiftsSpinnerAsset.GiftSlot[] Gifts {
		get {
            // currentSet must index into gifts.days; it comes from a random pick or from the saved
            // value.
            return gifts.days[currentSet].gifts;
        }
	}

	ObscuredInt currentSet;

	void Awake() {
		currentSet = (ObscuredInt)Random.Range(0, gifts.days.Length);
		spinSave = Definitions.kSavePath_g + "&tag=sps";
		Load();
	}

	void MySave() {
		lastSpin = System.DateTime.Today;
        ES2.Save(Helpers.ConvertToUnixTimestamp(lastSpin), spinSave);
		// Picks a random set for the next Load without changing the set shown now.
		ES2.Save(Random.Range(0, gifts.days.Length), Definitions.kSavePath_g + "&tag=spsav");
	}

	public void Load() {
		// In the Windows editor the saved spin time is cleared on every load, so a free spin is
		// always available there.
		if (Application.platform == RuntimePlatform.WindowsEditor)
			ES2.Delete (spinSave);
        if(ES2.Exists(spinSave)) {
			lastSpin = Helpers.ConvertFromUnixTimestamp(ES2.Load<double>(spinSave));
        }
        else {
            // With no save, yesterday is stored so that the first check qualifies.
            lastSpin = System.DateTime.Today.AddDays(-1);
            ES2.Save(Helpers.ConvertToUnixTimestamp(lastSpin), spinSave);
        }

		if(ES2.Exists(Definitions.kSavePath_g + "&tag=spsav"))
			currentSet = (ObscuredInt)ES2.Load<int>(Definitions.kSavePath_g + "&tag=spsav");
	}
	
	void Start () {
		if (GameController.instance.PaidMode)
			return;

		GameController.instance.hud.ui_GiftSpin.onSpin += GameController_instance_hud_ui_GiftSpin_onSpin;
		GameController.instance.hud.ui_GiftSpin.onSpinEnd += GameController_instance_hud_ui_GiftSpin_onSpinEnd;
		GameController.instance.hud.ui_GiftSpin.onAdWatch += GameController_instance_hud_ui_GiftSpin_onAdWatch;

		if (Application.platform == RuntimePlatform.WindowsEditor)
			Invoke ("CheckForFreeSpin", 1f);
		else
			Invoke ("CheckForFreeSpin", 120f);
	}

	void GameController_instance_hud_ui_GiftSpin_onAdWatch ()
	{
		legit = true;
	}

	void GameController_instance_hud_ui_GiftSpin_onSpin ()
	{
		MySave();
	}

	void GameController_instance_hud_ui_GiftSpin_onSpinEnd (int slot)
	{
		if(legit)
		{
			// AddToInventory returning -1 spawns the gift as loot at the player's position
			// instead. The flag is cleared afterwards, so one grant pays out once.
			if (GameController.instance.inventory.AddToInventory (Gifts [slot].gift, Gifts[slot].Qty ) == -1)
			{
				GameController.instance.map.LootSpawn(GameController.instance.player.MyPosition, Gifts [slot].gift, true);
			}
			GameController.instance.QuickSave ();
			legit = false;
		}
	}

	bool TimeHacker()
	{
		// Reports true when device UTC time is more than one day past the server timestamp.
		if (System.DateTime.UtcNow > Helpers.ConvertFromUnixTimestamp (ServerController.Timestamp).AddDays(1.0))
			return true;
		return false;
	}

	void CheckForFreeSpin() 
	{
		if (!ServerController.IsUpdated || TimeHacker() || FController.Instance.AnyHacker)
			return;

		System.DateTime serverTime = Helpers.ConvertFromUnixTimestamp(ServerController.Timestamp);

		// Continues only when device time is between four days before and one day after server
		// time.
		if (System.DateTime.UtcNow > serverTime.AddDays (1.0) ||
		    serverTime.AddDays (-4.0) > System.DateTime.UtcNow)
			return;

		// For example, a spin saved for day D is offered again once UTC time passes D+1 at 00:00.
		if (lastSpin.AddDays (1) < System.DateTime.UtcNow)
		if(onShowSpin != null)
		{
			//Should grant a free spin
			legit = true;
			onShowSpin(Gifts);
		}
	}

    public void ShowSpin()
    {
        // Unlike a free spin, this does not set legit, so a reward needs onAdWatch first.
        if (onShowSpin != null)
            onShowSpin(Gifts);
    }
}
