/*
 * Backs up the player's local ES2 save files and restores them. Each lobby connection, and each
 * SaveFullData call, reads the existing slot files and the global file as raw bytes and uploads
 * each one over HTTP under a name made from the account ID and a slot suffix. SaveToCloud starts a
 * chain of Google Play Games saved-game writes: the global file first, then each slot that holds
 * data. The callbacks share the saving counter and the saveSuccess flag, and a timed coroutine
 * reads them to raise doneSavingFromCloud. LoadSaveMetaDataAndRestore requests all four cloud
 * files at once, writes each one back to its local path and counts loading down before raising
 * doneLoadingFromCloud.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames;

public class SaveController : MonoBehaviour {

	#region Instantiation
	/// <summary>
	/// Set in Awake, so the most recently awoken component is the one other classes reach through
	/// instance.
	/// </summary>
	static SaveController _instance;
	public static SaveController instance { 
		get { return _instance; } 
	}

	/// <summary>
	/// Counts down cloud-write steps. _SavingToCloud resets it to 4 and stops waiting once it
	/// reaches 0; the write chain forces it to 0 when no slot is left or a write fails.
	/// </summary>
	private int saving = 4;
	/// <summary>
	/// Cleared for 60 seconds by _SaveBreak, which throttles SaveToCloud.
	/// </summary>
	private bool canSave = true;
	/// <summary>
	/// True while _SavingToCloud is waiting, so a second SaveToCloud call returns false.
	/// </summary>
	private bool isSaving = false;
	/// <summary>
	/// Set true when a cloud save starts and cleared by any failed step; the reported result also
	/// requires saving to be at or below 0.
	/// </summary>
	private bool saveSuccess = false;

	/// <summary>
	/// One count per cloud file requested by LoadSaveMetaDataAndRestore, so it starts at 4.
	/// </summary>
	private int loading = 4;
	/// <summary>
	/// Lets PrepareValidation do its work only on every fifth call.
	/// </summary>
	private int counter=0;

	/// <summary>
	/// Scratch fields reused by FetchInventory, which resets them at the start of each call.
	/// </summary>
	private InventorySlot[] _inventory;
	private InventorySlot slot;
	private ItemAsset itemAsset;
	private ObjectAsset saveAsset;
	#endregion

	#region Gameflow
	void Awake () {
		_instance = this;
	}
	void Start(){
		// Relies on GameController.instance and its networkController already being set when Start
		// runs. After that, every lobby connection uploads the raw slot files and the global file.
		GameController.instance.networkController.onConnectedToLobby += SaveAllDada;
	}
	#endregion

	#region SAVEDATA
	/// <summary>
	/// Uploads the raw variant of each slot plus the global file. Each upload is skipped when its
	/// local file is absent, and they run as independent coroutines with no ordering between them.
	/// </summary>
	void SaveAllDada(){
		SaveSlot1 ();
		SaveSlot2 ();
		SaveSlot3 ();
		SaveData ();
	}

	/// <summary>
	/// A slot of -1, or any value other than 0, 1 or 2, uploads all three full slot files; 0 to 2
	/// choose one. The global file is uploaded in every case. For example, SaveFullData(1) uploads
	/// kSavePath_2 as AccountID + "_S2F" and then kSavePath_g as AccountID + "_SG".
	/// </summary>
	public void SaveFullData(int slot=-1){
		if (slot == -1) {
			SaveSlot1 (true);
			SaveSlot2 (true);
			SaveSlot3 (true);
		} else {
			switch (slot) {
			case 0: SaveSlot1 (true); break;
			case 1: SaveSlot2 (true); break;
			case 2: SaveSlot3 (true); break;
			default: SaveSlot1 (true);SaveSlot2 (true);SaveSlot3 (true); break;
			}
		}
		SaveData ();
	}

	/// <summary>
	/// full picks kSavePath with the "_S1F" suffix; otherwise kSavePath_Raw with "_S1". SaveSlot2
	/// and SaveSlot3 follow the same pattern with their own paths.
	/// </summary>
	private void SaveSlot1(bool full=false){
		if (full) {
			if (ES2.Exists (Definitions.kSavePath))
				base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S1F", Definitions.kSavePath));
		} else {
			if (ES2.Exists (Definitions.kSavePath_Raw))
				base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S1", Definitions.kSavePath_Raw));
		}
	}
	private void SaveSlot2(bool full=false){
		if (full) {
			if (ES2.Exists (Definitions.kSavePath_2))
				base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S2F", Definitions.kSavePath_2));
		} else {
			if (ES2.Exists (Definitions.kSavePath_Raw2))
				base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S2", Definitions.kSavePath_Raw2));
		}
	}
	private void SaveSlot3(bool full=false){
		if (full) {
			if (ES2.Exists (Definitions.kSavePath_3))
				base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S3F", Definitions.kSavePath_3));
		} else {
			if (ES2.Exists (Definitions.kSavePath_Raw3))
				base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_S3", Definitions.kSavePath_Raw3));
		}
	}
		
	private void SaveData(){
		if (ES2.Exists (Definitions.kSavePath_g))
			base.StartCoroutine (SaveData (GameController.instance.multiplayer.AccountID + "_SG", Definitions.kSavePath_g));
	}

	/// <summary>
	/// Loads the whole local file as raw bytes and uploads it with ES2Web. webFilename sets the
	/// remote name and the account ID is sent as the tag. A failure is only logged to analytics,
	/// and no event reports completion.
	/// </summary>
	private IEnumerator SaveData (string file, string path) {
		string myURL = "https://api.game-backend.example/app/PSG3/PSG3V.php";
		ES2Web web = new ES2Web (myURL);
		web.settings.encrypt = true;
		web.settings.encryptionType = ES2Settings.EncryptionType.Obfuscate;
		web.settings.encryptionPassword = "YOUR_ENCRYPTION_PASSWORD";
		web.settings.webPassword = "YOUR_WEB_PASSWORD";
		web.settings.webUsername = "YOUR_WEB_USERNAME";
		web.settings.webFilename = file;
		web.settings.tag = GameController.instance.multiplayer.AccountID;
		byte[] data = ES2.LoadRaw(path);
		yield return StartCoroutine (web.UploadRaw (data));
		if (web.isError) {
			MyAnalytics.LogFail ("FULL SAVE", "Fail");
		}
	}

	#endregion

	#region Save to cloud
	/// <summary>
	/// Opens a cloud saved game, resolving conflicts by longest playtime; a successful open
	/// continues in WriteSave. When the user is not signed in, it ends the chain at once with
	/// saving at 0 and saveSuccess false.
	/// </summary>
	private void LoadAndSaveToCloud (string file) {
		if (Social.localUser.authenticated) {
			ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
			savedGameClient.OpenWithAutomaticConflictResolution (file, DataSource.ReadCacheOrNetwork, 
				ConflictResolutionStrategy.UseLongestPlaytime, LoadAndSaveToCloudCallback);
		} else {
			saveSuccess = false;
			saving = 0;
		}
	}

	/// <summary>
	/// On a failed open, saveSuccess is cleared and saving drops by one; no further file is opened
	/// from here.
	/// </summary>
	private void LoadAndSaveToCloudCallback (SavedGameRequestStatus status, ISavedGameMetadata game){
		if (status == SavedGameRequestStatus.Success) {
			WriteSave (game);
		} else {
			saveSuccess = false;
			saving--;
		}
	}

	/// <summary>
	/// Commits the local bytes that belong to the opened cloud file, with the played time set to
	/// one second and a fixed description. For "slot1" without a pAsset tag it moves on by opening
	/// slot2 or slot3 instead. When none of the three slots has pAsset, nothing is committed and no
	/// callback follows. slot2, slot3 and psg3 are committed without a tag check.
	/// </summary>
	private void WriteSave (ISavedGameMetadata save) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder ();

		builder = builder
			.WithUpdatedPlayedTime (TimeSpan.FromSeconds(1))
				.WithUpdatedDescription ("Pixel Survival Game 3");

		SavedGameMetadataUpdate updatedMetadata = builder.Build ();

		if (save.Filename == "slot1") {
			if (ES2.Exists (Definitions.kSavePath+"&tag=pAsset")) {
				byte[] dataToSave1 = ES2.LoadRaw (Definitions.kSavePath);
				savedGameClient.CommitUpdate (save, updatedMetadata, dataToSave1, OnSavedGameWritten);
			}else if(ES2.Exists (Definitions.kSavePath_2+"&tag=pAsset")){
				LoadAndSaveToCloud("slot2");
			}else if(ES2.Exists (Definitions.kSavePath_3+"&tag=pAsset")){
				LoadAndSaveToCloud("slot3");
			}
		} else if (save.Filename == "slot2") {
			byte[] dataToSave2 = ES2.LoadRaw (Definitions.kSavePath_2);
			savedGameClient.CommitUpdate (save, updatedMetadata, dataToSave2, OnSavedGameWritten);
		} else if (save.Filename == "slot3") {
			byte[] dataToSave3 = ES2.LoadRaw (Definitions.kSavePath_3);
			savedGameClient.CommitUpdate (save, updatedMetadata, dataToSave3, OnSavedGameWritten);
		} else if (save.Filename == "psg3") {
			byte[] dataToSaveG = ES2.LoadRaw (Definitions.kSavePath_g);
			savedGameClient.CommitUpdate (save, updatedMetadata, dataToSaveG, OnSavedGameWritten);
		}
	}

	/// <summary>
	/// Returns true only once the chain has started. _SaveBreak starts before the Google ID and
	/// file checks, so a call that passes the first guard but then fails still blocks further saves
	/// for 60 seconds. For example, if the user is signed in and the ID is valid but kSavePath_g is
	/// missing, the throttle starts and the call returns false.
	/// </summary>
	public bool SaveToCloud () {
		// Refuses when AnyHacker is set, the user is not signed in, the throttle is active, or a
		// save is already in progress.
		if (FController.Instance.AnyHacker || !Social.localUser.authenticated || !canSave || isSaving)
			return false;			
		Timing.RunCoroutine(_SaveBreak());
		if (SocialController.instance.ValidateGoogleId) {
			if (ES2.Exists (Definitions.kSavePath_g)) {
				// The wait coroutine is started first, and the chain then begins with the global
				// file psg3.
				Timing.RunCoroutine (_SavingToCloud ());
				LoadAndSaveToCloud ("psg3");
				return true;
			}
		} else {
			FController.Instance.GoogleIdNotTheSame ();
			return false;
		}
		return false;
	}

	/// <summary>
	/// Waits up to 60 seconds for the cloud chain to drive saving to 0, then reports saveSuccess; a
	/// timeout reports failure.
	/// </summary>
	IEnumerator<float> _SavingToCloud () {
		saveSuccess = true;
		isSaving = true;
		saving = 4;
		// Sixty one-second polls cap the wait at about a minute. For example, if the chain zeroes
		// saving 2.5 seconds in, the third poll breaks out of the loop and success depends on
		// saveSuccess.
		int wait = 60;
		while (saving>0&&wait>0) {
			yield return Timing.WaitForSeconds (1f);
			if (saving == 0) {
				break;
			}
			wait--;
		}
		if (doneSavingFromCloud != null)
			doneSavingFromCloud (saveSuccess && saving <= 0);
		// Cleared only after the event has fired, so a handler that calls SaveToCloud from inside
		// the event is refused.
		isSaving = false;
	}

	/// <summary>
	/// Keeps canSave false for 60 seconds from the start of each SaveToCloud attempt that gets past
	/// the first guard.
	/// </summary>
	IEnumerator<float> _SaveBreak () {
		canSave = false;
		yield return Timing.WaitForSeconds (60);
		canSave = true;
	}

	/// <summary>
	/// Decrements before checking status; on failure it clears saveSuccess and ends the chain, so
	/// the waiting coroutine reports the failure at its next check.
	/// </summary>
	void OnSavedGameWritten (SavedGameRequestStatus status, ISavedGameMetadata game) {
		saving--;
		if (status == SavedGameRequestStatus.Success) {
			MyAnalytics.LogClick ("CloudSaved", "Cloud");
		} else {
			MyAnalytics.LogClick ("CloudSavedFail", "Cloud");
			saveSuccess = false;
			saving = 0;
			return;
		}
		// The chain runs psg3, then the first slot with pAsset, then each later slot with pAsset,
		// and sets saving to 0 after the last one. For example, with only psg3 and slot2 present:
		// psg3 is written (4 to 3), slot2 is opened and written (3 to 2), slot3 is absent, so
		// saving becomes 0.
		if (game.Filename == "slot1") {
			if (ES2.Exists (Definitions.kSavePath_2+"&tag=pAsset")) {				
				LoadAndSaveToCloud("slot2");
			}else if(ES2.Exists (Definitions.kSavePath_3+"&tag=pAsset")){
				LoadAndSaveToCloud("slot3");
			}else{
				saving = 0;
			}
		} else if (game.Filename == "slot2") {
			if (ES2.Exists (Definitions.kSavePath_3+"&tag=pAsset")) {				
				LoadAndSaveToCloud("slot3");
			}else{
				saving = 0;
			}
		} else if (game.Filename == "slot3") {
			saving = 0;
		} else if (game.Filename == "psg3") {
			if (ES2.Exists (Definitions.kSavePath+"&tag=pAsset")) {
				LoadAndSaveToCloud("slot1");
			}else if (ES2.Exists (Definitions.kSavePath_2+"&tag=pAsset")) {
				LoadAndSaveToCloud("slot2");
			}else if(ES2.Exists (Definitions.kSavePath_3+"&tag=pAsset")){
				LoadAndSaveToCloud("slot3");
			}else{
				saving = 0;
			}
		}
	}
	#endregion

	#region Load from cloud
	/// <summary>
	/// When AnyHacker is set or the user is not signed in, it raises doneLoadingFromCloud at once,
	/// so listeners get the event on every path. Otherwise the four files are requested in
	/// parallel.
	/// </summary>
	public void LoadSaveMetaDataAndRestore () {
		if (FController.Instance.AnyHacker) {
			if(doneLoadingFromCloud!=null)
				doneLoadingFromCloud();
			return;
		}
		if (Social.localUser.authenticated) {
			MyAnalytics.LogClick ("Cloud loading", "Cloud");
			Timing.RunCoroutine(_LoadingFromCloud ());
			LoadSlotData ("slot1");
			LoadSlotData ("slot2");
			LoadSlotData ("slot3");
			LoadSlotData ("psg3");
		} else {
			if(doneLoadingFromCloud!=null)
				doneLoadingFromCloud();
		}
	}

	/// <summary>
	/// Polls up to 10 times, one second apart. The event carries no result and fires whether all
	/// four reads finished or the time ran out.
	/// </summary>
	IEnumerator<float> _LoadingFromCloud () {
		loading = 4;
		int wait = 10;
		while (loading>0&&wait>0) {
			yield return Timing.WaitForSeconds (1f);
			if (loading == 0) {
				break;
			}
			wait--;
		}
		if(doneLoadingFromCloud!=null)
			doneLoadingFromCloud();
	}

	/// <summary>
	/// ReadNetworkOnly makes the restore use the server copy, not a cached one.
	/// </summary>
	private void LoadSlotData (string file) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithAutomaticConflictResolution (file, DataSource.ReadNetworkOnly, 
			ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataAndRestoreCallback);
	}

	/// <summary>
	/// Each file lowers loading once: here when the open fails, or in OnSavedSlotDataRead after a
	/// read.
	/// </summary>
	private void LoadSaveMetaDataAndRestoreCallback (SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			LoadGameData (game);
		} else {
			loading--;
		}
	}
		
	private void LoadGameData (ISavedGameMetadata metaData) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData (metaData, OnSavedSlotDataRead);
	}

	/// <summary>
	/// Writes the bytes to kTmp to inspect their tags. An snum value of 0, 1 or 2 chooses the local
	/// slot path, and any other value writes nothing. Without snum, a file carrying firstg is
	/// treated as the global file: it is stored, the IDs are applied, subsystems reload, the
	/// restore count goes up and the server is notified. The temporary files are deleted
	/// afterwards.
	/// </summary>
	private void OnSavedSlotDataRead (SavedGameRequestStatus status, byte[] data) {
		// Decremented before any check, so empty or failed reads still count toward completion.
		loading--;
		if (data == null || data.Length < 1) {
			return;
		}
		if (status == SavedGameRequestStatus.Success) {
			ES2.SaveRaw (data, Definitions.kTmp);
			if (ES2.Exists (Definitions.kTmp + "&tag=snum")) {
				int slot_num = ES2.Load<int>(Definitions.kTmp + "&tag=snum");
				switch(slot_num) {
				case 0: ES2.SaveRaw (data, Definitions.kSavePath); break;
				case 1: ES2.SaveRaw (data, Definitions.kSavePath_2); break;
				case 2: ES2.SaveRaw (data, Definitions.kSavePath_3); break;
				}
			} else {
				ES2.SaveRaw (data,Definitions.kTmp2);
				if(ES2.Exists (Definitions.kTmp2 + "&tag=firstg")){
					ES2.SaveRaw (data, Definitions.kSavePath_g);
					if(ES2.Exists (Definitions.kSavePath_g+"&tag=uuui")){
						GameController.instance.SetUID(ES2.Load<string>(Definitions.kSavePath_g+"&tag=uuui"));
					}
					if(ES2.Exists (Definitions.kSavePath_g+"&tag=gguid")){
						GameController.instance.SetGUID(ES2.Load<string>(Definitions.kSavePath_g+"&tag=gguid"));
					}
					FriendsController.instance.Load();
					GameController.instance.spin.Load();
					GameController.instance.craftable.Load();
					AdMediation.Instance.Load();
					GameController.instance.multiplayer.Load();
					GameController.instance.diamond.Load();
					GameController.instance.diamond.LoadPurchases();
					// If no count is stored the result is 1; a stored 2 becomes 3.
					int rCounter = 1;
					if(ES2.Exists (Definitions.kSavePath_g+"&tag=resc")){
						rCounter = ES2.Load<int>(Definitions.kSavePath_g+"&tag=resc");
						rCounter++;
					}
					ES2.Save<int>(rCounter,Definitions.kSavePath_g+"&tag=resc");
					StartCoroutine(Restored());
				}
				ES2.Delete(Definitions.kTmp2);
			}
			ES2.Delete (Definitions.kTmp);
		} else {
			MyAnalytics.LogClick ("CloudLoadFail", "Cloud");
		}
	}

	/// <summary>
	/// Posts the account ID and GameController's current UID after a global restore; the response
	/// only ends the coroutine.
	/// </summary>
	private IEnumerator Restored() {
		string myUrl = "https://api.game-backend.example/app/PSG3/PSG3Restored.php";
		WWWForm form = new WWWForm();
		form.AddField("aid",GameController.instance.multiplayer.AccountID);
		form.AddField("uid",GameController.instance.UID);
		WWW hs_get = new WWW(myUrl, form);
		yield return hs_get;
		if(hs_get.error != null) {
			yield return null;
		}else if(hs_get.text.Length <= 0 || hs_get.text == string.Empty ) {
			yield return null;
		}
	}

	/// <summary>
	/// Resets the restore count that PrepareValidation reports under key 1000004.
	/// </summary>
	public void ResetRestoreCount(){
		ES2.Save<int>(0,Definitions.kSavePath_g+"&tag=resc");
	}
		
	#endregion

	#region Delete saves
	/// <summary>
	/// Deletes the four cloud files only when signed in. Each delete happens only if its open
	/// succeeds, and no event reports completion.
	/// </summary>
	public void DeleteSaves(){
		if (Social.localUser.authenticated) {
			DeleteSlotData ("slot1");
			DeleteSlotData ("slot2");
			DeleteSlotData ("slot3");
			DeleteSlotData ("psg3");
		}
	}
	private void DeleteSlotData (string file) {
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.OpenWithAutomaticConflictResolution (file, DataSource.ReadCacheOrNetwork, 
			ConflictResolutionStrategy.UseLongestPlaytime, LoadSaveMetaDataAndDelete);
	}

	private void LoadSaveMetaDataAndDelete (SavedGameRequestStatus status, ISavedGameMetadata game) {
		if (status == SavedGameRequestStatus.Success) {
			PlayGamesPlatform.Instance.SavedGame.Delete(game);
		}
	}
	#endregion

	#region Validate
	/// <summary>
	/// Runs only when the server's CustomLog flag is on, and only when counter is a multiple of 5
	/// before it is incremented. So calls 1, 6 and 11 proceed (counter 0, 5, 10) and the others
	/// return. Any exception abandons the post without notice.
	/// </summary>
	public void PrepareValidation () {
		if (ServerController.CustomLog) {
			if(counter % 5 == 0){
				counter++;
			}else{
				counter++;
				return;
			}
			try {
				// The UID is required because it is the post's uid field.
				if (GameController.instance.UID != null && GameController.instance.UID != string.Empty) {
					itemsList.Clear ();
					purchaseList.Clear ();
					FetchInventory (Definitions.kSavePath);
					FetchInventory (Definitions.kSavePath_2);
					FetchInventory (Definitions.kSavePath_3);
					itemsList.Add (1000001, GameController.instance.diamond.RunningTotal);		// total diamond
					itemsList.Add (1000002, GameController.instance.diamond.RunningUsed);		// diamond used
					itemsList.Add (1000003, AdMediation.Instance.Count);						// ad count
					if (ES2.Exists (Definitions.kSavePath_g+"&tag=resc")) {
						itemsList.Add (1000004, ES2.Load<int> (Definitions.kSavePath_g+"&tag=resc"));							// restore count
					}
					itemsList.Add (1000005, GameController.instance.diamond.Count);						// diamond count
					bool hasPurchaseItem = false;
					if (ES2.Exists (Definitions.kSavePath_g + "&tag=gitemp")) {
						// Key 1000006 starts as 0 and is replaced in the text by the serialized
						// purchase dictionary, which nests it. For example, "1000006":0 with
						// purchases {"5":2} becomes "1000006":{"5":2}.
						itemsList.Add (1000006, 0);		// placeholder
						purchaseList = ES2.LoadDictionary<int,int> (Definitions.kSavePath_g + "&tag=gitemp");
						hasPurchaseItem=true;
					}						
					string js = MiniJSON.Json.Serialize (itemsList);
					if (hasPurchaseItem) {
						string jsi = MiniJSON.Json.Serialize (purchaseList);
						js = js.Replace ("\"1000006\":0", "\"1000006\":" + jsi);
					}
					StartCoroutine (_SaveValiation (GameController.instance.UID, js));
				}
			} catch (System.Exception) {
				
			}
		}
	}
	/// <summary>
	/// Posts the uid and the JSON text; the response is not inspected.
	/// </summary>
	private IEnumerator _SaveValiation (string from, string data) {
		string url = "https://api.game-backend.example/app/PSG3/psg3datavalidate.php";
		WWWForm form = new WWWForm();
		form.AddField("uid",from);
		form.AddField("data",data);
		WWW hs_get = new WWW(url,form);
		yield return hs_get;

		if(hs_get.error != null) {
			yield return null;
		}else {
			yield return null;
		}
	}
	/// <summary>
	/// Maps an item asset id to its summed count across all slots; cleared at the start of each
	/// validation run.
	/// </summary>
	Dictionary <int,int> itemsList = new Dictionary<int, int> ();
	Dictionary <int,int> purchaseList = new Dictionary<int, int> ();

	/// <summary>
	/// Adds one slot file's contents to itemsList. The inventory, hkeys and eqm arrays add
	/// saveQuantity per asset id, and entries with saveId 0 are skipped as empty. A missing tag
	/// adds nothing.
	/// </summary>
	void FetchInventory(string _slot){
		_inventory = null;
		slot = null;
		itemAsset = null;
		saveAsset = null;
		if (ES2.Exists (_slot+"&tag=inventory")) {
			_inventory = ES2.LoadArray<InventorySlot>(_slot+"&tag=inventory");
			for (int i = 0; i < _inventory.Length; i++)
			{
				slot = _inventory[i];
				if (slot.properties.saveId != 0) {
					itemAsset = GameController.instance.world.itemAssetList.Item(slot.properties.saveId);
					if(itemsList.ContainsKey(itemAsset.id))
						itemsList [itemAsset.id] += slot.properties.saveQuantity;
					else
						itemsList.Add( itemAsset.id, slot.properties.saveQuantity );
				}
			}
		}
		if (ES2.Exists (_slot+"&tag=hkeys")) {
			_inventory = ES2.LoadArray<InventorySlot>(_slot+"&tag=hkeys");
			for (int i = 0; i < _inventory.Length; i++)
			{
				slot = _inventory[i];
				if (slot.properties.saveId != 0) {
					itemAsset = GameController.instance.world.itemAssetList.Item(slot.properties.saveId);
					if(itemsList.ContainsKey(itemAsset.id))
						itemsList [itemAsset.id] += slot.properties.saveQuantity;
					else
						itemsList.Add( itemAsset.id, slot.properties.saveQuantity );
				}
			}
		}
		if (ES2.Exists (_slot+"&tag=eqm")) {
			_inventory = ES2.LoadArray<InventorySlot>(_slot+"&tag=eqm");
			for (int i = 0; i < _inventory.Length; i++)
			{
				slot = _inventory[i];
				if (slot.properties.saveId != 0) {
					itemAsset = GameController.instance.world.itemAssetList.Item(slot.properties.saveId);
					if(itemsList.ContainsKey(itemAsset.id))
						itemsList [itemAsset.id] += slot.properties.saveQuantity;
					else
						itemsList.Add( itemAsset.id, slot.properties.saveQuantity );
				}
			}
		}
		// Each placed world object adds 1 to its asset's count; entries whose asset lookup returns
		// null are skipped.
		if (ES2.Exists(_slot + "&tag=worldStateController")) {
			List<WorldObjectSaveData> savedObjects = ES2.LoadList<WorldObjectSaveData>(_slot + "&tag=worldStateController");
			for (int i = 0; i < savedObjects.Count; i++) {
				saveAsset = GameController.instance.world.itemAssetList.Item (savedObjects[i].objectAssetId);
				if (saveAsset != null) {
					if (itemsList.ContainsKey (saveAsset.id))
						itemsList [saveAsset.id] ++;
					else
						itemsList.Add (saveAsset.id, 1);
				}
			}
		}
		InventorySlot[] savedInventory = null;
		// Storage contents come from storage.ValidateStorages; a null result adds nothing.
		Dictionary<int, StorageSavesSlotData> stored = GameController.instance.storage.ValidateStorages(_slot);
		if (stored != null) 
		foreach(KeyValuePair<int, StorageSavesSlotData> entry in stored) {
			savedInventory = entry.Value.slots;			
			for (int i = 0; i < savedInventory.Length; i++)
			{
				slot = savedInventory[i];
				if (slot.properties.saveId != 0) {
					itemAsset = GameController.instance.world.itemAssetList.Item(slot.properties.saveId);
					if(itemsList.ContainsKey(itemAsset.id))
						itemsList [itemAsset.id] += slot.properties.saveQuantity;
					else
						itemsList.Add( itemAsset.id, slot.properties.saveQuantity );
				}
			}
		}
	}
	#endregion

	#region Delegates
	/// <summary>
	/// Raised by _LoadingFromCloud and by the early returns in LoadSaveMetaDataAndRestore.
	/// </summary>
	public delegate void DoneLoadingFromCloud();
	public event DoneLoadingFromCloud doneLoadingFromCloud;
	/// <summary>
	/// success is true only when no step failed and the chain finished before the timeout.
	/// </summary>
	public delegate void DoneSavingFromCloud(bool success);
	public event DoneSavingFromCloud doneSavingFromCloud;
	#endregion
}
