/*
 * Adds smoke and spark effects to a unit as its health drops and removes them as it recovers.
 * Awake gathers child objects whose names start with damage_anchor as attach points, and Start
 * finds the UnitEntity. OnDamage and OnHeal both run UpdateState, which turns health into a damage
 * level from 0 to 3. It then adds or removes one smoke-and-spark pair per level step, so
 * effectObjects holds two entries per applied level, newest last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class OnDamageShowEffect : MonoBehaviour 
{
    public List<GameObject> smokeEffectObjects;
    public List<GameObject> sparkEffectObjects;

    private UnitEntity ent;
    private List<GameObject> targetObjects = new List<GameObject>();
    private List<GameObject> effectObjects = new List<GameObject>();
    /// <summary>
    /// The level from the latest health check, against the level whose effects currently exist.
    /// UpdateState moves the second to the first.
    /// </summary>
    private int damageLevelNew=0;
    private int damageLevelApplied=0;
    
    private void Awake()
    {
        var transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(var t in transforms) 
        {
            if(t.gameObject.name.StartsWith("damage_anchor"))
                targetObjects.Add(t.gameObject);            
        }
        
        if(targetObjects.Count == 0)
        {
            Debug.LogError(string.Format("targetObjects are missing from {0}", gameObject.name));
        }
        if  (smokeEffectObjects.Count == 0)
        {
            Debug.LogError(string.Format("smokeEffectObjects should be added to {0}", gameObject.name));
        }
        if  (sparkEffectObjects.Count == 0)
        {
            Debug.LogError(string.Format("sparkEffectObjects should be added to {0}", gameObject.name));
        }
    }

    private void Start() 
    {
        ent = gameObject.GetComponent<UnitEntity>();
        if (ent == null)
        {
            Debug.LogWarning("Can't find UnitEntity on " + gameObject.name);
        }
    }

    public void OnDamage() 
    {
        UpdateState();
    }
    
    public void OnHeal() 
    {
        UpdateState();
    }

    private void UpdateState()
    {
        // Unity's object test is false when Start found no UnitEntity.
        if (ent)
        {
            Unit unit = ent.Unit;
            if (unit.Living && unit.health > 0)
            {
                if (unit.maxHealth > 0)
                {
                    float originalTotal = unit.maxHealth;
                    float endTotal = unit.health;
                    int percentHealth = (int)((endTotal/originalTotal)*100);
                    // Integer division truncates toward zero: 100% gives 0, 80% gives -20 / -25 =
                    // 0, 75% gives 1, 50% gives 2 and 10% gives 3. Math.Min caps the result at 3.
                    damageLevelNew = Math.Min((percentHealth - 100) / -25, 3);
                }
                else
                {
                    Debug.LogWarning("OnDamage: unit " + ent.gameObject.name 
                        + " is missing a 'MaxHealth' property, faking visual damage");
                    // Without maxHealth, each call, heal or damage, raises the level by one until
                    // it reaches 2.
                    if (damageLevelApplied < 2)
                    {
                        damageLevelNew = damageLevelApplied + 1;
                    }
                }
                
                // Level i uses prefab i from each list, so both lists need an entry for every
                // level reached. Each prefab goes on a randomly picked anchor, copies its position
                // and rotation, and is parented to it so it follows the anchor.
                for (int i=damageLevelApplied; i < damageLevelNew; ++i)
                {
                    GameObject target = targetObjects[UnityEngine.Random.Range(0, targetObjects.Count)];
                    var smokeEffect = (GameObject)Instantiate(smokeEffectObjects[i], target.transform.position, Quaternion.identity);
                    smokeEffect.transform.position = target.transform.position;
                    smokeEffect.transform.rotation = target.transform.rotation;
                    smokeEffect.transform.parent = target.transform;
                    
                    target = targetObjects[UnityEngine.Random.Range(0, targetObjects.Count)];
                    var sparkEffect = (GameObject)Instantiate(sparkEffectObjects[i], target.transform.position, Quaternion.identity);
                    sparkEffect.transform.position = target.transform.position;
                    sparkEffect.transform.rotation = target.transform.rotation;
                    sparkEffect.transform.parent = target.transform;
                    
                    effectObjects.Add(smokeEffect);
                    effectObjects.Add(sparkEffect);
                }
                // Each dropped level destroys the two newest effects, the pair that level added,
                // and stops early if the list runs out.
                for (int i=damageLevelNew; i < damageLevelApplied; ++i)
                {
                    for (int j= 0; j < 2; ++j)
                    {
                        if (effectObjects.Count >= 1)
                        {
                            Destroy(effectObjects[effectObjects.Count-1]);
                            effectObjects.RemoveAt(effectObjects.Count-1);
                        }
                        else
                        {
                            break;
                        }
                    }
                }    
                damageLevelApplied = damageLevelNew;
            }
            else
            {
                // A dead unit, or one at zero health, has all its effects destroyed.
                foreach(GameObject effectObject in effectObjects)
                {
                    Destroy(effectObject);
                }
            }
        }
    }
}
