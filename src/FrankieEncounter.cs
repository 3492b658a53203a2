/*
 * Scripted boss behaviour that takes one unit off the generic FSM and runs its own turn loop over
 * four states. Each Update refills the unit's action points and dispatches to search, pursuit, gas
 * attack or bull rush until the points are gone. Before calling quest.MoveTowards, the handlers
 * tune the unit's moveRange and pathingQuality. A BreakStealthResponse listener is added in Start
 * and removed once the unit dies; it records whether stealth broke so the end of the next bull
 * rush can report it.
 */
using System.Collections.Generic;
 
using UnityEngine;

public sealed class FrankieEncounter : Encounter {
    private enum State { Search, Pursuit, BullRush, GasAttack }

    const int PATH_QUALITY_ON = 100;
    const int PATH_QUALITY_RUSH = 1;
    const int PATH_QUALITY_GAS_ATTACK = 10;
    const int PATH_QUALITY_OFF = -1;

    const int SEARCH_MOVE_RANGE = 12;
    const int PURSUIT_MOVE_RANGE = 3;
    const int GAS_ATTACK_MOVE_RANGE = 15;
    const int RUSH_MOVE_RANGE = 20;

    /// <summary>
    /// Set before Start; the unit on this hex becomes the encounter's unit.
    /// </summary>
    public int frankieHexID = -1;
    /// <summary>
    /// Only the first three entries are visited as search waypoints.
    /// </summary>
    public List<int> searchHexIDs = new List<int>{ -1, -1, -1, -1, -1, -1 };

    private Unit frankie = null;
    private Unit target = null;
    /// <summary>
    /// The hex where the target was last seen, kept so the bull rush has a direction once the
    /// target goes stealthed.
    /// </summary>
    private int lastTargetHexID = -1;

    private bool brokeStealth = false;

    private State state = State.Search;

    private UnitData unitData;
    private PlayerData playerData;
    private HexData hexData;
    private GeneratorData generatorData;

    /// <summary>
    /// -1 means the waypoints must be shuffled before the next search round, 0 to 2 index the next
    /// waypoint, and 3 ends the round.
    /// </summary>
    private int nextSearchIndex = -1;

    public static FrankieEncounter Create() {
        return ScriptableObject.CreateInstance<FrankieEncounter>();
    }

    public override void Start() {
        unitData = quest.unitData;
        playerData = quest.playerData;
        hexData = quest.hexData;
        generatorData = quest.generatorData;

        state = State.Search;

        frankie = unitData.FindUnitByHexID(frankieHexID);
        frankie.fsmEnabled = false; // prevent FSM from touching Frankie

        EventManager.Instance.AddListener<BreakStealthResponse>(OnBreakStealth);
    }

    public override void Update() {
        if(frankie.IsDead) {
            IsFinished = true;
            EventManager.Instance.RemoveListener<BreakStealthResponse>(OnBreakStealth);
            return;
        }

        // Action points are refilled each turn, and the loop runs until a state handler brings
        // them to zero or below.
        frankie.actionPoints = frankie.actionPointsPerTurn;
        while(frankie.actionPoints > 0) {
            switch(state) {
                case State.Search:
                    SearchForTarget();
                    break;
                case State.Pursuit:
                    PursueTarget();
                    break;
                case State.GasAttack:
                    DoGasAttack();
                    break;
                case State.BullRush:
                    DoBullRush();
                    break;
                default:
                    break;
            }
        }
    }

    private void OnBreakStealth(BreakStealthResponse resp) {
        // Only stealth breaks by this encounter's own unit are recorded.
        if(resp.unitID == frankie.id) {
            brokeStealth = true;
        }
    }

