/*
 * Stores a scenario's units and keeps three lookup indexes over them, built lazily by
 * BuildDictionary: unit id to unit, every footprint hex to its unit, and player id to that
 * player's units sorted by member id. Every method that reads or changes the indexes builds them
 * first, then updates the units list and the indexes together. UpdateHexFootprint claims and
 * releases footprint hexes everywhere except Resize. A separate map pairs a pilot unit with the
 * mech it has entered, and BuildDictionary neither fills nor clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;

[Serializable]
public class UnitData {

    /// <summary>
    /// Not saved with the data; BuildDictionary fills it from TelneRenMain.Instance.Scenario when
    /// it is still null.
    /// </summary>
    [NonSerialized]
    [JsonIgnore]
    public HexData hexData = null;
    public List<Unit> units = new List<Unit>();

    //
    // Fast ID stuff
    //
    Dictionary< int, Unit > unitIDUnits       = null;
    /// <summary>
    /// Every hex covered by a unit's footprint maps to that unit, and a unit whose hexID is
    /// negative has no entries.
    /// </summary>
    Dictionary< int, Unit > hexIDUnits        = null;
    /// <summary>
    /// Maps player id to that player's units keyed by member id, so member ids are unique within a
    /// player and come out in ascending order.
    /// </summary>
    Dictionary< int, SortedList<int, Unit> > playerIDUnits     = null;
    /// <summary>
    /// A value below zero means NextUniqueID has not yet seeded it from the highest unit id.
    /// </summary>
    int nextUniqueID = -1;

    // Unit <--> Mech
    Dictionary< Unit, Unit > unitMechMap = new Dictionary<Unit,Unit>();

    public UnitData() {}

    /// <summary>
    /// BuildDictionary runs first so hexData is linked before the copy shares it. The copy gets
    /// cloned units but no indexes, which it builds on first use, and it gets no pilot-to-mech
    /// pairs.
    /// </summary>
    public UnitData Clone() {
        BuildDictionary();
        UnitData data = new UnitData();
        data.hexData = this.hexData;
        foreach( Unit unit in this.units ) {
            data.units.Add( unit.Clone() );
        }
        return data;
    }

    /// <summary>
    /// Treats hex ids as rows of width initialWidth, with left and bottom shifting columns and rows
    /// (negative values trim). Example: initialWidth 10 and hexID 23 give x 3, y 2; with left 1,
    /// bottom 2 and right 0 the width becomes 11 and the hexID becomes 4*11+4 = 48. Units that fall
    /// outside are dropped from the list and indexes and returned; a non-positive width or height
    /// changes nothing.
    /// </summary>
    public List<Unit> Resize( int initialWidth, int initialHeight,
                   int left, int top, int right, int bottom ) {
        BuildDictionary();
        int width = initialWidth + left + right;
        int height = initialHeight + top + bottom;

        List<Unit> removeUnits = new List<Unit>();
        if (width > 0 && height > 0) {
            // Fix unit hexID.
            // Trim units outside 'left, top, right, bottom'.
            Dictionary< int, Unit > newHexIDUnits = new Dictionary< int, Unit >();
            // Walks backwards so RemoveAt doesn't shift units not yet visited.
            for( int i = this.units.Count - 1; i >= 0; i-- ) {
                Unit unit = this.units[i];
                // info
                int hexID = unit.hexID;
                // Units off the map (pilots inside mechs) keep hexID -1.
                if (hexID < 0) continue;
                int x     = (hexID % initialWidth) + left;
                int y     = (hexID / initialWidth) + bottom;
                // outside -> delete and continue
                if (x < 0 || width <= x || y < 0 || height <= y) {
                    int unitID = unit.id;
                    removeUnits.Add(unit);
                    this.units.RemoveAt(i);
                    this.unitIDUnits.Remove(unitID);
                    this.playerIDUnits[ unit.playerID ].Remove( unit.memberID );
                    continue;
                }
                // update
                hexID = y * width + x;
                unit.hexID = hexID;

                // Every hex of the footprint, on hexData already resized with the map.
                foreach( Hex hex in hexData.GetHexesInHexagon( hexID, unit.footprintSize ) ) {
                    newHexIDUnits[ hex.id ] = unit;
                }
            }
            // The old index is replaced rather than edited, so no entry keeps a pre-resize hex id.
            this.hexIDUnits = newHexIDUnits;
        }
        return removeUnits;
    }

    /// <summary>
    /// Returns false for a null unit or when another unit already covers this unit's own hex; only
    /// that hex is checked here. A non-negative unitID is used as given; otherwise the next free id
    /// is taken.
    /// </summary>
    public bool AddUnit( Unit unit, int unitID = -1 ) {
        BuildDictionary();
        if (unit != null &&
            this.FindUnitByHexID( unit.hexID ) == null) {
            unitID   = (unitID >= 0) ? unitID : this.NextUniqueID();
            unit.id = unitID;

            // Update SortedList. ( playerID --> SortedList< memberID, Unit > )
            int playerID = unit.playerID;
            SortedList<int, Unit> memberList;
            if (!this.playerIDUnits.TryGetValue( playerID, out memberList )) {
                memberList = new SortedList<int, Unit>();
                this.playerIDUnits.Add( playerID, memberList );
            }
            // new unit
            if (unit.memberID == -1) {
                int count = memberList.Count;
                if (count > 0) {
                    unit.memberID = memberList.Keys[count-1] + 1;
                } else {
                    unit.memberID = 0;
                }
            }
            memberList.Add( unit.memberID, unit );
            units.Add( unit );
            this.unitIDUnits.Add( unitID, unit );

            // Runs after unitIDUnits.Add because UpdateHexFootprint looks the unit up by id.
            this.UpdateHexFootprint( unit.id, unit.hexID );
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Only the two given hexes are tested, not the whole footprint at the destination.
    /// </summary>
    public bool CanMoveUnit( int hexID0, int hexID1 ) {
        this.BuildDictionary();
        return (this.FindUnitByHexID(hexID0) != null &&
                this.FindUnitByHexID(hexID1) == null);
    }

    public bool MoveUnit( int unitID, int hexID ) {
        this.BuildDictionary();
        Unit unit = GetUnitByID( unitID );
        if (unit != null) {
            // The footprint moves before unit.hexID changes because the release step reads the old
            // hexID; on refusal the unit stays where it was.
            if (!UpdateHexFootprint( unitID, hexID ))
                return false;
            unit.hexID = hexID;
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// The new footprint is checked before the old one is released; hexes the unit already holds
    /// never count as conflicts. hexID -1 only releases.
    /// </summary>
    bool UpdateHexFootprint( int unitID, int hexID ) {
        Unit unit = GetUnitByID(unitID);
        if (unit != null) {
            // Check new hex
            List<Hex> toHexes = (hexID >= 0) ? hexData.GetHexesInHexagon( hexID, unit.footprintSize ) : new List<Hex>();
            foreach( Hex hex in toHexes ) {
                if (hexIDUnits.ContainsKey( hex.id )) {
                    if (hexIDUnits[ hex.id ] != unit)
                        return false;
                    // else nothing to do
                } 
            }

            // Release previous hex
            if (unit.hexID >= 0) {
                // Reads the unit's current hexID, so callers change hexID only after this call.
                List<Hex> fromHexes = hexData.GetHexesInHexagon( unit.hexID, unit.footprintSize );
                foreach( Hex hex in fromHexes ) {
                    Unit owner;
                    if (this.hexIDUnits.TryGetValue( hex.id, out owner ) && owner == unit)
                        this.hexIDUnits.Remove( hex.id );
                }
            }

            // Acquire new hex
            // Written in a second pass so nothing is claimed until every hex has passed the
            // check.
            foreach( Hex hex in toHexes ) {
                this.hexIDUnits[ hex.id ] = unit;
            }
            return true;
        } else {
            return false;
        }
    }

    // Remove unit from player, add it to others
    public void UpdateUnitPlayerID( int unitID, int playerID ) {
        BuildDictionary();
        Unit unit = GetUnitByID( unitID );
        // The unit gets the number after the new player's highest member id: keys {0, 2} give 3,
        // and a missing or empty list gives 0. Nothing happens for an unknown unit or an unchanged
        // player.
        if (unit != null && unit.playerID != playerID) {
            // remove
            SortedList<int, Unit> memberList = this.playerIDUnits[ unit.playerID ];
            memberList.Remove( unit.memberID );
            // add to new playerID
            unit.playerID = playerID;
            if (!this.playerIDUnits.TryGetValue( playerID, out memberList )) {
                // no SortedList for playerID
                memberList = new SortedList<int, Unit>();
                this.playerIDUnits[ playerID ] = memberList;
                unit.memberID = 0;
            } else {
                // has SortedList for playerID
                if (memberList.Count > 0) {
                    int lastIndex = memberList.Count - 1;
                    unit.memberID = memberList.Keys[ lastIndex ] + 1;
                } else {
                    unit.memberID = 0;
                }
            }
            // add
            memberList.Add( unit.memberID, unit );
        }
    }

    /// <summary>
    /// Returns false for an unknown unit, an unchanged member id, or one already held by another
    /// unit of the same player.
    /// </summary>
    public bool UpdateUnitMemberID( int unitID, int memberID ) {
        BuildDictionary();
        Unit unit = GetUnitByID( unitID );
        if (unit != null && unit.memberID != memberID) {
            // if memberID has already existed, deny
            SortedList<int, Unit> memberList = this.playerIDUnits[ unit.playerID ];
            if (!memberList.ContainsKey( memberID )) {
                memberList.Remove( unit.memberID );
                unit.memberID = memberID;
                memberList[ unit.memberID ] = unit;
                return true;
            } else {
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Copies hexID, playerID, memberID and resourcePath onto the stored unit with the same id, and
    /// no other fields. A refused move keeps the old hex, but the rest is still applied and the
    /// result is true.
    /// </summary>
    public bool UpdateUnit( Unit unit ) {
        BuildDictionary();
        Unit old = GetUnitByID( unit.id );
        if (old != null) {
            // move to new hex, if possible
            int hexID = unit.hexID;
            if (old.hexID != hexID) {
                if (UpdateHexFootprint( unit.id, hexID ))
                    old.hexID = hexID;
            }

            // check member
            int playerID = unit.playerID;
            int memberID = unit.memberID;
            if (old.playerID != playerID || old.memberID != memberID) {
                // Remove from old list
                playerIDUnits[ old.playerID ].Remove(old.memberID);
                // Add to new list
                old.playerID = playerID;
                old.memberID = memberID;
                SortedList<int, Unit> memberList;
                if (!playerIDUnits.TryGetValue( playerID, out memberList )) {
                    memberList = new SortedList<int, Unit>();
                    playerIDUnits[ playerID ] = memberList;
                }
                // Throws if another unit of that player already holds this member id.
                memberList.Add( memberID, old );
            }

            old.resourcePath   = unit.resourcePath;
            return true;
        } else {
            return false;
        }
    }

    public bool RemoveUnit( int unitID ) {
        BuildDictionary();
        Unit unit = GetUnitByID( unitID );
        if (unit != null) {
            // Releases the footprint first, while the unit is still in unitIDUnits for
            // UpdateHexFootprint to find; the unit's own hexID is left unchanged.
            this.UpdateHexFootprint( unitID, -1 );
            this.units.Remove( unit );
            this.unitIDUnits.Remove( unitID );
            int playerID = unit.playerID;
            this.playerIDUnits[playerID].Remove( unit.memberID );
            return true;
        } else {
            return false;
        }
    }

    public void ResetUnitPlayerID( int playerID ) {
        BuildDictionary();
        foreach (Unit unit in units) {
            if (unit.playerID == playerID) {
                // Moves each matching unit to player -1; only the per-player lists change, not
                // units, which this loop enumerates.
                UpdateUnitPlayerID( unit.id, -1 );
            }
        }
    }

    //
    // Get Unit <--> Mech
    //

    public bool UnitEnterMech( int unitID, int mechID ) {
        Unit unit = GetUnitByID( unitID );
        Unit mech = GetUnitByID( mechID );
        if (unit != null && mech != null) {
            // The pilot hibernates and the mech wakes; UnitExitMech swaps the flags back.
            unit.hibernate = true;
            mech.hibernate = false;
            // Throws if this unit is already paired with a mech.
            unitMechMap.Add( unit, mech );
            // remove unit from the map
            this.MoveUnit( unitID, -1 );
            return true;
        } else {
            return false;
        }
    }

    public bool IsUnitInMech( int unitID ) {
        return (GetMechByUnitID(unitID) != null);
    }

    public bool IsMechPiloted( int mechID ) {
        return (GetUnitByMechID(mechID) != null);
    }

    public bool UnitExitMech( int unitID ) {
        // Found by a linear search over the pairs. The pilot is not put back on a hex, so its
        // hexID stays -1 from UnitEnterMech.
        Unit unit = this.unitMechMap.FirstOrDefault( kvp => kvp.Key.id == unitID ).Key;
        if (unit != null) {
            Unit mech = this.unitMechMap[unit];
            unit.hibernate = false;
            mech.hibernate = true;
            this.unitMechMap.Remove( unit );
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// When no pair matches, FirstOrDefault yields a default pair whose Value, or Key in the lookup
    /// below, is null; both lookups scan every pair.
    /// </summary>
    public Unit GetMechByUnitID( int unitID ) {
        return this.unitMechMap.FirstOrDefault(
                kvp => kvp.Key.id == unitID ).Value;
    }

    public Unit GetUnitByMechID( int mechID ) {
        return this.unitMechMap.FirstOrDefault(
                kvp => kvp.Value.id == mechID ).Key;
    }

    //
    // Get Unit
    //

    public Unit GetUnitByID( int unitID ) {
        BuildDictionary();
        Unit unit;
        this.unitIDUnits.TryGetValue( unitID, out unit );
        return unit;
    }

    public Unit FindUnitByHexID( int hexID ) {
        BuildDictionary();
        Unit unit;
        this.hexIDUnits.TryGetValue( hexID, out unit );
        return unit;
    }

    public List<Unit> FindSortedUnitsByPlayerID( int playerID ) {
        BuildDictionary();
        List<Unit> units = new List<Unit>();
        SortedList<int, Unit> memberList;
        if (this.playerIDUnits.TryGetValue( playerID, out memberList )) {
            foreach( Unit unit in memberList.Values ) {
                units.Add( unit );
            }
        }
        return units;
    }

    /// <summary>
    /// Does nothing while all three indexes exist; if any one is missing, all three are rebuilt
    /// from units.
    /// </summary>
    void BuildDictionary() {
        if (unitIDUnits == null || hexIDUnits == null || playerIDUnits == null) {
            // make sure this.hexData is linked
            if (hexData == null) {
                hexData = TelneRenMain.Instance.Scenario.hexData;
            }
            // start
            this.unitIDUnits     = new Dictionary<int, Unit>();
            this.hexIDUnits      = new Dictionary<int, Unit>();
            this.playerIDUnits   = new Dictionary<int, SortedList<int, Unit>>();
            foreach( Unit unit in this.units) {
                if (unit.isAMech) {
                    // Mechs start hibernating when the indexes are built; UnitEnterMech wakes one.
                    unit.hibernate = true;
                }
                // Throws on a duplicate unit id, as memberList.Add below does on a duplicate
                // member id within a player.
                this.unitIDUnits.Add( unit.id, unit );
                // Units claim hexes in list order; if an earlier unit already holds any hex of
                // this footprint, this unit claims none.
                UpdateHexFootprint( unit.id, unit.hexID );

                // SortedList -> add, Child.SortedList -> add
                int playerID = unit.playerID;
                SortedList<int, Unit> memberList;
                if (!playerIDUnits.TryGetValue( playerID, out memberList )) {
                    memberList = new SortedList<int, Unit>();
                    playerIDUnits[ playerID ] = memberList;
                }
                memberList.Add( unit.memberID, unit );
            }
        }
    }

    /// <summary>
    /// Seeded once from the highest id in units, then stepped past any id already in unitIDUnits,
    /// which must be built. Example: ids {0, 3, 7} give 8 and then 9; with no units the first id is
    /// 0.
    /// </summary>
    int NextUniqueID() {
        if (this.nextUniqueID < 0) {
            foreach( Unit unit in this.units ) {
                this.nextUniqueID = Math.Max( unit.id, this.nextUniqueID );
            }
        }
        do {
            ++this.nextUniqueID;
        } while (this.unitIDUnits.ContainsKey( this.nextUniqueID ));
        return this.nextUniqueID;
    }

}
