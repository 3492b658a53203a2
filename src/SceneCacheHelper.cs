/*
 * Refills the scene cache singleton with the assets a scenario needs: prefabs for placed units,
 * for the unit templates of spawn reactions and for props, plus the level's music. Each asset is
 * keyed by its resource path and loaded from Assets/Resources at that path with the matching
 * extension.
 */
using System.Collections.Generic;
using UnityEngine;

public static class SceneCacheHelper {
    public static void UpdateCache(Scenario scenario) {
        TelneRenSceneCache sceneCache = TelneRenSceneCache.Instance;
        // The cache is cleared first so that assets of a previous scenario are not kept.
        sceneCache.Clear();

        AddUnitsToCache(sceneCache, scenario);
        AddPropsToCache(sceneCache, scenario.propData);
        AddMusicToCache(sceneCache, scenario.metadata.levelMusic);
    }

    private static void AddUnitsToCache(TelneRenSceneCache sceneCache, Scenario scenario) {
        foreach(Unit unit in scenario.unitData.units) {
            // The key omits folder and extension: a resourcePath of Enemies/Bug is loaded from
            // Assets/Resources/Enemies/Bug.prefab.
            string filename = "Assets/Resources/" + unit.resourcePath + ".prefab";
            sceneCache.Add(unit.resourcePath, Resources.LoadAssetAtPath(filename, typeof(Object)));
        }

        foreach(Generator generator in scenario.generatorData.FindGeneratorByReactionType<SpawnUnitReaction>()) {
            foreach(GeneratorReaction reaction in generator.reactions) {
                // The type must match exactly, so subclasses of SpawnUnitReaction on the same
                // generator are skipped.
                if(reaction.GetType() == typeof(SpawnUnitReaction)) {
                    string unitPath = (reaction as SpawnUnitReaction).template.resourcePath;
                    string filename = "Assets/Resources/" + unitPath + ".prefab";
                    sceneCache.Add(unitPath, Resources.LoadAssetAtPath(filename, typeof(Object)));
                }
            }
        }
    }

    private static void AddPropsToCache(TelneRenSceneCache sceneCache, IEnumerable<Prop> props) {
        foreach(Prop prop in props) {
            string filename = "Assets/Resources/" + prop.resourcePath + ".prefab";
            sceneCache.Add(prop.resourcePath, Resources.LoadAssetAtPath(filename, typeof(Object)));
        }
    }

    private static void AddMusicToCache(TelneRenSceneCache sceneCache, IEnumerable<string> music) {
        foreach(string file in music) {
            // Music entries are loaded as .mp3 files rather than prefabs.
            string filename = "Assets/Resources/" + file + ".mp3";
            sceneCache.Add(file, Resources.LoadAssetAtPath(filename, typeof(Object)));
        }
    }

    private static void AddLightmapsToCache(TelneRenSceneCache sceneCache, IEnumerable<LightmappingInstance> lightMaps) {
        foreach(LightmappingInstance instance in lightMaps) {
        }
    }
}
