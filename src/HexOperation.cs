/*
 * Holds hex snapshots, and Add clones each hex it stores. Applying one first reads the map's
 * current hex for each stored id, then writes the snapshots into the map, and returns the captured
 * hexes as the reverse operation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class HexOperation : Operation {
    public List<Hex> hexes = new List<Hex>();

    public static HexOperation CreateHexOperation() {
        return CreateInstance<HexOperation>();
    }

    public override Operation Clone() {
        HexOperation op = CreateHexOperation();
        foreach( Hex hex in this.hexes ) {
            op.Add( hex );
        }
        return op;
    }

    public void Add( Hex hex ) {
        this.hexes.Add( hex.Clone() );
    }

    public override Operation ApplyToMap( Map map ) {
        HexOperation op = CreateHexOperation();
        foreach( Hex hex in this.hexes) {
            op.Add( map.hexData.GetHex( hex.id ) );
        }
        map.UpdateHexes( hexes );
        return op;
    }
}