    private void SearchForTarget() {
        EventManager em = EventManager.Instance;

        frankie.moveRange = SEARCH_MOVE_RANGE;
        // Pathing is off for the search phase; each branch below sets its own value before moving.
        frankie.pathingQuality = PATH_QUALITY_OFF;

        // find visible targets
        List<Unit> possibleTargets = quest.FindUnitsByType(Player.Type.Human);
        List<Unit> lastKnownTargetSeen = new List<Unit>(possibleTargets.Count);

        foreach(Unit u in possibleTargets) {
            int distance = hexData.GetDistance(frankie.hexID, u.hexID);
            bool lineOfSight = hexData.CheckLineOfSight(frankie.hexID, u.hexID);
            // A human counts as seen only with line of sight, no active stealth and a distance
            // within visibleRange.
            if(lineOfSight && !u.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && distance <= frankie.visibleRange) {
                lastKnownTargetSeen.Add(u);
            }
        }
        
        // try to find a visible target we can pursue
        foreach(Unit v in lastKnownTargetSeen) {
            List<int> path = quest.FindPath(
                frankie.id, 
                v.hexID, 
                Pathfinding.PursuitCost(quest, frankie.id, v.hexID),
                hexData.GetNeighbours
            );
            // A path of one node is treated as unreachable. The first seen human with a longer
            // path becomes the pursuit target, and spotting it costs one action point.
            if(path != null && path.Count > 1) {
                em.SendEvent(new SendMessageResponse(0, quest.id, frankie.id, "Enrage", hexData.GetHexPosition(v.hexID), true, "FrankieBehaviour"));

                target = v;
                lastTargetHexID = v.hexID;
                frankie.actionPoints--;

                state = State.Pursuit;
                return;
            }
        }

        // noone can be pursued but someone has been spotted, begin gas attack
        if(lastKnownTargetSeen.Count > 0) {
            frankie.pathingQuality = PATH_QUALITY_GAS_ATTACK;
            frankie.moveRange = GAS_ATTACK_MOVE_RANGE;

            // When nobody is reachable, the first seen human is gas-attacked. The point is spent
            // only if the move succeeds, but the state switches either way.
            target = lastKnownTargetSeen[0];
            if(quest.MoveTowards(frankie.id, target.hexID)) {
                frankie.actionPoints--;
            }
            
            state = State.GasAttack;
        } else {
            frankie.pathingQuality = PATH_QUALITY_ON;

            // A search round from -1 shuffles the list and sets the index to 0, then runs to
            // waypoints 0, 1 and 2. This branch spends no points, so at index 3 the turn is ended
            // and the index is reset to -1 for the next round.
            if(nextSearchIndex < 3 && nextSearchIndex >= 0) {
                quest.MoveTowards(frankie.id, searchHexIDs[nextSearchIndex++], "Run", new List<float>{1.5f});
            } else if(nextSearchIndex >= 3) {
                frankie.actionPoints -= frankie.actionPointsPerTurn; // stop
                nextSearchIndex = -1;
            } else {
                searchHexIDs.Shuffle(3);
                nextSearchIndex = 0;
            }
        }
    }

    private void PursueTarget() {
        frankie.moveRange = PURSUIT_MOVE_RANGE;

        // target is dead
        if(target.IsDead) {
            state = State.Search;
            return;
        }

        // target is stealthed
        if(target.IsSpecialAbilityActive(SpecialAbility.Type.Stealth)) {
            // A stealthed target cannot be chased directly, so the unit charges toward
            // lastTargetHexID instead.
            state = State.BullRush;
            return;
        }

        // Recorded only while the target is visible, so the bull rush aims at the last hex where
        // the target was seen.
        lastTargetHexID = target.hexID;

        // In range, the unit makes a melee hit for its own damage and spends one point.
        if(hexData.GetDistance(frankie.hexID, target.hexID) <= frankie.attackRange) {
            quest.AttackUnit(frankie, target, frankie.damage, "MeleeAttack");
            frankie.actionPoints -= 1;
        } else {
            frankie.pathingQuality = PATH_QUALITY_OFF;

            // The plain move is tried first. If it fails, the move is retried with gas-attack
            // pathing and range, and the state becomes GasAttack whether or not the retry
            // succeeds.
            if(quest.MoveTowards(frankie.id, target.hexID)) {
                frankie.actionPoints -= 1;
            } else {
                frankie.pathingQuality = PATH_QUALITY_GAS_ATTACK;
                frankie.moveRange = GAS_ATTACK_MOVE_RANGE;

                if(quest.MoveTowards(frankie.id, target.hexID)) {
                    frankie.actionPoints -= 1;
                }

                state = State.GasAttack;
            }
        }
    }

    private void DoGasAttack() {
        if(target.IsDead) {
            state = State.Search;
            return;
        }

        // The gas attack itself deals 0 damage; the harm comes from the poison cloud fired on the
        // target.
        quest.AttackUnit(frankie, target, 0, "GasAttack");
        FirePoisonCloudGenerator(target);

        // A gas attack ends the turn, and the next turn resumes pursuit.
        frankie.actionPoints -= frankie.actionPointsPerTurn;
        state = State.Pursuit;
    }

