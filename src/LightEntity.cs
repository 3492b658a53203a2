/*
 * Keeps a Light on this object and an MMLight record in step. Init moves the object to the Light
 * layer and tag, then copies the record's settings, position and rotation into the light.
 * UpdateLight copies the light's current state back into the record. The platform list travels
 * both ways and decides whether the light starts enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class LightEntity : MonoBehaviour
{
    public List<RuntimePlatform> disableOnPlatforms;

    [NonSerialized]
    public MMLight mmLight;

    public void Init(MMLight mmLight)
    {
        gameObject.layer = LayerMask.NameToLayer("Light");
        gameObject.tag = "Light";

        this.mmLight = mmLight;

        // With no Light component or no record, Init only sets the layer, the tag and the stored
        // reference.
        if (light != null && mmLight != null) 
        {
            light.type = mmLight.type;
            light.color = mmLight.color;
            light.intensity = mmLight.intensity;
            light.range = mmLight.range;     
            light.shadows = mmLight.shadows;
            light.shadowBias = mmLight.shadowBias;
            light.shadowSoftness = mmLight.shadowSoftness;
            light.shadowSoftnessFade = mmLight.shadowSoftnessFade;     
            light.renderMode = mmLight.renderMode;
            light.cullingMask = mmLight.cullingMask;

            light.transform.position = mmLight.position;
            light.transform.rotation = mmLight.rotation;
            
            // List is a reference type, so the component and the record share one list object.
            disableOnPlatforms = mmLight.disableOnPlatforms;
            if(disableOnPlatforms != null) {
                // The light is enabled unless the running platform is listed. A null list leaves
                // enabled as it was.
                light.enabled = !disableOnPlatforms.Contains(Application.platform);
            }
        }
    }

    public void UpdateLight()  
    {
        // Creating a record here lets UpdateLight run before Init, or after an Init given null.
        if (mmLight == null) {
            mmLight = new MMLight();
        }
        
        if (light != null) 
        {
            mmLight.type = light.type;
            mmLight.color = light.color;
            mmLight.intensity = light.intensity;
            mmLight.range = light.range;     
            mmLight.shadows = light.shadows;
            mmLight.shadowBias = light.shadowBias;
            mmLight.shadowSoftness = light.shadowSoftness;
            mmLight.shadowSoftnessFade = light.shadowSoftnessFade;     
            mmLight.renderMode = light.renderMode;
            mmLight.cullingMask = light.cullingMask;
            mmLight.position = light.transform.position;
            mmLight.rotation = light.transform.rotation;
            
            mmLight.disableOnPlatforms = disableOnPlatforms;
        }
    }
}
