/*
 * Builds and tears down the visible hex board for a running quest in response to EventManager
 * events. On CreateQuestEvent it creates a HexEntity for every non-empty hex, or reuses one from
 * the saved scene. It parents these under one static parent that is then batched, and it spawns
 * highlight objects for hex generators flagged to show them. Unit selection and turn end set and
 * reset indicator materials on hexes. Sound events play audio on a hex while action completion is
 * blocked, and cloud events keep per-hex poison and smoke particle objects in step with reported
 * strengths. DestroyQuestEvent destroys all of it, and every handler finds hexes through the same
 * hexes dictionary keyed by hex id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This component should only exist while a quest is running, and should be a child of a NewGameRoot.

public class GameHexRenderer : MonoBehaviour, IEnumerable<HexEntity>
{
    /// <summary>
    /// Shader looked up once in Awake and shared by all five indicator materials.
    /// </summary>
    const string INDICATOR_SHADER = "VertexLit";
    const string HEX_MATERIAL = "Set Elements/Materials/gen_hexmap01";
    const string HEX_INTERACT_OBJECT = "Particles/Props/Particle_ObjectActivate01";
    /// <summary>
    /// Base resource paths for cloud particles; LoadCloudPrefabs appends a one-digit suffix to
    /// each.
    /// </summary>
    const string HEX_POISON_PARTICLE = "Particles/Enemy/BossMiniA/Particle_GasCloud0";
    const string HEX_SMOKE_PARTICLE = "Particles/Mice/CommanderA/Particle_SmokeGrenade0";

    /// <summary>
    /// Set by OnCreateQuest and nulled by OnDestroyQuest; OnSelectUnit, OnUnitTrigger, AddCloud and
    /// the HexData property read it without a check, so they assume a quest is active.
    /// </summary>
    Quest quest;
    Material hexMat;
    GameObject interactPrefab;
    /// <summary>
    /// One material per indicator type, filled in Awake; GetIndicatorMaterial throws
    /// KeyNotFoundException for a type not added there.
    /// </summary>
    Dictionary<HexIndicator.IndicatorType, Material> indicatorMats;
    Mesh indicatorMesh;
    /// <summary>
    /// Hex id to entity for the current quest; only non-empty hexes appear, and AddHex uses Add, so
    /// a repeated hex id throws ArgumentException.
    /// </summary>
    Dictionary<int, HexEntity> hexes;
    /// <summary>
    /// Hexes currently showing an indicator, kept so they can be reset without scanning the whole
    /// board.
    /// </summary>
    List<HexEntity> hexesWithIndicator;

    /// <summary>
    /// Per cloud type, the last strength reported for each hex id, including zero.
    /// </summary>
    Dictionary<CloudType, Dictionary<int, int>> cloudStrengths;
    /// <summary>
    /// Per cloud type, the prefab to instantiate for each strength from 1 up to that type's
    /// maximum.
    /// </summary>
    Dictionary<CloudType, Dictionary<int, ParticleSystem>> cloudPrefabs;
    /// <summary>
    /// Per cloud type, the live particle instance on each hex that currently has a cloud.
    /// </summary>
    Dictionary<CloudType, Dictionary<int, ParticleSystem>> cloudObjects;
    /// <summary>
    /// Per cloud type, the highest strength with its own prefab; AddCloud clamps to it.
    /// </summary>
    Dictionary<CloudType, int> maxCloudStrengths;

    /// <summary>
    /// Hex id to spawned interact effect; a key being present means that hex is highlighted, which
    /// keeps AddInteractEffect from spawning a second one.
    /// </summary>
    Dictionary<int, GameObject> interactObjects;

    /// <summary>
    /// Parent of every hex object of the current quest; it must exist before AddHex runs, and it is
    /// batched only after all hexes are attached.
    /// </summary>
    GameObject staticParent;

    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

    public HexData HexData { get { return quest.hexData; } }
    public Material GetIndicatorMaterial(HexIndicator.IndicatorType type) { return indicatorMats[type]; }
    public Mesh IndicatorMesh { get { return indicatorMesh; } }

    // Unity functions

    void Awake()
    {
        // Collections are created in Awake so they exist before any event handler registered in
        // OnEnable can run.
        indicatorMats = new Dictionary<HexIndicator.IndicatorType, Material>();
        hexes = new Dictionary<int, HexEntity>();
        hexesWithIndicator = new List<HexEntity>();

        var shader = Shader.Find(INDICATOR_SHADER);

        // Each indicator type gets its own material instance, sharing the shader but taking its
        // texture from TelneRenMain.Instance.
        var mat = new Material(shader);
        mat.mainTexture = TelneRenMain.Instance.targetIndicatorTexture;
        indicatorMats[HexIndicator.IndicatorType.Target] = mat;

        mat = new Material(shader);
        mat.mainTexture = TelneRenMain.Instance.canMoveIndicatorTexture;
        indicatorMats[HexIndicator.IndicatorType.CanMove] = mat;

        mat = new Material(shader);
        mat.mainTexture = TelneRenMain.Instance.canExtraMoveIndicatorTexture;
        indicatorMats[HexIndicator.IndicatorType.CanExtraMove] = mat;

        mat = new Material(shader);
        mat.mainTexture = TelneRenMain.Instance.canAttackIndicatorTexture;
        indicatorMats[HexIndicator.IndicatorType.CanAttack] = mat;

        mat = new Material(shader);
        mat.mainTexture = TelneRenMain.Instance.canTriggerIndicatorTexture;
        indicatorMats[HexIndicator.IndicatorType.CanTrigger] = mat;

        var meshBuilder = new RectangleMeshBuilder();
        // A single quad mesh is built here and shared by all indicators through IndicatorMesh.
        indicatorMesh = meshBuilder.CreateMesh(2f, "HexIndicator");

        // Store these as members for efficiency when creating hexes
        hexMat = TelneRenCache.Load<Material>(HEX_MATERIAL);

        interactPrefab = TelneRenCache.Load<GameObject>(HEX_INTERACT_OBJECT);
        interactObjects = new Dictionary<int, GameObject>();
    }

    /// <summary>
    /// Lazy setup run on each CloudEvent; the null check makes later calls do nothing until
    /// UnloadCloudPrefabs sets cloudPrefabs back to null.
    /// </summary>
    void LoadCloudPrefabs()
    {
        if (cloudPrefabs == null)
        {
            cloudPrefabs = new Dictionary<CloudType, Dictionary<int, ParticleSystem>>();
            cloudObjects = new Dictionary<CloudType, Dictionary<int, ParticleSystem>>();
            cloudStrengths = new Dictionary<CloudType, Dictionary<int, int>>();
            maxCloudStrengths = new Dictionary<CloudType, int>();

            var poisonDict = new Dictionary<int, ParticleSystem>();
            // The suffix counts down as strength rises: strength 1 loads the path ending in "3",
            // strength 3 the one ending in "1".
            poisonDict.Add(1, TelneRenCache.Load<ParticleSystem>(HEX_POISON_PARTICLE + "3"));
            poisonDict.Add(2, TelneRenCache.Load<ParticleSystem>(HEX_POISON_PARTICLE + "2"));
            poisonDict.Add(3, TelneRenCache.Load<ParticleSystem>(HEX_POISON_PARTICLE + "1"));
            cloudPrefabs.Add(CloudType.Poison, poisonDict);
            cloudObjects.Add(CloudType.Poison, new Dictionary<int, ParticleSystem>());
            cloudStrengths.Add(CloudType.Poison, new Dictionary<int, int>());
            maxCloudStrengths.Add(CloudType.Poison, 3);

            var smokeDict = new Dictionary<int, ParticleSystem>();
            smokeDict.Add(1, TelneRenCache.Load<ParticleSystem>(HEX_SMOKE_PARTICLE + "3"));
            smokeDict.Add(2, TelneRenCache.Load<ParticleSystem>(HEX_SMOKE_PARTICLE + "2"));
            smokeDict.Add(3, TelneRenCache.Load<ParticleSystem>(HEX_SMOKE_PARTICLE + "1"));
            cloudPrefabs.Add(CloudType.Smoke, smokeDict);
            cloudObjects.Add(CloudType.Smoke, new Dictionary<int, ParticleSystem>());
            cloudStrengths.Add(CloudType.Smoke, new Dictionary<int, int>());
            // Smoke's maximum is 1, so AddCloud clamps every positive smoke strength to 1 and only
            // ever picks key 1 here.
            maxCloudStrengths.Add(CloudType.Smoke, 1);
        }
    }

    /// <summary>
    /// Undoes LoadCloudPrefabs: it unloads the prefab assets, destroys live cloud objects at once,
    /// and nulls all four collections so the next CloudEvent rebuilds them.
    /// </summary>
    void UnloadCloudPrefabs()
    {
        if (cloudPrefabs != null)
        {
            foreach (var dict in cloudPrefabs.Values)
            {
                foreach (var prefab in dict.Values)
                {
                    Resources.UnloadAsset(prefab);
                }
            }

            foreach (var dict in cloudObjects.Values)
            {
                foreach (var obj in dict.Values)
                {
                    Destroy(obj.gameObject);
                }
            }
            cloudObjects = null;

            cloudPrefabs = null;
            cloudStrengths = null;
            maxCloudStrengths = null;
        }
    }

    // Event functions

    void OnEnable()
    {
        EventManager m = EventManager.Instance;
        // OnDisable removes exactly these handlers, so the pair keeps listeners registered only
        // while the component is enabled.
        m.AddListener<CreateQuestEvent>(OnCreateQuest);
        m.AddListener<DestroyQuestEvent>(OnDestroyQuest);
        m.AddListener<SelectUnitEvent>(OnSelectUnit);
        m.AddListener<HexPlaySoundEvent>(OnHexPlaySound);
        m.AddListener<FinishTurnEvent>(OnFinishTurn);
        m.AddListener<CloudEvent>(OnCloud);
        m.AddListener<UnitTriggerEvent>(OnUnitTrigger);
        m.AddListener<ToggleInteractiveHexEvent>(OnToggleInteractiveHex);
    }

    void OnDisable()
    {
        EventManager m = EventManager.Instance;
        m.RemoveListener<CreateQuestEvent>(OnCreateQuest);
        m.RemoveListener<DestroyQuestEvent>(OnDestroyQuest);
        m.RemoveListener<SelectUnitEvent>(OnSelectUnit);
        m.RemoveListener<HexPlaySoundEvent>(OnHexPlaySound);
        m.RemoveListener<FinishTurnEvent>(OnFinishTurn);
        m.RemoveListener<CloudEvent>(OnCloud);
        m.RemoveListener<UnitTriggerEvent>(OnUnitTrigger);
        m.RemoveListener<ToggleInteractiveHexEvent>(OnToggleInteractiveHex);
    }

    /// <summary>
    /// Returns null for an id with no entity, such as an empty hex.
    /// </summary>
    public HexEntity FindHexByID(int hexID)
    {
        HexEntity hex;
        if (hexes.TryGetValue(hexID, out hex))
        {
            return hex;
        }
        return null;
    }
    
    // Local functions

    void OnCreateQuest(CreateQuestEvent evt)
    {
        // Stored first because AddHex and AddCloud read quest.hexData.
        quest = evt.quest;

        // Check for the cached scene
        var scene = TelneRenScene.SavedScene;

        // Create Hexes
        if (quest.hexData != null)
        {
            staticParent = new GameObject("StaticHexParent");
            staticParent.transform.parent = transform;

            foreach (Hex hex in quest.hexData)
            {
                // Empty hexes get no entity, so later lookups for them return null.
                if (!hex.empty)
                {
                    if (scene != null)
                    {
                        // Grab saved HexEntity
                        HexEntity ent = scene.GetHexEntity(hex.id);
                        if (ent != null)
                        {
                            // Marks a reused entity by appending " (Cached)" to its existing name.
                            ent.name += " (Cached)";
                        }
                        // If the saved scene has no entity for this id, ent is null and AddHex
                        // builds a new one.
                        AddHex(hex, hexMat, ent);
                    }
                    else
                    {
                        AddHex(hex, hexMat);
                    }
                }
            }

            // Combined only after the loop so the static batch covers every hex added above.
            StaticBatchingUtility.Combine(staticParent);
        }

        // Always clear
        if (scene != null)
        {
            // The saved scene's hex entities are cleared whether or not hex data existed.
            scene.ClearHexEntities();
        }

        // Create Interactive highlights
        var generators = quest.generatorData.AllGenerators();
        foreach (var gen in generators)
        {
            // Only HexGenerator instances whose ShowInteractiveEffect is set get a highlight at
            // quest start.
            var hexGen = gen as HexGenerator;
            if (hexGen != null && hexGen.ShowInteractiveEffect)
            {
                AddInteractEffect(hexGen.hexID);
            }
        }
    }

    void OnDestroyQuest(DestroyQuestEvent evt)
    {
        quest = null;
        // Interact effects and the indicator list are cleared along with the hexes.
        foreach (var obj in interactObjects.Values)
        {
            // Unity's overloaded null check also skips objects already destroyed elsewhere.
            if (obj != null) { Destroy(obj); }
        }
        interactObjects.Clear();
        // The indicator list is emptied before the hexes it refers to are destroyed.
        hexesWithIndicator.Clear();
        foreach (var hex in hexes.Values)
        {
            // Hex objects are destroyed here, while the static parent itself is not destroyed in
            // this method.
            Destroy(hex.gameObject);
        }
        hexes.Clear();

        UnloadCloudPrefabs();
    }

    void OnSelectUnit(SelectUnitEvent evt)
    {
        // Indicators from the previous selection are reset before the new set is applied.
        foreach (var hex in hexesWithIndicator)
        {
            hex.ResetIndicator();
        }
        hexesWithIndicator.Clear();

        var unit = quest.unitData.GetUnitByID(evt.unitID);
        var player = quest.playerData.GetPlayerByID(unit.playerID);
        // A targetHexID of -1 means no target; the target indicator is shown only when the
        // selected unit's player is Human.
        if (quest.targetHexID != -1 && player.type == Player.Type.Human)
        {
            var hex = FindHexByID(quest.targetHexID);
            hex.SetIndicator(HexIndicator.IndicatorType.Target);
            hexesWithIndicator.Add(hex);
        }
        // Sets are applied in the order Target, CanMove, CanExtraMove, CanAttack, CanTrigger, so a
        // hex in two sets gets SetIndicator twice and is added to the list twice.
        foreach (var hexID in quest.canMoveHexIDs)
        {
            var hex = FindHexByID(hexID);
            hex.SetIndicator(HexIndicator.IndicatorType.CanMove);
            hexesWithIndicator.Add(hex);
        }
        foreach (var hexID in quest.canExtraMoveHexIDs)
        {
            var hex = FindHexByID(hexID);
            hex.SetIndicator(HexIndicator.IndicatorType.CanExtraMove);
            hexesWithIndicator.Add(hex);
        }
        foreach (var hexID in quest.canAttackHexIDs)
        {
            var hex = FindHexByID(hexID);
            hex.SetIndicator(HexIndicator.IndicatorType.CanAttack);
            hexesWithIndicator.Add(hex);
        }
        foreach (var hexID in quest.canTriggerHexIDs)
        {
            var hex = FindHexByID(hexID);
            hex.SetIndicator(HexIndicator.IndicatorType.CanTrigger);
            hexesWithIndicator.Add(hex);
        }
    }

    void OnFinishTurn(FinishTurnEvent evt)
    {
        // At turn end every indicator set during selection is reset and forgotten.
        foreach (var hex in hexesWithIndicator)
        {
            hex.ResetIndicator();
        }
        hexesWithIndicator.Clear();
    }

    void OnHexPlaySound(HexPlaySoundEvent evt)
    {
        var hex = FindHexByID(evt.hexID);

        var evtMgr = EventManager.Instance;
        // The block is sent at once, and the matching unblock is the batch's final step, so it is
        // released only after the sound action before it finishes.
        evtMgr.SendEvent(new BlockActionFinishEvent());

        var batch = new BatchAction();
        var source = hex.audio;
        // A hex without an AudioSource gets one added, and later sounds on that hex reuse it.
        if (source == null) { source = hex.gameObject.AddComponent<AudioSource>(); }
        AudioDefaults.SetAudioSourceDefault(source, AudioDefaults.SoundEffectDefault.Game);
        batch.Append(new Action(source, evt.soundName, evt.waitFinish));
        batch.Append(new Action.ActionFunction(() =>
        {
            evtMgr.SendEvent(new UnblockActionFinishEvent());
        }));
        // The batch runs as a coroutine owned by the hex's component rather than by this renderer.
        hex.StartCoroutine(batch);
    }

    void OnCloud(CloudEvent evt)
    {
        LoadCloudPrefabs();

        // Both lookups rely on LoadCloudPrefabs having added this cloud type; types other than
        // Poison and Smoke throw KeyNotFoundException.
        var strengths = cloudStrengths[evt.type];
        var objects = cloudObjects[evt.type];
        foreach (int hexID in evt.clouds.Keys)
        {
            // A value of -1 marks a hex never reported before for this cloud type.
            int oldStrength = strengths.ContainsKey(hexID) ? strengths[hexID] : -1;
            // The new strength is recorded before any effect work, so zero strengths are stored
            // too.
            int newStrength = strengths[hexID] = evt.clouds[hexID];

            ParticleSystem effect;
            if (objects.TryGetValue(hexID, out effect))
            {
                // An existing effect is replaced only when a recorded strength changes. For
                // example, 2 to 3 fades the old effect and spawns the strength-3 prefab, 2 to 0
                // fades it out and drops the entry, and 2 to 2 leaves it untouched.
                if (oldStrength >= 0 && oldStrength != newStrength)
                {
                    // Stopped particles get five seconds to finish before their object is
                    // destroyed.
                    var delayDestroyTime = 5f;
                    if (newStrength <= 0)
                    {
                        objects.Remove(hexID);

                        effect.Stop(true);
                        Destroy(effect.gameObject, delayDestroyTime);
                    }
                    else
                    {
                        effect.Stop(true);
                        Destroy(effect.gameObject, delayDestroyTime);

                        // AddCloud overwrites objects[hexID] with the new instance, while the old
                        // one is already scheduled for destruction.
                        AddCloud(hexID, newStrength, evt.type);
                    }
                }
            }
            else if (newStrength > 0)
            {
                // A hex with no effect object gets one unless the strength says there is no cloud;
                // AddCloud clamps the strength into the prefab range.
                AddCloud(hexID, newStrength, evt.type);
            }
        }
    }

    void OnUnitTrigger(UnitTriggerEvent evt)
    {
        // hexID will still be the hex that the trigger unit occupied.
        // We need to know if there is a generator that requires
        // this hexID to remain highlighted. Otherwise, we will remove
        // the highlight.
        var gen = quest.generatorData.GetGeneratorByHexID(evt.hexID);
        // The highlight stays only if a generator on this hex still asks for it; otherwise it is
        // removed.
        if (gen == null || !gen.ShowInteractiveEffect)
        {
            RemoveInteractEffect(evt.hexID);
        }
    }

    void OnToggleInteractiveHex(ToggleInteractiveHexEvent evt)
    {
        var hexID = evt.hexID;
        if (evt.active)
        {
            AddInteractEffect(hexID);
        }
        else
        {
            RemoveInteractEffect(hexID);
        }
    }

    // Local Private Functions

    void AddInteractEffect(int hexID)
    {
        // Adding is idempotent, and ids with no hex entity are ignored.
        if (!interactObjects.ContainsKey(hexID))
        {
            if (!hexes.ContainsKey(hexID))
            {
                return;
            }
            var hex = hexes[hexID];
            if (hex == null)
            {
                return;
            }
            // The effect is placed at the hex position without a parent, which is why
            // OnDestroyQuest destroys these objects itself.
            var particleObj = (GameObject)Instantiate(interactPrefab, hex.transform.position, Quaternion.identity);

            var anim = particleObj.animation;
            // Plays "turn_on" and then queues "idle"; the prefab must carry an Animation component
            // with both clips.
            anim.Play("turn_on");
            anim.PlayQueued("idle");

            interactObjects.Add(hexID, particleObj);
        }
    }

    void RemoveInteractEffect(int hexID)
    {
        if (interactObjects.ContainsKey(hexID))
        {
            var obj = interactObjects[hexID];
            if (obj != null)
            {
                var anim = obj.animation;
                anim.Play("turn_off");
                var effect = obj.GetComponentInChildren<ParticleSystem>();
                if (effect != null) { effect.Stop(true); }
                // Destruction waits two seconds so "turn_off" and the particle stop can play,
                // while the entry is removed at once so a new toggle spawns a fresh object.
                Destroy(obj, 2f);
            }
            interactObjects.Remove(hexID);
        }  
    }

    void AddCloud(int hexID, int strength, CloudType type)
    {
        var prefabs = cloudPrefabs[type];
        var objects = cloudObjects[type];

        // Valid strength?
        strength = Math.Max(1, Math.Min(strength, maxCloudStrengths[type]));

        // Add new
        var pos = hexes[hexID].transform.position;
        // Clouds sit half a unit above the hex position.
        pos.y += 0.5f;
        // strength has been clamped to 1 through the type maximum, so the lookup always finds a
        // prefab: poison 5 gives 3, smoke 2 gives 1.
        var newObj = (ParticleSystem)Instantiate(prefabs[strength], pos, Quaternion.identity);

        var coord = quest.hexData.GetCoord(hexID);
        // For example, Poison at coordinate (2, 5) is named "PoisonCloud_2_5".
        newObj.name = String.Format("{0}Cloud_{1}_{2}", type.ToString(), coord.x, coord.y);

        objects[hexID] = newObj;
    }

    /// <summary>
    /// A cached entity is rebound to this quest's Hex and reparented under staticParent, while a
    /// missing one is built by MakeHexEntity.
    /// </summary>
    void AddHex(Hex hex, Material hexMat, HexEntity ent = null)
    {
        if (ent == null)
        {
            ent = MakeHexEntity(hex, hexMat, staticParent.transform, quest.hexData);
        }
        else
        {
            ent.Hex = hex;
            ent.gameObject.transform.parent = staticParent.transform;
        }
        hexes.Add(hex.id, ent);
    }

    /// <summary>
    /// Static so other code can build a hex entity under any parent. It names the object from the
    /// hex's grid coordinate, e.g. (3, 4) gives "Hex_3_4", places it at HexData's position, and
    /// assigns Hex before calling Init.
    /// </summary>
    public static HexEntity MakeHexEntity(Hex hex, Material hexMat, Transform parent, HexData hexData)
    {
        var hexCoord = hexData.GetCoord(hex.id);
        var name = String.Format("Hex_{0}_{1}", hexCoord.x, hexCoord.y);
        var hexObj = new GameObject(name);
        hexObj.transform.parent = parent;
        hexObj.transform.position = hexData.GetHexPosition(hex);

        var ent = hexObj.AddComponent<HexEntity>();
        ent.Hex = hex;
        ent.Init(hexMat, hexData);

        return ent;
    }

    // IEnumerable functions

    public IEnumerator<HexEntity> GetEnumerator()
    {
        // Yields entities in dictionary order, not board order; GameLightRenderer walks this to
        // assign lightmaps.
        foreach (var ent in hexes.Values)
        {
            yield return ent;
        }
    }
}
