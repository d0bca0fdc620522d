/*
 * Holds each machine's save data in memory, keyed by instance ID, and persists the whole map
 * through ES2 as one entry tagged "machinedata" under the current slot path. Callers fill the map
 * with AddMachine, read entries back with LoadMachine, and restore the map from disk with Load.
 * Saving also runs a one-time removal of per-item save entries for the IDs currently in the map.
 */
using System;
using System.Collections.Generic;
using ES2Types;
using UnityEngine;

public class MachineSaves
{
    public Dictionary<int, MachineSaveData> machineData = new Dictionary<int, MachineSaveData>();
}

public class MachineController : MonoBehaviour
{
    private MachineSaves machines;
    private static MachineController instance;
    /// <summary>
    /// True only after an existing machine save has been found and loaded.
    /// </summary>
    public bool newMachine;

    public static MachineController Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        machines = new MachineSaves();
    }

    public void Clear()
    {
        machines.machineData.Clear();
    }

    /// <summary>
    /// Both branches store the same way; an object with null MachineData is skipped, so it never
    /// adds or overwrites an entry.
    /// </summary>
    public void AddMachine(MachineObject machine)
    {
        if (machines.machineData.ContainsKey(machine.InstanceId))
        {
            if (machine.MachineData != null)
            {
                machines.machineData[machine.InstanceId] = machine.MachineData;
            }
        }
        else
        {
            if (machine.MachineData != null)
                machines.machineData[machine.InstanceId] = machine.MachineData;
        }
    }

    /// <summary>
    /// Unlike the overload above, a null machineData is stored as-is.
    /// </summary>
    public void AddMachine(int instanceId, MachineSaveData machineData)
    {
        if (machines.machineData.ContainsKey(instanceId))
        {
            machines.machineData[instanceId] = machineData;
        }
        else
        {
            machines.machineData.Add(instanceId, machineData);
        }
    }

    public void RemoveMachine(int instanceId)
    {
        if (machines.machineData.ContainsKey(instanceId))
        {
            machines.machineData.Remove(instanceId);
            // Saves right away, but only when something was actually removed.
            Save();
        }
    }

    public MachineSaveData LoadMachine(int instanceId)
    {
        if (machines.machineData.ContainsKey(instanceId))
        {
            return machines.machineData[instanceId];
        }
        return null;
    }

    public void Load()
    {
        if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=machinedata"))
        {
            newMachine = true;
            try
            {
                machines = ES2.Load<MachineSaves>(GameController.instance.SlotSavePath + "&tag=machinedata");
            }
            catch (Exception e)
            {
                // The failed load did not replace machines, so this clears the previous map before
                // rethrowing with only the inner message.
                newMachine = false;
                machines.machineData.Clear();
                throw new Exception("Machine Load exception " + e.Message);
            }
        }
        else
        {
            newMachine = false;
            machines.machineData.Clear();
        }
    }

    public void Save()
    {
        ES2.Save(machines, GameController.instance.SlotSavePath + "&tag=machinedata");
        ClearLegacyData();
    }

    public void ClearLegacyData()
    {
        // Runs once per device: after the first pass the "mctrl" flag is 1, and IDs added later
        // are never checked.
        if (PlayerPrefs.GetInt("mctrl", 0) == 0)
        {
            int cntr = 0;
            foreach (var kv in machines.machineData)
            {
                if (ES2.Exists(GameController.instance.SlotSavePath + "&tag=itemObject_" + kv.Key))
                {
                    ES2.Delete(GameController.instance.SlotSavePath + "&tag=itemObject_" + kv.Key);
                    cntr++;
                }
            }
            PlayerPrefs.SetInt("mctrl", 1);
        }
    }

}
