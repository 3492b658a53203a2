/*
 * Applies a map's baked lighting to a running quest. After CreateQuestEvent it waits one frame and
 * selects the "Default" light setting. That loads the setting's lightmap textures, points each hex
 * and prop renderer at its lightmap slot, installs the global LightmapSettings.lightmaps, and
 * creates or reuses a Light for each light in the setting. It reads entities through the
 * GameHexRenderer and GamePropRenderer on the same GameObject, and DestroyQuestEvent unloads the
 * textures and destroys the lights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This component should only exist while a quest is running,
// and should be a child of a NewGameRoot.

public sealed class GameLightRenderer : MonoBehaviour
{
    string mapName;
    string settingName;
    /// <summary>
    /// Layer mask built in Awake that limits which layers the quest lights affect.
    /// </summary>
    int lightLayers;

    LightData lightData;
    LightmappingInstance lightmapping;
    LightingInstance lighting;

    Texture2D[] lightmapFarTextures;
    Texture2D[] lightmapNearTextures;

    /// <summary>
    /// Light id to entity; Add throws ArgumentException on a repeated id.
    /// </summary>
    Dictionary<int, LightEntity> lightObjects = new Dictionary<int, LightEntity>();

    public string LightSetting
    {
        get { return settingName; }
        set
        {
            // Before a quest supplies lightData, assigning a setting does nothing at all, not even
            // storing the name.
            if (lightData != null)
            {
                settingName = value;

                lightmapping = lightData.GetLightmapping(settingName);
                // With no lightmapping for the setting, the previous textures and renderer
                // assignments stay in place, but the lights below are still rebuilt.
                if (lightmapping != null)
                {
                    UnloadTextures();

                    lightmapFarTextures = new Texture2D[lightmapping.textureCount];
                    lightmapNearTextures = new Texture2D[lightmapping.textureCount];
                    for (int i = 0; i < lightmapping.textureCount; i++)
                    {
                        // Index i pairs a Far and a Near texture, e.g. map "M", setting "Default",
                        // i = 0 gives "Maps/M/Lightmaps/Default/LightmapFar-0"; the "as" cast
                        // yields null for a non-texture asset.
                        lightmapFarTextures[i] = TelneRenSceneCache.Instance.Get(PathToLightmapData(mapName, settingName, "Far", i)) as Texture2D;
                        lightmapNearTextures[i] = TelneRenSceneCache.Instance.Get(PathToLightmapData(mapName, settingName, "Near", i)) as Texture2D;
                    }

                    // Needs GameHexRenderer on this same GameObject; if it is missing, the foreach
                    // over a null reference throws.
                    var hexRnd = gameObject.GetComponent<GameHexRenderer>();
                    foreach (var ent in hexRnd)
                    {
                        var hexInfo = lightmapping.GetHexInfo(ent.Hex.id);
                        UpdateHexInfo(ent, hexInfo);
                    }

                    var propRnd = gameObject.GetComponent<GamePropRenderer>();
                    foreach (var ent in propRnd)
                    {
                        var propInfos = lightmapping.GetPropInfos(ent.Prop.id);
                        UpdatePropInfos(ent, propInfos);
                    }

                    // One LightmapData per texture index, so the lightmapIndex values written to
                    // renderers above select entries of this array.
                    var lightmapDatas = new LightmapData[lightmapping.textureCount];
                    for (int i = 0; i < lightmapping.textureCount; i++)
                    {
                        var lightmapData = new LightmapData();
                        lightmapData.lightmapFar = lightmapFarTextures[i];
                        lightmapData.lightmapNear = lightmapNearTextures[i];
                        lightmapDatas[i] = lightmapData;
                    }
                    LightmapSettings.lightmaps = lightmapDatas;
                }

                // Lights are destroyed and recreated on every setting change.
                RemoveLights();

                lighting = lightData.GetLighting(settingName);
                if (lighting != null)
                {
                    // Check for the cached scene
                    var scene = TelneRenScene.SavedScene;

                    foreach (var mmLight in lighting.lights)
                    {
                        LightEntity lightEnt = null;
                        if (scene != null)
                        {
                            lightEnt = scene.GetLightEntity(mmLight.id);
                        }
                        if (lightEnt == null)
                        {
                            var lightObj = new GameObject();
                            lightObj.AddComponent<Light>();
                            lightEnt = lightObj.AddComponent<LightEntity>();
                        }
                        lightEnt.Init(mmLight);
                        // "&=" narrows whatever culling mask the light already has to the quest
                        // layers.
                        lightEnt.light.cullingMask &= lightLayers;
                        lightEnt.gameObject.transform.parent = transform;
                        lightEnt.name = String.Format("Light_{0}_{1}", mmLight.id, mmLight.type);
                        lightObjects.Add(mmLight.id, lightEnt);
                    }
                }
            }
        }
    }

    // Unity functions

    void Awake()
    {
        lightLayers = 0;
        // Each named layer adds one bit, e.g. a layer numbered 8 adds 1 << 8 = 256.
        lightLayers |= 1 << LayerMask.NameToLayer("Hex");
        lightLayers |= 1 << LayerMask.NameToLayer("HexStatic");
        lightLayers |= 1 << LayerMask.NameToLayer("HexIndicator");
        lightLayers |= 1 << LayerMask.NameToLayer("Prop");
        lightLayers |= 1 << LayerMask.NameToLayer("PropStatic");
        lightLayers |= 1 << LayerMask.NameToLayer("Unit");
        lightLayers |= 1 << LayerMask.NameToLayer("Shrapnel");
        lightLayers |= 1 << LayerMask.NameToLayer("Splatter");
    }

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

    // Local functions

    void OnCreateQuest(CreateQuestEvent evt)
    {
        var quest = evt.quest;
        lightData = quest.lightData;
        mapName = quest.mapName;

        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        // Yields one frame before applying the default setting.
        yield return null;

        LightSetting = "Default";
    }

    void OnDestroyQuest(DestroyQuestEvent evt)
    {
        UnloadTextures();
        RemoveLights();
    }

    void UnloadTextures()
    {
        if (lightmapFarTextures != null)
        {
            foreach (var tex in lightmapFarTextures)
            {
                Resources.UnloadAsset(tex);
            }
        }
        if (lightmapNearTextures != null)
        {
            foreach (var tex in lightmapNearTextures)
            {
                Resources.UnloadAsset(tex);
            }
        }
        lightmapFarTextures = null;
        lightmapNearTextures = null;

        // Also clears the global light probes, even though this file never assigns them.
        LightmapSettings.lightmaps = null;
        LightmapSettings.lightProbes = null;
    }

    void RemoveLights()
    {
        foreach (var lightObj in lightObjects.Values)
        {
            Destroy(lightObj.gameObject);
        }
        lightObjects.Clear();
    }
    
    // Public Static functions

    public static string PathToLightmapData(string mapName, string setting, string type, int index)
    {
        // For example, ("M", "Default", "Near", 2) gives
        // "Maps/M/Lightmaps/Default/LightmapNear-2".
        return String.Format("Maps/{0}/Lightmaps/{1}/Lightmap{2}-{3}", mapName, setting, type, index);
    }

    public static string PathToLightProbeData(string mapName, string setting)
    {
        return String.Format("Maps/{0}/Lightmaps/{1}/LightProbes", mapName, setting);
    }

    void UpdateHexInfo(HexEntity ent, LightmapInfo info)
    {
        var renderer = ent.GetComponentInChildren<Renderer>();
        if (renderer != null)
        {
            if (info != null)
            {
                // A hex with lightmap info uses its baked slot and moves to the HexStatic layer.
                renderer.lightmapIndex = info.lightmapIndex;
                renderer.lightmapTilingOffset = info.lightmapTilingOffset;

                ent.gameObject.layer = LayerMask.NameToLayer("HexStatic");
            }
            else
            {
                // 255 marks the renderer as not lightmapped, and the hex moves back to the plain
                // Hex layer.
                renderer.lightmapIndex = 255;

                ent.gameObject.layer = LayerMask.NameToLayer("Hex");
            }
        }
    }

    void UpdatePropInfos(PropEntity ent, List<LightmapInfo> infos)
    {
        if (ent == null)
        {
            return;
        }

        // Loop through all sub objects
        var renderers = ent.GetComponentsInChildren<Renderer>();
        if (renderers != null)
        {
            var transforms = ent.GetComponentsInChildren<Transform>();
            if (infos != null)
            {
                int i;
                // Infos are matched to renderers by position. With 3 infos and 5 renderers, the
                // first 3 are assigned and the last 2 set to 255; with 5 infos and 3 renderers,
                // the extra infos are ignored.
                int iMax = Math.Min(infos.Count, renderers.Length);
                for (i = 0; i < iMax; ++i)
                {
                    renderers[i].lightmapIndex = infos[i].lightmapIndex;
                    renderers[i].lightmapTilingOffset = infos[i].lightmapTilingOffset;
                }
                for (; i < renderers.Length; ++i)
                {
                    renderers[i].lightmapIndex = 255;
                }

                // Every transform under the prop, root included, is moved to PropStatic once any
                // info exists.
                foreach (var trans in transforms)
                {
                    trans.gameObject.layer = LayerMask.NameToLayer("PropStatic");
                }
            }
            else
            {
                foreach (var renderer in renderers)
                {
                    renderer.lightmapIndex = 255;
                }

                foreach (var trans in transforms)
                {
                    trans.gameObject.layer = LayerMask.NameToLayer("Prop");
                }
            }
        }
    }
}
