/*
 * Keeps a private list of encounters that both Unity and LitJson serialize, and looks them up by
 * name, returning the first match or null.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using LitJson;

[Serializable]
public sealed class EncounterData
{
    [SerializeField]
    [JsonInclude]
    private List<Encounter> encounters;

    public EncounterData()
    {
        encounters = new List<Encounter>();
    }

    public Encounter GetEncounter(String name)
    {
        foreach (var encounter in encounters)
        {
            if (encounter.name == name)
            {
                return encounter;
            }
        }
        return null;
    }

    /// <summary>
    /// Expects name to match an encounter. The first match is removed from the list and then has
    /// Destroy called on it.
    /// </summary>
    public void RemoveEncounter(String name)
    {
        var destroyedEncounter = GetEncounter(name);
        encounters.Remove(destroyedEncounter);
        
        destroyedEncounter.Destroy();
    }

    public void AddEncounter(Encounter encounter)
    {
        encounters.Add(encounter);
    }

    /// <summary>
    /// Builds a new list from each encounter's own Clone, so the copy and the original never share
    /// the list.
    /// </summary>
    public EncounterData Clone()
    {
        var data = new EncounterData ();
        foreach (var encounter in encounters)
        {
            data.AddEncounter (encounter.Clone ());
        }

        return data;
    }
}
