/*
 * Base for scripted encounters stored as Unity ScriptableObjects, with a static table that maps
 * each Type value to its concrete subclass and back. Create instantiates the subclass for a Type,
 * and Init must then supply the Quest that subclasses read in Start and Update. Subclasses set
 * IsFinished when the encounter ends, and JSON serialization skips it in both directions.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
[JsonIgnoreMember("hideFlags")]
public abstract class Encounter : ScriptableObject {
    public enum Type { Frenzy, Termina, Frankie, Worm }

    private static List<KeyValuePair<Type, System.Type>> encounterTypes;

    static Encounter() {
        encounterTypes = new List<KeyValuePair<Type, System.Type>> {
            new KeyValuePair<Type, System.Type>(Type.Frenzy, typeof(FrenzyEncounter)),
            new KeyValuePair<Type, System.Type>(Type.Termina, typeof(TerminaEncounter)),
            new KeyValuePair<Type, System.Type>(Type.Frankie, typeof(FrankieEncounter)),
            new KeyValuePair<Type, System.Type>(Type.Worm, typeof(WormEncounter))
        };
    }

    public static System.Type GetEncounterClass(Type type) {
        // First throws InvalidOperationException when no pair matches, for example for an enum
        // value that has no entry in the table.
        return encounterTypes.First(pair => pair.Key == type).Value;
    }

    public static Type GetEncounterType(System.Type type) {
        return encounterTypes.First(pair => pair.Value == type).Key;
    }

    public static Encounter Create(string name, Type type) {
        Encounter encounter = (Encounter)ScriptableObject.CreateInstance(GetEncounterClass(type));
        encounter.name = name;
        return encounter;
    }

    protected Quest quest;

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public bool IsFinished { get; protected set; }

    public void Init(Quest quest) {
        this.quest = quest;
    }

    public virtual Encounter Clone() {
        // Instantiate copies the serialized fields, and the name is set back because Unity gives
        // the copy a different name.
        Encounter e = (Encounter)ScriptableObject.Instantiate(this);
        e.name = name;
        return e;
    }

    public abstract void Start();
    public abstract void Update();
}
