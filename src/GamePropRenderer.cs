/*
 * Creates a PropEntity for each prop of a new quest, reusing ones held by the saved scene when
 * available, and parents them under one static parent that is then batched. Entities are kept by
 * prop id for FindPropByID and for enumeration, which GameLightRenderer uses to assign lightmaps.
 * DestroyQuestEvent destroys them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This component should only exist while a quest is running, and should be a child of a NewGameRoot.

public class GamePropRenderer : MonoBehaviour, IEnumerable<PropEntity>
{
    HexData hexData;
    PropData propData;
    /// <summary>
    /// Prop id to entity; AddProp uses the indexer, so a later prop with the same id replaces the
    /// earlier entry.
    /// </summary>
    Dictionary<int, PropEntity> props = new Dictionary<int, PropEntity>();
    
    GameObject staticParent;

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    // Unity functions

    void OnEnable()
    {
        EventManager m = EventManager.Instance;
        m.AddListener<CreateQuestEvent>(OnCreateQuest);
        m.AddListener<DestroyQuestEvent>(OnDestroyQuest);
    }

    void OnDisable()
    {
        EventManager m = EventManager.Instance;
        m.RemoveListener<CreateQuestEvent>(OnCreateQuest);
        m.RemoveListener<DestroyQuestEvent>(OnDestroyQuest);
    }

    public PropEntity FindPropByID(int propID)
    {
        PropEntity prop;
        if (props.TryGetValue(propID, out prop))
        {
            return prop;
        }
        return null;
    }

    // Local functions

    void OnCreateQuest(CreateQuestEvent evt)
    {
        hexData = evt.quest.hexData;
        propData = evt.quest.propData;

        // Check for the cached scene
        var scene = TelneRenScene.SavedScene;

        // Create Props
        if (propData != null)
        {
            staticParent = new GameObject("StaticPropParent");
            staticParent.transform.parent = transform;

            foreach (Prop prop in propData)
            {
                if (scene != null)
                {
                    // Grab saved PropEntity
                    var ent = scene.GetPropEntity(prop.id);
                    // A null ent from the saved scene makes AddProp build a new entity.
                    AddProp(prop, ent);
                }
                else
                {
                    AddProp(prop);
                }
            }

            // Batched only after every prop is parented.
            StaticBatchingUtility.Combine(staticParent);
        }

        // Always clear
        if (scene != null)
        {
            // The saved scene's prop entities are cleared whether or not prop data existed.
            scene.ClearPropEntities();
        }
    }

    void OnDestroyQuest(DestroyQuestEvent evt)
    {
        hexData = null;
        propData = null;
        foreach (var prop in props.Values)
        {
            // Unity's null check skips entities already destroyed elsewhere.
            if (prop != null)
            {
                Destroy(prop.gameObject);
            }
        }
        props.Clear();
    }

    void AddProp(Prop prop, PropEntity ent = null)
    {
        if (ent == null)
        {
            ent = MakePropEntity(prop, staticParent.transform, hexData);
        }
        else
        {
            ent.Prop = prop;
            ent.gameObject.transform.parent = staticParent.transform;
        }
        props[prop.id] = ent;
    }

    public static PropEntity MakePropEntity(Prop prop, Transform parent, HexData hexData)
    {
        var resource = TelneRenSceneCache.Instance.Get(prop.resourcePath);
        // The instance is named from the prop id and the source asset's name, e.g. "Prop_7_"
        // followed by that name.
        var propObj = (GameObject)Instantiate(resource);
        propObj.name = String.Format("Prop_{0}_{1}", prop.id, resource.name);
        propObj.transform.parent = parent;

        var hex = hexData.GetHex(prop.hexID);
        // prop.position is an offset added to the position of the hex the prop sits on.
        propObj.transform.position = prop.position + hexData.GetHexPosition(hex);
        propObj.transform.rotation = prop.rotation;
        propObj.transform.localScale = prop.scale;

        var ent = propObj.AddComponent<PropEntity>();
        ent.Prop = prop;
        return ent;
    }

    // IEnumerable functions

    public IEnumerator<PropEntity> GetEnumerator()
    {
        foreach (var ent in props.Values)
        {
            yield return ent;
        }
    }
}
