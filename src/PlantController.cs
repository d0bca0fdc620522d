/*
 * Keeps an in-memory map from plant instance ids to their save data and persists it as one tagged
 * entry in the current slot's save file. AddPlant registers or overwrites entries, LoadPlant reads
 * them, and a successful RemovePlant saves at once. Load replaces the whole map from the file or
 * empties it. Save writes only when MyWorld is true, then runs a one-time deletion of older
 * per-plant tags. Awake must run first, since it creates the map and sets Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlantSaves
{
    public Dictionary<int, PlantSaveData> plantData = new Dictionary<int, PlantSaveData>();
}

public class PlantController : MonoBehaviour
{
    PlantSaves plants;
    /// <summary>
    /// Set by the most recent Awake, so a later PlantController replaces the earlier one.
    /// </summary>
    private static PlantController instance;

    /// <summary>
    /// True only when a saved plant entry existed and loaded without an exception.
    /// </summary>
    public bool newPlants;

    public static PlantController Instance
    {
        get
        {
            return instance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        instance = this;
        plants = new PlantSaves();
    }

    public void Clear()
    {
        plants.plantData.Clear();
    }

    public void AddPlant(PlantObject plant)
    {
        // An existing id is overwritten rather than added, so registering the same plant twice
        // never throws.
        if (plants.plantData.ContainsKey(plant.InstanceId))
        {
            plants.plantData[plant.InstanceId] = plant.PlantData;
        }
        else
        {
            plants.plantData.Add(plant.InstanceId, plant.PlantData);
        }
    }

    public void AddPlant(int instanceId, PlantSaveData plantData)
    {
        if (plants.plantData.ContainsKey(instanceId))
        {
            plants.plantData[instanceId] = plantData;
        }
        else
        {
            plants.plantData.Add(instanceId, plantData);
        }
    }

    public void RemovePlant(int instanceId)
    {
        if (plants.plantData.ContainsKey(instanceId))
        {
            plants.plantData.Remove(instanceId);

            // Saving happens only when something was removed; an unknown id changes nothing.
            Save();
        }
    }

    public PlantSaveData LoadPlant(int instanceId)
    {
        if (plants.plantData.ContainsKey(instanceId))
        {
            return plants.plantData[instanceId];
        }
        else
        {
            // null signals that this id has no stored data.
            return null;
        }

    }

    public void Load()
    {
        if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=plantdata"))
        {
            newPlants = true;
            try
            {
                plants = ES2.Load<PlantSaves>(GameController.instance.SlotSavePath + "&tag=plantdata");
            }
            catch (System.Exception ex)
            {
                newPlants = false;
                // The map is emptied before rethrowing, so a failed load never leaves stale plants
                // behind.
                plants.plantData.Clear();
                throw new System.Exception("Plant Load exception " + ex.Message);
            }
        }
        else
        {
            newPlants = false;
            plants.plantData.Clear();
        }
    }

    public void Save()
    {
        // When MyWorld is false, nothing is written, and changes stay in memory only.
        if (!GameController.instance.multiplayer.MyWorld)
        {
            return;
        }

        ES2.Save<PlantSaves>(plants, GameController.instance.SlotSavePath + "&tag=plantdata");

        ClearLegacyData();
    }

    public void ClearLegacyData()
    {
        // The flag is set to 1 after one scan, even if no tags matched, so later saves skip this
        // loop.
        if (PlayerPrefs.GetInt("pctrl", 0) == 0)
        {
            int deleteCount = 0;
            string[] tags = ES2.GetTags(GameController.instance.SlotSavePath);
            for (int i = 0; i < tags.Length; i++)
            {
                // Any tag whose name contains "plantObject" is deleted from the slot file.
                if (tags[i].Contains("plantObject"))
                {
                    ES2.Delete(GameController.instance.SlotSavePath + "&tag=" + tags[i]);
                    deleteCount++;
                }
            }
            PlayerPrefs.SetInt("pctrl", 1);
        }
    }
}
