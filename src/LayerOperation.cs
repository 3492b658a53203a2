/*
 * Holds hex-to-layer assignments. Applying one records each listed hex's current layer id from the
 * map's layer data, then writes the stored assignments, and returns the recorded ones as its
 * reverse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LayerOperation : Operation {
    public List<HexLayer> hexLayers = new List<HexLayer>();

    public static LayerOperation CreateLayerOperation() {
        return CreateInstance<LayerOperation>();
    }

    public override Operation Clone() {
        LayerOperation op = CreateLayerOperation();
        foreach( HexLayer hexLayer in this.hexLayers ) {
            // Clone and Add store the same HexLayer objects rather than copies, so a clone shares
            // them with its source.
            op.Add( hexLayer );
        }
        return op;
    }

    public void Add( HexLayer layer ) {
        this.hexLayers.Add( layer );
    }

    public override Operation ApplyToMap( Map map ) {
        LayerOperation op = CreateLayerOperation();
        LayerData data = map.layerData;
        foreach( HexLayer hexLayer in this.hexLayers) {
            int hexID    = hexLayer.hexID;
            int layerID  = data.GetHexLayerID( hexID );
            op.Add( new HexLayer( hexID, layerID ) );
        }
        data.UpdateHexLayers( this.hexLayers );
        return op;
    }
}
