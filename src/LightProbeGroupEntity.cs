/*
 * Syncs the LightProbeGroup on this object with an MMLightProbeGroup record. Init applies the
 * record's position, rotation and probe list to the group. UpdateProbeGroup reads them back,
 * creating the record if none exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class LightProbeGroupEntity : MonoBehaviour
{
    [NonSerialized]
    public MMLightProbeGroup mmProbes;

    public void Init(MMLightProbeGroup mmProbes)
    {
        gameObject.layer = LayerMask.NameToLayer("Light");
        gameObject.tag = "Light";

        this.mmProbes = mmProbes;

        var group = gameObject.GetComponent<LightProbeGroup>();

        if (group != null && mmProbes != null)
        {
            group.transform.position = mmProbes.position;
            group.transform.rotation = mmProbes.rotation;
            group.probePositions = mmProbes.probes.ToArray();
        }
    }

    public void UpdateProbeGroup()
    {   
        if (mmProbes == null)
        {
            mmProbes = new MMLightProbeGroup();
        } 

        var group = gameObject.GetComponent<LightProbeGroup>();       

        if (group != null) 
        {
            mmProbes.position = group.transform.position;
            mmProbes.rotation = group.transform.rotation;
            // new List copies the array's points, so the record holds its own list.
            mmProbes.probes = new List<Vector3>(group.probePositions);
        }
    }
}
