/*
 * Keeps an in-memory dictionary of hatched-unit save data keyed by instance id and persists it
 * with ES2 under the current slot's unitcdata tag. Units are added or replaced through AddUnit and
 * read with LoadUnit, which returns null when the id is absent. Load replaces the whole set from
 * disk, or empties it when no save exists. Save also deletes per-unit legacy hatObject_ entries
 * once per device, guarded by the uctrl PlayerPrefs flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSaves {

	public Dictionary<int, HatchedUnitSaveData> unitData = new Dictionary<int, HatchedUnitSaveData>();

}

public class UnitController : MonoBehaviour {

	private UnitSaves units;

	private static UnitController instance;

	public bool newUnits;

	public static UnitController Instance {
		get {
			return instance;
		}
	}

	void Awake() {
		instance = this;
		units = new UnitSaves();
	}

	public void Clear() {
		units.unitData.Clear();
	}



	public void AddUnit(HatchedUnit unit) {
		if (units.unitData.ContainsKey(unit.InstanceId)) {
			if (units.unitData != null) {
				units.unitData[unit.InstanceId] = unit.HatchedUnitData;
			}

		} else {
			if(units.unitData != null) {
				units.unitData[unit.InstanceId] = unit.HatchedUnitData;
			}
		}
	}

	public void AddUnit(int instanceId, HatchedUnitSaveData unitData) {
		if (units.unitData.ContainsKey(instanceId)) {
			units.unitData[instanceId] = unitData;
		} else {
			units.unitData.Add(instanceId, unitData);
		}
	}

	public void RemoveUnit(int instanceId) {
		// Removal writes the save at once; AddUnit does not, so added data is kept on disk only
		// after the next Save.
		if (units.unitData.ContainsKey(instanceId)) {
			units.unitData.Remove(instanceId);
			Save();
		}
	}

	public HatchedUnitSaveData LoadUnit(int instanceId) {
		if (units.unitData.ContainsKey(instanceId)) {
			return units.unitData[instanceId];
		}

		return null;
	}

	public void Load() {
		if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=unitcdata")) {
			// newUnits stays true only when a saved set exists and loads without error.
			newUnits = true;

			try {
				units = ES2.Load<UnitSaves>(GameController.instance.SlotSavePath + "&tag=unitcdata");
			}
			catch (System.Exception e) {
				// On failure newUnits is reset and the error is rethrown for the caller to handle.
				newUnits = false;
				units.unitData.Clear();
				throw new System.Exception("Units Load exception " + e.Message);
			}
			
		} else {
			newUnits = false;
			units.unitData.Clear();
		}
	}

	public void Save() {
		ES2.Save(units, GameController.instance.SlotSavePath + "&tag=unitcdata");
			ClearLegacyData();
	}

	public void ClearLegacyData() {
		if (PlayerPrefs.GetInt("uctrl", 0) == 0) {
			int count = 0;
			foreach (KeyValuePair<int, HatchedUnitSaveData> pair in units.unitData) {
				if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=hatObject_" + pair.Key)) {
					ES2.Delete(GameController.instance.SlotSavePath + "&tag=hatObject_" + pair.Key);
					count++;
				}
			}

			PlayerPrefs.SetInt("uctrl", 1);
		}
	}
}
