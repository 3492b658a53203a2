/*
 * Runs an in-process game server that answers request events from the shared EventManager with
 * response events, and keeps per-quest state in dictionaries keyed by quest ID. Initialize
 * subscribes the handlers and Cleanup removes the same set. Each handler except login first checks
 * that the user ID is active and that the quest exists, then changes quest or unit state and sends
 * responses, usually wrapping the change between a StartActionResponse and a FinishActionResponse.
 * Starting encounters and ending quests are queued as BatchAction objects, and Update steps only
 * the head of that queue. Turn handling runs AI players through each quest's FSMManager until a
 * human player is reached.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Any new request type needs a line in both Initialize and Cleanup so that the two lists stay
/// mirrored.
/// </summary>
public class LocalServer
{
    /// <summary>
    /// Login hands out user IDs and logout returns them. Every handler except login uses IsActive
    /// as its gate, so requests from a user who is not logged in are dropped.
    /// </summary>
    private IDGenerator userIDs = new IDGenerator();
    /// <summary>
    /// The start handlers allocate quest IDs. The quest-success and quest-failure batches return
    /// them, but only after the quest's dictionary entries are removed.
    /// </summary>
    private IDGenerator questIDs = new IDGenerator();
    /// <summary>
    /// Holds the cloned Quest that all handlers mutate. Clients receive the unmodified original in
    /// StartQuestResponse, so server-side changes reach them only through responses.
    /// </summary>
    private Dictionary<int, Quest> activeQuests = new Dictionary<int, Quest>();
    /// <summary>
    /// Holds one FSMManager per registered quest, built from the same clone that is stored in
    /// activeQuests. OnFinishTurnRequest indexes it directly, so each quest added to activeQuests
    /// needs an entry here.
    /// </summary>
    private Dictionary<int, FSMManager> questFSMManagers = new Dictionary<int, FSMManager>();
    /// <summary>
    /// Holds at most one encounter per quest, because Dictionary.Add throws when the quest ID is
    /// already present. Each entry advances once per finished turn and is removed when it reports
    /// IsFinished.
    /// </summary>
    private Dictionary<int, Encounter> activeEncounters = new Dictionary<int, Encounter>();
    /// <summary>
    /// Works as a FIFO queue of deferred work. Update advances only the head batch, so a later
    /// batch waits until every earlier one has been removed.
    /// </summary>
    private List<BatchAction> actions = new List<BatchAction>();

    /// <summary>
    /// Registers no listeners; Initialize must be called before the server reacts to any request.
    /// </summary>
    public LocalServer() { }

    public void Initialize()
    {
        EventManager eventMgr = EventManager.Instance;

        eventMgr.AddListener<LoginRequest>(OnLoginRequest);
        eventMgr.AddListener<LogoutRequest>(OnLogoutRequest);

        eventMgr.AddListener<StartGameRequest>(OnStartGameRequest);
        eventMgr.AddListener<StartTestGameRequest>(OnStartTestGameRequest);
        eventMgr.AddListener<FinishTurnRequest>(OnFinishTurnRequest);

        eventMgr.AddListener<UnitMoveRequest>(OnUnitMoveRequest);
        eventMgr.AddListener<UnitTriggerRequest>(OnUnitTriggerRequest);
        eventMgr.AddListener<UnitAttackRequest>(OnUnitAttackRequest);

        eventMgr.AddListener<SpecialAbilityRequest>(OnSpecialAbilityRequest);

        eventMgr.AddListener<StartEncounterRequest>(OnStartEncounterRequest);
        eventMgr.AddListener<QuestSuccessRequest>(OnQuestSuccessRequest);

        eventMgr.AddListener<FinishAnimationRequest>(OnFinishAnimationRequest);
        eventMgr.AddListener<FinishDialogueRequest>(OnFinishDialogueRequest);

        eventMgr.AddListener<DamageUnitRequest>(OnDamageUnitRequest);

        eventMgr.AddListener<ExitMechRequest>(OnExitMechRequest);

        eventMgr.AddListener<IncrementSpecialAbilityChargeRequest>(OnIncrementSpecialAbilityChargeRequest);
    }

    public void Cleanup()
    {
        EventManager eventMgr = EventManager.Instance;

        eventMgr.RemoveListener<LoginRequest>(OnLoginRequest);
        eventMgr.RemoveListener<LogoutRequest>(OnLogoutRequest);

        eventMgr.RemoveListener<StartGameRequest>(OnStartGameRequest);
        eventMgr.RemoveListener<StartTestGameRequest>(OnStartTestGameRequest);
        eventMgr.RemoveListener<FinishTurnRequest>(OnFinishTurnRequest);

        eventMgr.RemoveListener<UnitMoveRequest>(OnUnitMoveRequest);
        eventMgr.RemoveListener<UnitTriggerRequest>(OnUnitTriggerRequest);
        eventMgr.RemoveListener<UnitAttackRequest>(OnUnitAttackRequest);

        eventMgr.RemoveListener<SpecialAbilityRequest>(OnSpecialAbilityRequest);

        eventMgr.RemoveListener<StartEncounterRequest>(OnStartEncounterRequest);
        eventMgr.RemoveListener<QuestSuccessRequest>(OnQuestSuccessRequest);

        eventMgr.RemoveListener<FinishAnimationRequest>(OnFinishAnimationRequest);
        eventMgr.RemoveListener<FinishDialogueRequest>(OnFinishDialogueRequest);

        eventMgr.RemoveListener<DamageUnitRequest>(OnDamageUnitRequest);

        eventMgr.RemoveListener<ExitMechRequest>(OnExitMechRequest);

        eventMgr.RemoveListener<IncrementSpecialAbilityChargeRequest>(OnIncrementSpecialAbilityChargeRequest);
    }

    /// <summary>
    /// Each call advances the first queued batch once and removes it when MoveNext returns false.
    /// The Count check keeps the code from indexing an empty list.
    /// </summary>
    public void Update()
    {
        if (actions.Count > 0 && !actions[0].MoveNext())
        {
            actions.RemoveAt(0);
        }
    }

    /// <summary>
    /// Performs no validation, so every login request gets a fresh ID from the generator. The
    /// response carries the new ID.
    /// </summary>
    private void OnLoginRequest(LoginRequest request)
    {
        int userID = userIDs.GetID();
        LoginResponse response = new LoginResponse(userID);

        EventManager.Instance.SendEvent(response);
    }

    /// <summary>
    /// Returns the ID to the generator only if it is currently active. Unknown or repeated logouts
    /// are only logged and send no response.
    /// </summary>
    private void OnLogoutRequest(LogoutRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            userIDs.PutID(userID);
            LogoutResponse response = new LogoutResponse(userID);

            EventManager.Instance.SendEvent(response);
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Loads the named scenario into a new quest and applies mode setup. It registers a clone of
    /// the quest with its own FSM manager and then starts the first turn. If no human player is
    /// found, the quest is still registered, but no turn start or HUD response is sent.
    /// </summary>
    private void OnStartGameRequest(StartGameRequest req)
    {
        int userID = req.userID;
 
        if (userIDs.IsActive(userID))
        {
            int questID = questIDs.GetID();
            // The first turn always goes to player 0, regardless of which player FindHumanPlayer
            // returns.
            int playerID = 0;
            Scenario scenario = TelneRenAsset.LoadScenario(req.mapName, req.scenarioName);

            Quest quest = new Quest(questID);
            quest.questName = "QuestName";
            quest.LoadScenario(scenario);

            // Story leaves the loaded scenario unchanged, Adventure adds the static adventure-mode
            // units, and any other mode falls through unchanged.
            switch (req.mode)
            {
                case GameMode.Story:
                    break;
                case GameMode.Adventure:
                    quest.InitAdventureMode(TelneRenMain.adventureModeUnits);
                    break;
            }
            
            // The clone becomes the live server copy. Connect and the action-point reset apply
            // only to the clone, while the original is what StartQuestResponse carries.
            Quest clone = quest.Clone();
            clone.generatorData.Connect();
            clone.ResetActionPoints(playerID);

            // The FSM entry is set with the indexer, but activeQuests.Add throws if the quest ID
            // is still registered. The ID generator must therefore never hand out an ID that has
            // not yet been returned.
            questFSMManagers[questID] = new FSMManager(clone);
            activeQuests.Add(questID, clone);

            EventManager eventMgr = EventManager.Instance;
            // This response is sent before the level-start and turn-start triggers run, so any
            // events those triggers send arrive after it.
            eventMgr.SendEvent(new StartQuestResponse(userID, quest));

            PlayerData playerData = clone.playerData;
            if (playerData != null)
            {
                Player humanPlayer = playerData.FindHumanPlayer();
                if (humanPlayer != null)
                {
                    // The level-start trigger runs before the turn-start trigger, and both run
                    // before clients are told the turn has started.
                    clone.generatorData.TriggerLevelStart(clone);
                    clone.generatorData.TriggerTurnStart(clone);
                    eventMgr.SendEvent(new StartTurnResponse(userID, questID, playerID));
                    eventMgr.SendEvent(new ShowHUDResponse(userID, questID));
                }
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Mirrors OnStartGameRequest, but takes the scenario and mode from what TelneRenMain currently
    /// has loaded. A loaded scenario takes precedence over a loaded map.
    /// </summary>
    private void OnStartTestGameRequest(StartTestGameRequest req)
    {
        int userID = req.userID;
        
        if (userIDs.IsActive(userID))
        {
            EventManager eventMgr = EventManager.Instance;

            int questID = questIDs.GetID();
            int playerID = 0;

            Quest quest = new Quest(questID);
            quest.questName = "TestQuestName";

            Map map = TelneRenMain.Instance.Map;
            Scenario scenario = TelneRenMain.Instance.Scenario;

            if (scenario != null)
            {
                quest.LoadScenario(scenario);
                switch (TelneRenMain.gameMode)
                {
                    case GameMode.Story:
                        break;
                    case GameMode.Adventure:
                        quest.InitAdventureMode(TelneRenMain.adventureModeUnits);
                        break;
                }

                Quest clone = quest.Clone();

                clone.generatorData.Connect();
                clone.ResetActionPoints(playerID);

                questFSMManagers[questID] = new FSMManager(clone);
                activeQuests.Add(questID, clone);

                eventMgr.SendEvent(new StartQuestResponse(userID, quest));

                PlayerData playerData = clone.playerData;
                if (playerData != null)
                {
                    Player humanPlayer = playerData.FindHumanPlayer();
                    if (humanPlayer != null)
                    {
                        clone.generatorData.TriggerLevelStart(clone);
                        clone.generatorData.TriggerTurnStart(clone);
                        eventMgr.SendEvent(new StartTurnResponse(userID, questID, playerID));
                        eventMgr.SendEvent(new ShowHUDResponse(userID, questID));
                    }
                }
            }
            else if (map != null)
            {
                // The map-only path sends a bare quest built from map data and registers nothing.
                // Later requests carrying this quest ID therefore find no active quest.
                quest.mapName = map.name;
                quest.hexData = map.hexData.Clone();
                quest.propData = map.propData.Clone();
                quest.lightData = map.lightData;
                eventMgr.SendEvent(new StartQuestResponse(userID, quest));
            }
            else
            {
                // Reached when neither a scenario nor a map is loaded; no response is sent.
                Debug.LogError("Can't play, no map or scenario loaded");
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Looks up the named encounter and initialises it at once, but defers Start and registration
    /// into the batch queue. An unknown user, quest or encounter name is ignored silently, with no
    /// log.
    /// </summary>
    private void OnStartEncounterRequest(StartEncounterRequest req)
    {
        int userID = req.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = req.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                Encounter encounter = quest.encounterData.GetEncounter(req.encounterName);
                if (encounter != null)
                {
                    encounter.Init(quest);

                    BatchAction batch = new BatchAction();
                    batch.Append(() =>
                        {
                            encounter.Start();
                            // Throws if this quest already has an unfinished encounter, because
                            // Dictionary.Add rejects a duplicate key.
                            activeEncounters.Add(questID, encounter);
                        }
                    );
                    actions.Add(batch);
                }
            }
        }
    }

    /// <summary>
    /// Damages the unit directly, with -1 in the argument where other call sites pass the ID of the
    /// attacking unit.
    /// </summary>
    private void OnDamageUnitRequest(DamageUnitRequest req)
    {
        int userID = req.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = req.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                Unit target = quest.unitData.GetUnitByID(req.targetID);
                if (target != null)
                {
                    quest.DamageUnit(target, req.damage, -1, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Ends the current turn, advances the quest's active encounter, and runs AI players until a
    /// human player is reached. That human then starts a turn, or the quest is queued for failure
    /// if the human has no playable units.
    /// </summary>
    private void OnFinishTurnRequest(FinishTurnRequest req)
    {
        int userID = req.userID;
        
        if (userIDs.IsActive(userID))
        {
            int questID = req.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                EventManager evtMgr = EventManager.Instance;
                evtMgr.SendEvent(new FinishTurnResponse(req.userID, req.questID, req.playerID));

                // The encounter advances once for each finished turn, before the next player is
                // chosen. A finished encounter is removed from both this server and the quest's
                // encounter data.
                if (activeEncounters.ContainsKey(questID))
                {
                    Encounter encounter = activeEncounters[questID];
                    encounter.Update();

                    if (encounter.IsFinished)
                    {
                        activeEncounters.Remove(questID);
                        quest.encounterData.RemoveEncounter(encounter.name);
                    }
                }

                // Direct indexing throws KeyNotFoundException if the quest has no FSM manager; the
                // start handlers always create one alongside activeQuests.
                FSMManager fsmMgr = questFSMManagers[questID];
                Player nextPlayer = quest.playerData.FindNextPlayer(req.playerID);

                // Non-human players are walked in FindNextPlayer order. AI players get fresh
                // action points and their FSM runs synchronously, while other types such as NPC
                // are skipped without a reset. The loop ends only on a human player, so the quest
                // must contain one. For example, if FindNextPlayer(0) gives AI player 1 and
                // FindNextPlayer(1) gives human 0, player 1 acts and then player 0 gets the turn.
                while (nextPlayer.type != Player.Type.Human)
                {
                    if (nextPlayer.type == Player.Type.AI)
                    {
                        quest.ResetActionPoints(nextPlayer.id);
                        fsmMgr.Trigger(userID, quest, nextPlayer);
                    }

                    nextPlayer = quest.playerData.FindNextPlayer(nextPlayer.id);
                }

                // The next human can differ from req.playerID when several human players exist.
                int playerID = nextPlayer.id;

                if (quest.HasPlayableUnits(playerID))
                {
                    quest.generatorData.TriggerTurnStart(quest);
                    quest.ResetActionPoints(playerID);
                    evtMgr.SendEvent(new StartTurnResponse(userID, questID, playerID));
                }
                else
                {
                    // The quest stays in activeQuests until Update runs this batch, so requests
                    // for it are still handled until then.
                    BatchAction batch = new BatchAction();
                    batch.Append(() =>
                        {
                            activeQuests.Remove(questID);
                            questFSMManagers.Remove(questID);
                            activeEncounters.Remove(questID);
                            // The quest ID goes back to the generator only after the dictionaries
                            // drop it, so a reused ID starts with no stale entries.
                            questIDs.PutID(questID);
                            evtMgr.SendEvent(new QuestFailedResponse(userID, questID));
                        }
                    );
                    actions.Add(batch);
                }
            }
            else
            {
                Debug.LogWarning("Unknown questID: " + questID);
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Sends nothing when FindPath returns null. Otherwise MoveUnit performs the move and charges
    /// action points, and the remaining points are reported afterwards. If the unit can no longer
    /// be found after the move, 0 is reported.
    /// </summary>
    private void OnUnitMoveRequest(UnitMoveRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = request.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                int unitID = request.unitID;
                int hexID = request.hexID;

                List<int> path = quest.FindPath(unitID, hexID);
                if (path != null)
                {
                    EventManager eventMgr = EventManager.Instance;

                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    MoveUnit(userID, quest, unitID, path);

                    Unit unit = quest.unitData.GetUnitByID(unitID);
                    if (unit != null)
                        eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                    else
                        eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, 0));

                }
            }
            else
            {
                Debug.LogWarning("Unknown questID: " + questID);
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Queues the same teardown as the quest-failure batch in OnFinishTurnRequest, ending with a
    /// success response instead of a failure response.
    /// </summary>
    private void OnQuestSuccessRequest(QuestSuccessRequest req)
    {
        int userID = req.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = req.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                
                BatchAction batch = new BatchAction();
                batch.Append(() =>
                    {
                        activeQuests.Remove(questID);
                        questFSMManagers.Remove(questID);
                        activeEncounters.Remove(questID);
                        questIDs.PutID(questID);

                        EventManager eventMgr = EventManager.Instance;
                        eventMgr.SendEvent(new QuestSuccessResponse(userID, questID));
                    }
                );
                actions.Add(batch);
            }
            else
            {
                Debug.LogWarning("Unknown questID: " + questID);
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Handles two cases. A unit can interact with an interactive generator on the hex after
    /// walking next to it, or a non-mech unit can step into a hibernating mech standing on the hex.
    /// In any other case nothing is sent.
    /// </summary>
    private void OnUnitTriggerRequest(UnitTriggerRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = request.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                int unitID = request.unitID;
                int hexID = request.hexID;

                // Check if hex has interactive trigger generator connected
                Unit unit = quest.unitData.GetUnitByID(unitID);
                HexGenerator generator = quest.generatorData.GetGeneratorByHexID(hexID);
                Unit mechOnHex = quest.unitData.FindUnitByHexID(hexID);

                EventManager eventMgr = EventManager.Instance;
                if (generator != null && generator.Interactive)
                {
                    // The path is found with the interaction move cost. Its last entry is the
                    // generator hex itself, which is dropped before moving so the unit stops
                    // beside the generator.
                    List<int> path = quest.FindPath(unitID, hexID, Pathfinding.MoveToInteractCost(quest, unitID, hexID));
                    if (path != null)
                    {
                        eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                        // Trace: a path of [start, generator] becomes [start], and MoveUnit then
                        // charges 1 point without moving the unit. A path of one entry skips
                        // MoveUnit and costs 1 point directly.
                        if (path.Count > 1) 
                        {
                            // Remove destination generator
                            path.RemoveAt(path.Count - 1);
                            MoveUnit(userID, quest, unitID, path);
                        }
                        else
                        {
                            unit.actionPoints--;
                        }

                        if (unit != null)
                        {
                            // Stealth is dropped unless it is locked in ability slot 0. Defensive
                            // stance is always dropped before the interaction.
                            if (unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && !IsStealthOnAndLocked(unit, 0))
                            {
                                unit.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
                                eventMgr.SendEvent(new ToggleStealthResponse(userID, questID, unitID, false));
                            }
                            if (unit.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance))
                            {
                                unit.ToggleSpecialAbility(SpecialAbility.Type.DefensiveStance);
                                eventMgr.SendEvent(new ToggleDefensiveStanceResponse(userID, questID, unitID, false));
                            }
                            eventMgr.SendEvent(new UnitTriggerResponse(userID, questID, unitID, hexID));
                            // UnitTriggerResponse is sent before the generator fires, so any
                            // responses raised by the generator's reactions come after it.
                            quest.generatorData.Trigger(generator, new ToggleSwitchTriggerEvent(unitID, unit, quest));
                        }

                        eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                    }
                }
                else if (mechOnHex != null && mechOnHex.isAMech && mechOnHex.hibernate && !unit.isAMech)
                {
                    // Drops stealth and defensive stance in the same way as the generator branch,
                    // then moves the unit toward the mech and puts it inside.
                    if (unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && !IsStealthOnAndLocked(unit, 0))
                    {
                        unit.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
                        eventMgr.SendEvent(new ToggleStealthResponse(userID, questID, unitID, false));
                    }
                    if (unit.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance))
                    {
                        unit.ToggleSpecialAbility(SpecialAbility.Type.DefensiveStance);
                        eventMgr.SendEvent(new ToggleDefensiveStanceResponse(userID, questID, unitID, false));
                    }

                    eventMgr = EventManager.Instance;
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                    // A point is charged only if MoveTowards actually changed the unit's hex. The
                    // move response is built after the move, so its first path entry is the unit's
                    // new hex.
                    int oldHexID = unit.hexID;
                    quest.MoveTowards(unitID, hexID);
                    eventMgr.SendEvent(new UnitMoveResponse(userID, quest.id, unitID, hexID, new List<int> { unit.hexID, hexID }, null, null, true));

                    if (oldHexID != unit.hexID)
                        unit.actionPoints -= 1;
                    quest.unitData.UnitEnterMech(unitID, mechOnHex.id);

                    // The mech takes over the pilot's remaining points. FinishActionResponse
                    // reports the mech's ID, so clients continue the action with the mech.
                    mechOnHex.actionPoints = unit.actionPoints;

                    eventMgr.SendEvent(new EnterMechResponse(userID, questID, unitID, mechOnHex.id));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, mechOnHex.id, mechOnHex.actionPoints));
                }
            }
            else
            {
                Debug.LogWarning("Unknown questID: " + questID);
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    /// <summary>
    /// Returns true only when stealth is active, stealthLock is set, and stealth sits at slot
    /// specialNum. For example, with locked stealth in slot 1, slot 0 gives false, so the trigger
    /// handler drops stealth, while slot 1 gives true, so OnSpecialAbilityRequest refuses to use
    /// that slot.
    /// </summary>
    private bool IsStealthOnAndLocked(Unit unit, int specialNum)
    {
        if (unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) && unit.stealthLock
            && unit.IndexOfSpecialAbility(SpecialAbility.Type.Stealth) == specialNum)
        {
            return true;
        }
        return false;
    }

    private void OnExitMechRequest(ExitMechRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = request.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                int unitID = request.unitID;

                Unit pilot = quest.unitData.GetUnitByID(unitID);
                Unit mech = quest.unitData.GetMechByUnitID(unitID);

                if (mech != null)
                {
                    // A negative result means no free hex was found around the mech.
                    int availableHex = quest.FindAvailableHex(mech.hexID);

                    // A dead mech is removed first and the pilot falls back to the mech's hex. A
                    // living mech with no free hex blocks the exit entirely, and no response is
                    // sent.
                    if (request.isMechDead)
                    {
                        quest.unitData.RemoveUnit(mech.id);
                        if (availableHex < 0) availableHex = mech.hexID;
                    }

                    if (availableHex >= 0)
                    {
                        EventManager eventMgr = EventManager.Instance;

                        if (mech.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
                        {
                            mech.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
                            eventMgr.SendEvent(new ToggleStealthResponse(userID, questID, mech.id, false));
                        }
                        eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                        // The pilot is first teleported onto the mech's hex and then moved to the
                        // free hex, so clients see it step out of the mech. The mech's hex ID and
                        // points are still read from the local reference after a dead mech has
                        // been removed.
                        quest.unitData.UnitExitMech(unitID);
                        eventMgr.SendEvent(new UnitTeleportResponse(userID, questID, unitID, mech.hexID, true));
                        
                        eventMgr.SendEvent(new ExitMechResponse(userID, questID, unitID));
                        quest.unitData.MoveUnit(unitID, availableHex);
                        eventMgr.SendEvent(new UnitMoveResponse(userID, questID, unitID, availableHex, new List<int> { mech.hexID, availableHex }, null, null, false));

                        // The pilot inherits the mech's remaining action points.
                        pilot.actionPoints = mech.actionPoints;
                        eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, pilot.actionPoints));
                    }
                }
            }
        }
    }

    private void OnUnitAttackRequest(UnitAttackRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = request.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                EventManager eventMgr = EventManager.Instance;

                int unitID = request.unitID;
                int targetID = request.targetID;
                Unit unit = quest.unitData.GetUnitByID(unitID);
                Unit target = quest.unitData.GetUnitByID(targetID);

                // Costs one action point, which is taken after AttackUnit resolves.
                eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                quest.AttackUnit(unit, target);
                unit.actionPoints -= 1;

                eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
            }
            else
            {
                Debug.LogWarning("Unknown questID: " + questID);
            }
        }
        else
        {
            Debug.LogWarning("Unknown userID: " + userID);
        }
    }

    private void OnIncrementSpecialAbilityChargeRequest(IncrementSpecialAbilityChargeRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = request.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                int specialNum = request.specialNum;
                int unitID = request.unitID;

                Unit unit = quest.unitData.GetUnitByID(unitID);
                SpecialAbility special = unit.GetSpecialAbility(specialNum);

                // Negative charges mean unlimited, so nothing changes and no response is sent.
                // Otherwise the count goes up by one, with no upper limit in this handler.
                if (special.charges < 0) return; //infinite
                special.charges++; 

                EventManager eventMgr = EventManager.Instance;
                eventMgr.SendEvent(new IncrementSpecialAbilityChargeResponse(unitID, specialNum, special.charges));
            }
        }
    }

    /// <summary>
    /// Runs a unit's special ability after spending a charge. Each ability type has its own branch,
    /// and most branches cost one action point and report the remaining charges.
    /// </summary>
    private void OnSpecialAbilityRequest(SpecialAbilityRequest request)
    {
        int userID = request.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = request.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                int specialNum = request.specialNum;
                int unitID = request.unitID;
                int requestTargetID = request.targetID;

                Unit unit = quest.unitData.GetUnitByID(unitID);

                // Blocks use of the locked stealth slot itself; abilities in other slots still
                // run.
                if (IsStealthOnAndLocked(unit, specialNum))
                {
                    return;
                }

                Unit target = quest.unitData.GetUnitByID(requestTargetID);
                SpecialAbility special = unit.GetSpecialAbility(specialNum);

                // Charge rule: a positive count is spent, zero rejects the request silently, and a
                // negative count means unlimited and stays unchanged. For example, 1 becomes 0 and
                // the ability runs, then the next request at 0 returns early. The charge is spent
                // before any branch-specific check, and a type matched by no branch still loses
                // its charge but sends nothing.
                if (special.charges > 0)
                {
                    special.charges--;
                }
                else
                {
                    if (special.charges == 0) return;
                }

                EventManager eventMgr = EventManager.Instance;

                if (special.type == SpecialAbility.Type.DashAndSmash)
                {
                    // The result is fixed before the move and written back afterwards, which
                    // overrides whatever MoveUnit charged. A dash therefore costs exactly one
                    // point: a unit with 3 points ends with 2 however far it ran. If the path
                    // check fails, the charge and the point are still spent.
                    int newAP = unit.actionPoints - 1;

                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    List<int> path = quest.FindPath(unitID, target.hexID, Pathfinding.MoveToInteractCost(quest, unitID, target.hexID));
                    // The path includes the start hex, so range 3 allows up to 4 entries. When
                    // there are more than 2 entries, dropping the target hex leaves the unit's
                    // final stop as the last entry. With 2 entries the unit is already adjacent
                    // and does not move.
                    if (path != null && path.Count <= special.range + 1)
                    {
                        int oldHexID = unit.hexID;
                        int hexID = oldHexID;
                        if (path.Count > 2)
                        {
                            // Remove adjacent hex to target
                            path.RemoveAt(path.Count - 1);
                            hexID = path[path.Count - 1];
                            List<float> speedScale = new List<float> { 1.2f, 1.5f, 2.0f };
                            MoveUnit(userID, quest, unitID, path, speedScale);
                        }

                        // Attempt attack if unit didn't kill themselves along the way
                        if (!unit.IsDead && unit.hexID == hexID)
                        {
                            // The attack happens only if the unit is alive and reached the planned
                            // hex; MoveUnit can stop early on a blocked hex. Damage is the base
                            // plus half the distance, rounded to even. For example, base 4 with
                            // distance 1 gives 4.5, which rounds to 4, and distance 3 gives 5.5,
                            // which rounds to 6.
                            int distance = quest.hexData.GetDistance(oldHexID, hexID); // To encourger charging at faster speeds!
                            int damage = (int)Math.Round(special.damage + 0.5f * distance);

                            eventMgr.SendEvent(new ScreenShakeResponse(userID, questID, new Vector3(0.5f, 0.5f, 0.5f), 0.5f, 0.7f, 0, false));
                            quest.AttackUnit(unit, target, damage, "DashAndSmash");

                            if (target.IsDead)
                            {
                                // When the target dies, each living enemy on a neighbouring hex
                                // takes half the base damage, rounded to even. For example, base 5
                                // gives 2.5, which rounds to 2.
                                int knockdownDamage = (int)Math.Round(0.5f * special.damage);
                                foreach (Hex neighbour in quest.hexData.GetNeighbours(target.hexID))
                                {
                                    Unit neighbourUnit = quest.unitData.FindUnitByHexID(neighbour.id);
                                    if (neighbourUnit != null && neighbourUnit.Living && neighbourUnit.playerID != unit.playerID)
                                        quest.DamageUnit(neighbourUnit, knockdownDamage, unitID);
                                }
                            }
                            else
                            {
                                // Stun is set to 2. The toggle event is sent only when the target
                                // was not already stunned, so clients never get a duplicate
                                // stun-on event.
                                if (target.stun == 0)
                                    eventMgr.SendEvent(new ToggleStunResponse(userID, questID, requestTargetID, true));

                                target.stun = 2;
                            }
                        }
                    }

                    // A caster that died during the dash gets no ability toggle response and has
                    // its points reported as 0.
                    if (unit.IsDead)
                    {
                        newAP = 0;
                    }
                    else
                    {
                        eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                        unit.actionPoints = newAP;
                    }

                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, newAP));
                }
                else if (special.type == SpecialAbility.Type.DoomSpin)
                {
                    // Targets the requested unit first, without any range or line-of-sight check.
                    // It then adds every other living unit owned by an AI or NPC player within the
                    // hexagon of radius range that the caster can see, and each target found is
                    // damaged once.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    List<Hex> hexes = quest.hexData.GetHexesInHexagon(unit.hexID, special.range);

                    List<int> targetList = new List<int>(hexes.Count - 1);
                    targetList.Add(requestTargetID);

                    // Collect visible living AI and NPC units in range
                    foreach (Hex hex in hexes)
                    {
                        if (quest.hexData.CheckLineOfSight(unit.hexID, hex.id))
                        {
                            Unit unitOnHex = quest.unitData.FindUnitByHexID(hex.id);
                            if (unitOnHex != null && unitOnHex.id != requestTargetID && unitOnHex.Living)
                            {
                                Player player = quest.playerData.GetPlayerByID(unitOnHex.playerID);
                                if (player.type == Player.Type.AI || player.type == Player.Type.NPC)
                                {
                                    targetList.Add(unitOnHex.id);
                                }
                            }
                        }
                    }

                    eventMgr.SendEvent(new DoomSpinResponse(userID, questID, unitID, targetList));

                    foreach (int targetID in targetList)
                    {
                        Unit spinTarget = quest.unitData.GetUnitByID(targetID);

                        // The requested target ID might not match any unit, so every lookup is
                        // null-checked before damage is applied.
                        if (spinTarget != null)
                            quest.DamageUnit(spinTarget, special.damage, unit.id, true);
                    }

                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.Tamper)
                {
                    // Transfers the target to the caster's player and refills the target's points
                    // to its per-turn amount. The caster pays one point.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                    quest.unitData.UpdateUnitPlayerID(target.id, unit.playerID);
                    target.actionPoints = target.actionPointsPerTurn;
                    unit.actionPoints -= 1;

                    target.actionPoints = target.actionPointsPerTurn;

                    quest.AttackHex(unit, quest.hexData.GetHex(target.hexID), "Tamper");

                    eventMgr.SendEvent(new ChangeOwnerResponse(userID, questID, requestTargetID, unit.playerID));
                    eventMgr.SendEvent(new UnitActionPointUpdateResponse(userID, questID, requestTargetID, target.actionPoints));
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.Repair)
                {
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                    // Heals a percentage of max health taken from special.damage, capped at the
                    // missing health. For example, max 10, health 7 and 50 percent give round(5) =
                    // 5, which is capped at 3, for a final health of 10; max 5 at 50 percent gives
                    // 2.5, which rounds to 2.
                    quest.AttackHex(unit, quest.hexData.GetHex(target.hexID), "Repair");

                    float healFraction = special.damage / 100f;
                    int healAmount = Math.Min(target.maxHealth - target.health, (int)Math.Round(target.maxHealth * healFraction));
                    target.health += healAmount;

                    unit.actionPoints -= 1;

                    eventMgr.SendEvent(new HealUnitResponse(userID, questID, requestTargetID, target.health));
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.Heal)
                {
                    // Applies the same healing rule as Repair, with a different effect name.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                    quest.AttackHex(unit, quest.hexData.GetHex(target.hexID), "Heal");

                    float healFraction = special.damage / 100f;
                    int healAmount = Math.Min(target.maxHealth - target.health, (int)Math.Round(target.maxHealth * healFraction));
                    target.health += healAmount;

                    unit.actionPoints -= 1;

                    eventMgr.SendEvent(new HealUnitResponse(userID, questID, requestTargetID, target.health));
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type ==  SpecialAbility.Type.Stealth)
                {
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                    // A point is charged only when the toggle returns true and the unit is not
                    // stealth-locked; the charge was already spent at the top of the handler
                    // either way. The response reports whether stealth is now active.
                    if (unit.ToggleSpecialAbility(SpecialAbility.Type.Stealth))
                    {
                        if (!quest.unitData.GetUnitByID(unitID).stealthLock)
                            unit.actionPoints -= 1;
                    }
                    eventMgr.SendEvent(new ToggleStealthResponse(userID, questID, unitID, unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth)));

                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.DefensiveStance)
                {
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));

                    // Charges a point only when the toggle returns true, then reports the stance's
                    // current state.
                    if (unit.ToggleSpecialAbility(SpecialAbility.Type.DefensiveStance))
                    {
                        unit.actionPoints -= 1;
                    }
                    eventMgr.SendEvent(new ToggleDefensiveStanceResponse(userID, questID, unitID, unit.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance)));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.ShieldBash)
                {
                    // Uses the same stun rule as the dash: a surviving target gets stun 2, and the
                    // event is sent only when the target's stun was 0. Unlike the other attack
                    // branches, this one sends no StartActionResponse.
                    quest.AttackUnit(unit, target, special.damage, "ShieldBash");
                    
                    if (!target.IsDead)
                    {
                        if (target.stun == 0)
                            eventMgr.SendEvent(new ToggleStunResponse(userID, questID, requestTargetID, true));

                        target.stun = 2;
                    }

                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.LongShot)
                {
                    // A plain attack with the ability's damage, costing one point.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    quest.AttackUnit(unit, target, special.damage, "LongShot");
                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.RocketLaunch)
                {
                    // A plain attack with the ability's damage, costing one point.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    quest.AttackUnit(unit, target, special.damage, "RocketLaunch");
                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.BazookaLaunch)
                {
                    // After the main hit, splash damage goes to living enemy neighbours of the
                    // target that lie farther from the caster than the target does, behind it
                    // along the shot.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    quest.AttackUnit(unit, target, special.damage, "BazookaLaunch");

                    float farthestNeighbourDistance = 0f;
                    float distance = quest.hexData.GetAbstractDistance(unit.hexID, target.hexID);
                    int splashTargetID = -1;
                    int tiedSplashTargetID = -1;
                    foreach (Hex neighbour in quest.hexData.GetNeighbours(target.hexID))
                    {
                        Unit neighbourUnit = quest.unitData.FindUnitByHexID(neighbour.id);
                        if (neighbourUnit != null && neighbourUnit.Living && neighbourUnit.playerID != unit.playerID)
                        {
                            float neighbourDistance = quest.hexData.GetAbstractDistance(unit.hexID, neighbour.id);
                            // Keeps the farthest qualifying neighbour, plus one tied neighbour
                            // within AlmostEqual of that distance. For example, with the target at
                            // 3.0 and neighbours at 3.5, 3.5 and 2.5, the first becomes the splash
                            // target, the second becomes the tied target, and the third is
                            // excluded. A later, farther neighbour clears the tie.
                            if (neighbourDistance > distance)
                            {
                                if (neighbourDistance.AlmostEqual(farthestNeighbourDistance))
                                {
                                    tiedSplashTargetID = neighbourUnit.id;
                                }
                                else if (neighbourDistance > farthestNeighbourDistance)
                                {
                                    splashTargetID = neighbourUnit.id;
                                    tiedSplashTargetID = -1;
                                    farthestNeighbourDistance = neighbourDistance;
                                }
                            }
                        }
                    }

                    // Integer division gives half damage rounded down, for example 7 gives 3.
                    int splashDamage = special.damage / 2;
                    if (splashTargetID >= 0)
                    {
                        // pushed
                        Unit targetUnit = quest.unitData.GetUnitByID(splashTargetID);
                        if (targetUnit != null)
                            quest.DamageUnit(targetUnit, splashDamage, unitID);
                    }
                    if (tiedSplashTargetID >= 0)
                    {
                        Unit targetUnit2 = quest.unitData.GetUnitByID(tiedSplashTargetID);
                        if (targetUnit2 != null)
                            quest.DamageUnit(targetUnit2, splashDamage, unitID);
                    }

                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.SmokeGrenade)
                {
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    quest.AttackUnit(unit, target, special.damage, "SmokeGrenade");

                    // Reuses the generator on the target hex or adds a new one. Repeated grenades
                    // on the same hex attach another condition and reaction each time.
                    HexGenerator generator = quest.generatorData.GetGeneratorByHexID(target.hexID);
                    if (generator == null)
                    {
                        generator = new HexGenerator();
                        generator.hexID = target.hexID;
                        quest.generatorData.AddGenerator(generator);
                    }
                    // The generator is disconnected while the condition and the reaction are
                    // attached under a shared connection name. It is then reconnected and fired
                    // with that name, so the smoke cloud of range 2 starts immediately.
                    quest.generatorData.Disconnect(generator);

                    string explode = "__SYSTEM_SmokeGrenade";
                    SystemCondition condition = SystemCondition.Create();
                    condition.connections.Add(explode);
                    generator.AddCondition(condition);

                    SmokeCloudReaction reaction = SmokeCloudReaction.Create();
                    reaction.range = 2;
                    reaction.connections.Add(explode);
                    generator.AddReaction(reaction);

                    quest.generatorData.Connect(generator);
                    quest.generatorData.Trigger(generator, new SystemTriggerEvent(quest), explode);

                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
                else if (special.type == SpecialAbility.Type.Decoy)
                {
                    // Here requestTargetID is used as a hex ID for both the effect and the spawn.
                    // The decoy's health and max health come from the ability's damage value, and
                    // it joins the caster's player.
                    eventMgr.SendEvent(new StartActionResponse(userID, questID, unitID));
                    quest.AttackHex(unit, quest.hexData.GetHex(requestTargetID), "DeployDecoy");
                    Unit spawnUnit = new Unit();
                    spawnUnit.health = special.damage;
                    spawnUnit.maxHealth = special.damage;
                    spawnUnit.aiPriority = 1;
                    spawnUnit.playerID = unit.playerID;
                    spawnUnit.resourcePath = "Characters/TelneRen/Weapons/Grenades/mm_unit_GrenaderA01Gun02";
                    Unit createdUnit = quest.CreateUnit(requestTargetID, spawnUnit);
                    unit.actionPoints -= 1;
                    eventMgr.SendEvent(new SpawnUnitResponse(userID, questID, requestTargetID, requestTargetID, createdUnit, true, true));
                    eventMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, questID, unitID, specialNum, special.charges, false));
                    eventMgr.SendEvent(new FinishActionResponse(userID, questID, unitID, unit.actionPoints));
                }
            }
        }
    }

    private void OnFinishAnimationRequest(FinishAnimationRequest req)
    {
        int userID = req.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = req.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                // Sends the finished animation only to generators attached to that unit.
                quest.generatorData.TriggerOnUnit(req.unitID, new UnitFinishAnimationTriggerEvent(quest, req.anim));
            }
        }
    }

    private void OnFinishDialogueRequest(FinishDialogueRequest req)
    {
        int userID = req.userID;

        if (userIDs.IsActive(userID))
        {
            int questID = req.questID;

            Quest quest = null;
            if (activeQuests.TryGetValue(questID, out quest))
            {
                // Every generator in the quest receives its own dialogue-finished event, whatever
                // the sequence name.
                foreach (Generator gen in quest.generatorData.AllGenerators())
                {
                    quest.generatorData.Trigger(gen, new FinishDialogueTriggerEvent(quest, req.sequenceName));
                }
            }
        }
    }

    /// <summary>
    /// Walks a path whose first entry is the unit's current hex, which is never checked. Hexes are
    /// batched into move responses, and the batch is flushed at each hex that has a generator so
    /// that hex's leave and enter triggers fire in order. The unit stops on the previous hex at a
    /// blocking hex, and the move ends if the unit dies. Callers such as the dash can override the
    /// action points charged here.
    /// </summary>
    private void MoveUnit(int userID, Quest quest, int unitID, List<int> path, List<float> speedScale = null)
    {
        // Assuming path is valid

        Unit unit = quest.unitData.GetUnitByID(unitID);
        EventManager eventMgr = EventManager.Instance;
        int playerID = unit.playerID;

        // Holds the index of the last generator hex that was flushed. If it still equals the last
        // index after the loop, the full move has already been sent.
        int lastSentIndex = 0;

        // An active stealth ability replaces moveRange as the distance that costs only 1 point.
        int range;
        SpecialAbility stealth = unit.GetSpecialAbility(SpecialAbility.Type.Stealth);
        if (stealth != null && stealth.active)
        {
            range = stealth.range;
        }
        else
        {
            range = unit.moveRange;
        }

        List<int> unsentPath = new List<int>(path.Count);
        for (int i = 0; i < path.Count; i++)
        {
            if (i > 0)
            {
                Hex hex = quest.hexData.GetHex(path[i]);

                // Check if hex is not traversable
                if (!hex.traversable)
                {
                    // When blocked at step i, the unit stays on path[i - 1] and pays 2 points if i
                    // is at least range, otherwise 1. For example, with range 3, a block at i = 3
                    // costs 2 points and leaves the unit on path[2].
                    int apDeduction = (i >= range) ? 2 : 1;
                    unit.actionPoints -= apDeduction; 
                    quest.unitData.MoveUnit(unitID, path[i - 1]);
                    eventMgr.SendEvent(new UnitMoveResponse(userID, quest.id, unitID, path[i - 1], unsentPath, null, speedScale));
                    return;
                }

                // Check if hex is occupied
                Unit otherUnit = quest.unitData.FindUnitByHexID(path[i]);
                if (otherUnit != null)
                {
                    // Check if the player ID matches
                    if (otherUnit.playerID != playerID)
                    {
                        // An enemy unit on the hex blocks the move in the same way as an
                        // untraversable hex, with the same point cost.
                        int apDeduction = (i >= range) ? 2 : 1;
                        unit.actionPoints -= apDeduction;
                        quest.unitData.MoveUnit(unitID, path[i - 1]);
                        eventMgr.SendEvent(new UnitMoveResponse(userID, quest.id, unitID, path[i - 1], unsentPath, null, speedScale));
                        return; // Can't pass through
                    }

                    // Friendly units can be passed through, but not at the end of the path
                    if (i == path.Count - 1)
                    {
                        // Returns without charging points and without sending the batched hexes,
                        // so the unit stays wherever the last generator flush left it.
                        return;  // Still can't stop on the same hex
                    }
                }
            }

            // Check if there's a generator with a trigger at this hex
            HexGenerator generator = quest.generatorData.GetGeneratorByHexID(path[i]);
            if (generator != null)
            {
                // First, add the position to current movement and send the batch
                unsentPath.Add(path[i]);
                // At i = 0 the start hex only seeds the batch. At later generator hexes the unit
                // is moved there and the batch is sent, and the copy keeps the response
                // independent of later edits to the list.
                if (i != 0)
                {
                    int currHexID = path[i];
                    quest.unitData.MoveUnit(unitID, currHexID);
                    eventMgr.SendEvent(new UnitMoveResponse(userID, quest.id, unitID, currHexID, new List<int>(unsentPath), null, speedScale));
                    // Keeps the current hex as the first entry of the next segment, so every sent
                    // path is continuous.
                    unsentPath.RemoveRange(0, unsentPath.Count - 1);
                }

                // Next, trigger the leave and enter hex events
                if (i != path.Count - 1)
                    quest.generatorData.Trigger(generator, new LeaveHexTriggerEvent(quest, unit));
                // Leave fires at every generator hex except the last, including the start hex, and
                // enter fires at every generator hex except the start. The death check after the
                // two triggers ends the move early.
                if (i != 0)
                    quest.generatorData.Trigger(generator, new EnterHexTriggerEvent(quest, unit));

                // Here, the death of a unit is evaluated after an enter hex trigger
                // i.e. any reaction to a landmine triggers after a unit has entered the hex with the
                // landmine
                if (unit.IsDead)
                {
                    return;
                }

                lastSentIndex = i;
            } // Otherwise, batch send the remaining path of the move at the end, if any
            else
            {
                // Hexes without a generator are held back until the next flush or the end of the
                // path.
                unsentPath.Add(path[i]);
            }
        }

        // Check if there's a remainder to be sent
        if (lastSentIndex != path.Count - 1)
        {
            // Trace with range 3 and no generators: a path of 5 entries takes 4 steps, and 4 > 3,
            // so it costs 2 points. A path of 4 entries takes 3 steps and costs 1 point. A path of
            // only the start hex still costs 1 point.
            int endHexID = path[path.Count - 1];
            quest.unitData.MoveUnit(unitID, endHexID);

            int apDeduction = (path.Count - 1 > range) ? 2 : 1;
            unit.actionPoints -= apDeduction;

            eventMgr.SendEvent(new UnitMoveResponse(userID, quest.id, unitID, endHexID, new List<int>(unsentPath), null, speedScale));
            unsentPath.RemoveRange(0, unsentPath.Count - 1); // Leaves the last item remaining
        }
        else
        {
            // Reached only when the last hex of the path had a generator, so the move was already
            // sent hex by hex. The index of that last hex is the number of steps taken, so the cost
            // follows the same rule as the remainder branch above.
            int apDeduction = (lastSentIndex > range) ? 2 : 1;
            unit.actionPoints -= apDeduction;
        }
    }
}