    private void DoBullRush() {
        frankie.moveRange = RUSH_MOVE_RANGE;

        // With no last seen hex, the rush is skipped, but the turn still ends and search resumes.
        if(lastTargetHexID >= 0) {
            EventManager em = EventManager.Instance;
            Vector2 frankiePos = hexData.GetHexLocation(frankie.hexID);
            Vector2 lastTargetPos = hexData.GetHexLocation(lastTargetHexID);
            // The end point lies moveRange hexes along the line to the last seen hex, measured in
            // world units. For example, moveRange 20 and hexScale 2 give a point 40 units away,
            // which may lie past that hex.
            Vector2 endPos = frankiePos + (lastTargetPos - frankiePos).normalized * frankie.moveRange * hexData.hexScale;

            Hex endHex = hexData.FindHex(endPos);
            if(endHex != null) {
                em.SendEvent(new SendMessageResponse(0, quest.id, frankie.id, "StartBullRush", hexData.GetHexPosition(endHex), true, "FrankieBehaviour"));

                frankie.pathingQuality = PATH_QUALITY_RUSH;
                // The path is computed before the move so that its nodes can be checked for units
                // to ram afterwards.
                List<int> path = quest.FindPath(frankie.id, endHex.id, Pathfinding.PursuitCost(quest, frankie.id, endHex.id), hexData.GetNeighbours);
                quest.MoveTowards(frankie.id, endHex.id, "Run", new List<float>{2.0f});

                // Reports whether stealth broke since the last rush, then clears the flag for the
                // next one.
                em.SendEvent(new SendMessageResponse(0, quest.id, frankie.id, "StopBullRush", brokeStealth, true, "FrankieBehaviour"));
                brokeStealth = false;

                // try to ram into targets along the path
                Unit rammedUnit = null;
                if(path != null) {
                    foreach(int pathNode in path) {
                        // For each path node, hexes in the footprint-sized hexagon around it are
                        // checked if they lie exactly footprintSize + 1 from the unit's current
                        // hex. The first living unit of a non-AI player found this way is
                        // destroyed.
                        foreach(Hex hex in hexData.GetHexesInHexagon(pathNode, frankie.footprintSize)) {
                            if(hexData.GetDistance(hex.id, frankie.hexID) == frankie.footprintSize + 1) {
                                Unit checkUnit = unitData.FindUnitByHexID(hex.id);
                                if(checkUnit != null && checkUnit.Living && playerData.GetPlayerByID(checkUnit.playerID).type != Player.Type.AI) {
                                    rammedUnit = checkUnit;
                                    break;
                                }
                            }
                        }
                        
                        if(rammedUnit != null) {
                            break;
                        }
                    }
                }
                
                if(rammedUnit != null) {
                    quest.DestroyUnit(rammedUnit, -1);
                }
            }
        }

        frankie.actionPoints -= frankie.actionPointsPerTurn;
        state = State.Search;
    }

    private void FirePoisonCloudGenerator(Unit unit) {
        // One generator per target unit is reused across gas attacks and is created on the first
        // one.
        UnitGenerator generator = generatorData.GetGeneratorByUnitID(unit.id);
        if(generator == null) {
            generator = new UnitGenerator();
            generator.unitID = unit.id;

            generatorData.AddGenerator(generator, false);
        }

        generatorData.Disconnect(generator); // disconnect, so we can trigger the reaction
        
        string connName = ConnectionName(unit.id);

        // The cloud reaction is found by this unit's connection name. It is created once with
        // fixed settings: strength 4, range 4, player units only, auto reset.
        PoisonCloudReaction cloud = generator.GetReaction(connName) as PoisonCloudReaction;
        if(cloud == null) {
            cloud = PoisonCloudReaction.Create();
            cloud.autoReset = true;
            cloud.maxStrength = 4;
            cloud.range = 4;
            cloud.affectPlayerUnitsOnly = true;
            cloud.connections.Add(connName);

            generator.AddReaction(cloud);
        }

        generatorData.Connect(generator);

        // Triggering after reconnecting fires the cloud at once through the same connection name
        // it listens on.
        cloud.OnConnection(connName, new SystemTriggerEvent(quest));
    }

    /// <summary>
    /// The name is built from the unit id, so each targeted unit gets its own connection.
    /// </summary>
    private string ConnectionName(int unitID) {
        return "__SYSTEM_Frankenbug_" + unitID;
    }
}
