using System;

using LitJson;
using UnityEngine;

/// <summary>
/// One entry of the units JSON. JsonIgnore members are never read from or written to JSON; they
/// load assets on first access and cache them.
/// </summary>
public sealed class AssetUnit
{
    public Int32 id;
    public String name;
    public String displayName;
    public String description;
    public String type;
    public String resource;
    public String portrait;
    public String catalogId;
    public Boolean promotional;

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    private Texture cachedPortraitTexture;

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public Texture portraitTexture
    {
        get
        {
            // Unity's null check is also true for a destroyed texture, so the texture is reloaded.
            // A failed load is retried on every access.
            if (cachedPortraitTexture == null)
            {
                cachedPortraitTexture = TelneRenCache.Load<Texture>(portrait);
            }

            return cachedPortraitTexture;
        }
    }

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    private GameObject cachedPrefab;

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public GameObject prefab
    {
        get
        {
            if (cachedPrefab == null)
            {
                cachedPrefab = TelneRenCache.Load<GameObject>(resource);
            }

            return cachedPrefab;
        }
    }

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    private Unit cachedProperties;

    [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
    public Unit properties
    {
        get
        {
            if (cachedProperties == null)
            {
                // The prefab must carry a UnitDefault component. Its unit is cached after the
                // first read.
                cachedProperties = prefab.GetComponent<UnitDefault>().unit;
            }

            return cachedProperties;
        }
    }
}

public sealed class AssetUnits
{
    public System.Collections.Generic.List<AssetUnit> units;

    public static AssetUnits Create()
    {
        // Loads and parses "Json/units" on every call.
        return Create(TelneRenCache.Load<TextAsset>("Json/units").text);
    }

    public static AssetUnits Create(String json)
    {
        return JsonMapper.ToObject<AssetUnits>(json);
    }

    public AssetUnit GetUnit(Int32 id)
    {
        // Returns the first match, or null when there is none.
        return units.Find(unit => unit.id == id);
    }

    public AssetUnit GetUnit(String name)
    {
        return units.Find(unit => unit.name == name);
    }
}
