/*
 * Turns incoming response events into ordered game-state changes and display events for a
 * turn-based hex quest, and turns mouse and GUI input into requests. Initialize subscribes one
 * handler per event type on the EventManager singleton, and Cleanup unsubscribes the same
 * delegates. Start then sends the login request that leads to quest and turn setup. Most handlers
 * do not act at once: they append a BatchAction to the actions list, and Update advances only the
 * first batch on each call, so effects play in the order they arrived. A numBlocks counter, raised
 * and lowered by block and unblock events, lets turn-start and action-finish batches hold the
 * whole queue until outside work ends, while activeUnit, activePlayer and activeSpecialAbility
 * hold the current selection and targeting mode shared by input handlers and queued steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEngine
{
    /// <summary>
    /// Set only by OnStartQuestResponse; nearly every handler dereferences it, so responses other
    /// than login and logout are expected only after a quest has started.
    /// </summary>
    private Quest quest;
    /// <summary>
    /// Set at the start of each turn from the response's player ID and cleared to null by
    /// OnFinishTurnResponse; queued steps use its id to find the next unit and to finish the turn.
    /// </summary>
    private Player activePlayer;
    /// <summary>
    /// The currently selected unit that mouse clicks act for; null means no selection, and then
    /// OnMouseInput sends nothing at all.
    /// </summary>
    private Unit activeUnit;
    /// <summary>
    /// Remembered from the last finished action and never cleared by the turn end, so the next
    /// turn's FindNextUnit can continue from it instead of starting over.
    /// </summary>
    private Unit lastActiveUnit;
    /// <summary>
    /// Count of outstanding blocks; WaitActionFinish holds while it is above zero, so every block
    /// event needs a matching unblock event or queued turn and action steps never resume.
    /// </summary>
    private int numBlocks;
    /// <summary>
    /// -1 until a login response arrives and again after logout; it is copied into every outgoing
    /// request.
    /// </summary>
    private int userID = -1;
    /// <summary>
    /// FIFO queue of pending batches; Update only ever advances index 0, so a later batch never
    /// runs before an earlier one has finished.
    /// </summary>
    private List<BatchAction> actions = new List<BatchAction>();

    /// <summary>
    /// Slot index of the special ability armed for targeting, or -1 when none is armed; clicks on
    /// trigger or attack hexes use it in place of the plain action.
    /// </summary>
    private int activeSpecialAbility = -1;

    /// <summary>
    /// Does no setup; listeners are registered by Initialize and the login begins with Start.
    /// </summary>
    public GameEngine() {
    }
    
    /// <summary>
    /// Must run before Start, otherwise the LoginResponse and every later response would reach no
    /// handler. Each AddListener here is matched by a RemoveListener with the same method group in
    /// Cleanup.
    /// </summary>
    public void Initialize()
    {
        EventManager evtMgr = EventManager.Instance;
        
        evtMgr.AddListener<ClickUnitFromGUIEvent>(OnClickUnitFromGUI);
        evtMgr.AddListener<ClickSpecialAbilityEvent>(OnClickSpecialAbility);
        evtMgr.AddListener<FinishAnimationEvent>(OnFinishAnimation);
        evtMgr.AddListener<FinishDialogueEvent>(OnFinishDialogue);
        evtMgr.AddListener<BlockActionFinishEvent>(OnBlockActionFinish);
        evtMgr.AddListener<UnblockActionFinishEvent>(OnUnblockActionFinish);
        evtMgr.AddListener<MouseInputEvent>(OnMouseInput);
        
        evtMgr.AddListener<LoginResponse>(OnLoginResponse);
        evtMgr.AddListener<LogoutResponse>(OnLogoutResponse);
        evtMgr.AddListener<StartQuestResponse>(OnStartQuestResponse);
        evtMgr.AddListener<StartTurnResponse>(OnStartTurnResponse);
        evtMgr.AddListener<FinishTurnResponse>(OnFinishTurnResponse);
        evtMgr.AddListener<StartActionResponse>(OnStartActionResponse);
        evtMgr.AddListener<FinishActionResponse>(OnFinishActionResponse);
        evtMgr.AddListener<UnitMoveResponse>(OnUnitMoveResponse);
        evtMgr.AddListener<UnitTeleportResponse>(OnUnitTeleportResponse);
        evtMgr.AddListener<UnitTriggerResponse>(OnUnitTriggerResponse);
        evtMgr.AddListener<UnitAttackResponse>(OnUnitAttackResponse);
        evtMgr.AddListener<HexAttackResponse>(OnHexAttackResponse);
        evtMgr.AddListener<SpawnUnitResponse>(OnSpawnUnitResponse);
        evtMgr.AddListener<HealUnitResponse>(OnHealUnitResponse);
        evtMgr.AddListener<DamageUnitResponse>(OnDamageUnitResponse);
        evtMgr.AddListener<DestroyUnitResponse>(OnDestroyUnitResponse);
        evtMgr.AddListener<PlayAnimationResponse>(OnPlayAnimationResponse);
        evtMgr.AddListener<HexPlaySoundResponse>(OnHexPlaySoundResponse);
        evtMgr.AddListener<UnitPlaySoundResponse>(OnUnitPlaySoundResponse);
        evtMgr.AddListener<MusicEventResponse>(OnMusicEventResponse);
        evtMgr.AddListener<ChangeOwnerResponse>(OnChangeOwnerResponse);
        evtMgr.AddListener<EnableResponse>(OnEnableResponse);
        evtMgr.AddListener<DisableResponse>(OnDisableResponse);
        evtMgr.AddListener<WakeupResponse>(OnWakeupResponse);
        evtMgr.AddListener<MedalResponse>(OnMedalResponse);
        evtMgr.AddListener<DialogResponse>(OnDialogResponse);
        evtMgr.AddListener<TraverseResponse>(OnTraverseResponse);
        evtMgr.AddListener<LineOfSightResponse>(OnLineOfSightResponse);
        evtMgr.AddListener<QuestSuccessResponse>(OnQuestSuccessResponse);
        evtMgr.AddListener<QuestFailedResponse>(OnQuestFailedResponse);
        evtMgr.AddListener<DoomSpinResponse>(OnDoomSpinResponse);
        evtMgr.AddListener<ScreenShakeResponse>(OnScreenShakeResponse);
        evtMgr.AddListener<ToggleStealthResponse>(OnToggleStealthResponse);
        evtMgr.AddListener<BreakStealthResponse>(OnBreakStealthResponse);
        evtMgr.AddListener<ToggleSpecialAbilityResponse>(OnToggleSpecialAbilityResponse);
        evtMgr.AddListener<ToggleStunResponse>(OnToggleStunResponse);
        evtMgr.AddListener<ToggleDefensiveStanceResponse>(OnToggleDefensiveStanceResponse);
        evtMgr.AddListener<SendMessageResponse>(OnSendMessageResponse);
        evtMgr.AddListener<CameraTargetResponse>(OnCameraTargetResponse);
        evtMgr.AddListener<CameraResumeResponse>(OnCameraResumeResponse);
        evtMgr.AddListener<CloudResponse>(OnCloudResponse);
        evtMgr.AddListener<ShowInterstitialResponse>(OnShowInterstitialResponse);
        evtMgr.AddListener<UnitPropertyUpdateResponse>(OnUnitPropertyUpdateResponse);
        evtMgr.AddListener<UnitActionPointUpdateResponse>(OnUnitActionPointUpdateResponse);
        evtMgr.AddListener<SelectUnitResponse>(OnSelectUnitResponse);
        evtMgr.AddListener<EnterMechResponse>(OnEnterMechResponse);
        evtMgr.AddListener<ExitMechResponse>(OnExitMechResponse);
        evtMgr.AddListener<ShowHUDResponse>(OnShowHUDResponse);
        evtMgr.AddListener<ToggleInteractiveHexResponse>(OnToggleInteractiveHexResponse);
        evtMgr.AddListener<ConfusedResponse>(OnConfusedResponse);
        evtMgr.AddListener<ClickMechExitFromGUI>(OnClickMechExitFromGUI);
        evtMgr.AddListener<LockSpecialAbilityEvent>(OnLockSpecialAbility);
        evtMgr.AddListener<IncrementSpecialAbilityChargeResponse>(OnIncrementSpecialAbilityChargeResponse);
        evtMgr.AddListener<RewardXPResponse>(OnRewardXPResponse);
    }

    /// <summary>
    /// Removes exactly the delegates registered by Initialize; a handler added there without a
    /// matching removal here would stay subscribed on the singleton after this engine is gone.
    /// </summary>
    public void Cleanup()
    {
        EventManager evtMgr = EventManager.Instance;
        
        evtMgr.RemoveListener<BlockActionFinishEvent>(OnBlockActionFinish);
        evtMgr.RemoveListener<UnblockActionFinishEvent>(OnUnblockActionFinish);
        evtMgr.RemoveListener<ClickUnitFromGUIEvent>(OnClickUnitFromGUI);
        evtMgr.RemoveListener<ClickSpecialAbilityEvent>(OnClickSpecialAbility);
        evtMgr.RemoveListener<FinishAnimationEvent>(OnFinishAnimation);
        evtMgr.RemoveListener<FinishDialogueEvent>(OnFinishDialogue);
        evtMgr.RemoveListener<MouseInputEvent>(OnMouseInput);
        
        evtMgr.RemoveListener<LoginResponse>(OnLoginResponse);
        evtMgr.RemoveListener<LogoutResponse>(OnLogoutResponse);
        evtMgr.RemoveListener<StartQuestResponse>(OnStartQuestResponse);
        evtMgr.RemoveListener<StartTurnResponse>(OnStartTurnResponse);
        evtMgr.RemoveListener<FinishTurnResponse>(OnFinishTurnResponse);
        evtMgr.RemoveListener<StartActionResponse>(OnStartActionResponse);
        evtMgr.RemoveListener<FinishActionResponse>(OnFinishActionResponse);
        evtMgr.RemoveListener<UnitMoveResponse>(OnUnitMoveResponse);
        evtMgr.RemoveListener<UnitTeleportResponse>(OnUnitTeleportResponse);
        evtMgr.RemoveListener<UnitTriggerResponse>(OnUnitTriggerResponse);
        evtMgr.RemoveListener<UnitAttackResponse>(OnUnitAttackResponse);
        evtMgr.RemoveListener<HexAttackResponse>(OnHexAttackResponse);
        evtMgr.RemoveListener<SpawnUnitResponse>(OnSpawnUnitResponse);
        evtMgr.RemoveListener<HealUnitResponse>(OnHealUnitResponse);
        evtMgr.RemoveListener<DamageUnitResponse>(OnDamageUnitResponse);
        evtMgr.RemoveListener<DestroyUnitResponse>(OnDestroyUnitResponse);
        evtMgr.RemoveListener<PlayAnimationResponse>(OnPlayAnimationResponse);
        evtMgr.RemoveListener<HexPlaySoundResponse>(OnHexPlaySoundResponse);
        evtMgr.RemoveListener<UnitPlaySoundResponse>(OnUnitPlaySoundResponse);
        evtMgr.RemoveListener<MusicEventResponse>(OnMusicEventResponse);
        evtMgr.RemoveListener<ChangeOwnerResponse>(OnChangeOwnerResponse);
        evtMgr.RemoveListener<EnableResponse>(OnEnableResponse);
        evtMgr.RemoveListener<DisableResponse>(OnDisableResponse);
        evtMgr.RemoveListener<WakeupResponse>(OnWakeupResponse);
        evtMgr.RemoveListener<MedalResponse>(OnMedalResponse);
        evtMgr.RemoveListener<DialogResponse>(OnDialogResponse);
        evtMgr.RemoveListener<TraverseResponse>(OnTraverseResponse);
        evtMgr.RemoveListener<LineOfSightResponse>(OnLineOfSightResponse);
        evtMgr.RemoveListener<QuestSuccessResponse>(OnQuestSuccessResponse);
        evtMgr.RemoveListener<QuestFailedResponse>(OnQuestFailedResponse);
        evtMgr.RemoveListener<DoomSpinResponse>(OnDoomSpinResponse);
        evtMgr.RemoveListener<ScreenShakeResponse>(OnScreenShakeResponse);
        evtMgr.RemoveListener<ToggleStealthResponse>(OnToggleStealthResponse);
        evtMgr.RemoveListener<BreakStealthResponse>(OnBreakStealthResponse);
        evtMgr.RemoveListener<ToggleSpecialAbilityResponse>(OnToggleSpecialAbilityResponse);
        evtMgr.RemoveListener<ToggleStunResponse>(OnToggleStunResponse);
        evtMgr.RemoveListener<ToggleDefensiveStanceResponse>(OnToggleDefensiveStanceResponse);
        evtMgr.RemoveListener<SendMessageResponse>(OnSendMessageResponse);
        evtMgr.RemoveListener<CameraTargetResponse>(OnCameraTargetResponse);
        evtMgr.RemoveListener<CameraResumeResponse>(OnCameraResumeResponse);
        evtMgr.RemoveListener<CloudResponse>(OnCloudResponse);
        evtMgr.RemoveListener<ShowInterstitialResponse>(OnShowInterstitialResponse);
        evtMgr.RemoveListener<UnitPropertyUpdateResponse>(OnUnitPropertyUpdateResponse);
        evtMgr.RemoveListener<UnitActionPointUpdateResponse>(OnUnitActionPointUpdateResponse);
        evtMgr.RemoveListener<SelectUnitResponse>(OnSelectUnitResponse);
        evtMgr.RemoveListener<EnterMechResponse>(OnEnterMechResponse);
        evtMgr.RemoveListener<ExitMechResponse>(OnExitMechResponse);
        evtMgr.RemoveListener<ShowHUDResponse>(OnShowHUDResponse);
        evtMgr.RemoveListener<ToggleInteractiveHexResponse>(OnToggleInteractiveHexResponse);
        evtMgr.RemoveListener<ConfusedResponse>(OnConfusedResponse);
        evtMgr.RemoveListener<ClickMechExitFromGUI>(OnClickMechExitFromGUI);
        evtMgr.RemoveListener<LockSpecialAbilityEvent>(OnLockSpecialAbility);
        evtMgr.RemoveListener<IncrementSpecialAbilityChargeResponse>(OnIncrementSpecialAbilityChargeResponse);
        evtMgr.RemoveListener<RewardXPResponse>(OnRewardXPResponse);
    }
    
    /// <summary>
    /// Sends only the login request; quest start, turn start and everything else follow from
    /// responses, beginning with OnLoginResponse.
    /// </summary>
    public void Start()
    {
        LoginRequest request = new LoginRequest();
        EventManager.Instance.SendEvent(request);
    }
    
    /// <summary>
    /// Called repeatedly from outside this class; each call advances the head batch by one step.
    /// For example, with a queue of A then B where A is waiting on WaitActionFinish while numBlocks
    /// is 1, A stays at the head and B does not start until an unblock event lowers the count.
    /// </summary>
    public void Update()
    {
        if (actions.Count > 0)
        {
            // The batch is removed only when MoveNext reports no more work; while it still reports
            // work, it keeps the head of the queue on the next call.
            if (!actions[0].MoveNext())
            {
                actions.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Yields once per step while numBlocks is above zero, so a batch that appends this before its
    /// real work holds the queue until every block has been matched by an unblock.
    /// </summary>
    private IEnumerator WaitActionFinish()
    {
        while (numBlocks > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Raised by Wait and by whatever other code sends BlockActionFinishEvent; stays raised until
    /// the matching unblock.
    /// </summary>
    private void OnBlockActionFinish(BlockActionFinishEvent evt)
    {
        numBlocks++;
    }
        
    /// <summary>
    /// There is no floor at zero: an extra unblock makes the count negative, and WaitActionFinish
    /// still passes because it only waits while the count is above zero.
    /// </summary>
    private void OnUnblockActionFinish(UnblockActionFinishEvent evt)
    {
        numBlocks--;
    }
    
    /// <summary>
    /// Decides what one click means from where the clicked hex falls in the quest's move,
    /// extra-move, trigger and attack sets, tested in that order, so a hex in several sets gets the
    /// first match. Nothing happens while no unit is selected, because both outer branches require
    /// activeUnit.
    /// </summary>
    private void OnMouseInput(MouseInputEvent evt)
    {
        EventManager evtMgr = EventManager.Instance;
        int hexID = evt.hexID;
        Unit unit = quest.unitData.FindUnitByHexID(hexID);
        // The ability target is the unit's ID when a unit stands on the hex and the hex ID
        // otherwise; for example, clicking hex 42 holding unit 7 gives 7, while an empty hex 42
        // gives 42.
        int abilityTargetID = (unit == null) ? hexID : unit.id;

        // A click on the selected unit's own hex skips this branch and is handled by the
        // trigger-only branch at the end.
        if (activeUnit != null && hexID != activeUnit.hexID)
        {
            if (quest.canMoveHexIDs.Contains(hexID))
            {
                evtMgr.SendEvent(new UnitMoveRequest(userID, quest.id, activeUnit.id, hexID));
            }
            else if (quest.canExtraMoveHexIDs.Contains(hexID))
            {
                // Extra-move hexes send the same move request as ordinary move hexes; any
                // difference between them is left to whoever answers the request.
                evtMgr.SendEvent(new UnitMoveRequest(userID, quest.id, activeUnit.id, hexID));
            }
            else if (quest.canTriggerHexIDs.Contains(hexID))
            {
                // An armed ability wins over the plain trigger, unless the unit on the clicked hex
                // has slot 0 stealth active and locked. Sending the ability request disarms
                // targeting locally at once.
                if (activeSpecialAbility >= 0 && !IsStealthOnAndLocked(unit, 0))
                {
                    evtMgr.SendEvent(new SpecialAbilityRequest(userID, quest.id, activeUnit.id, abilityTargetID, activeSpecialAbility));
                    activeSpecialAbility = -1;
                }
                else
                {
                    evtMgr.SendEvent(new UnitTriggerRequest(userID, quest.id, activeUnit.id, hexID));
                }
            }
            else if (quest.canAttackHexIDs.Contains(hexID))
            {
                // Same precedence as for trigger hexes: with an ability armed, an attack hex
                // becomes the ability's target rather than a normal attack on the unit there.
                if (activeSpecialAbility >= 0 && !IsStealthOnAndLocked(unit, 0))
                {
                    evtMgr.SendEvent(new SpecialAbilityRequest(userID, quest.id, activeUnit.id, abilityTargetID, activeSpecialAbility));
                    activeSpecialAbility = -1;
                }
                else
                {
                    evtMgr.SendEvent(new UnitAttackRequest(userID, quest.id, activeUnit.id, unit.id));
                }
            }
            else if (unit != null && unit.playerID == activePlayer.id && !unit.hibernate && unit.CanAct)
            {
                // A different unit of the active player, awake and able to act, becomes the
                // selection only if it still has action points; one with zero points is ignored
                // and the old selection stays.
                if (activeUnit == null || activeUnit.id != unit.id)
                {
                    if (unit.actionPoints > 0)
                    {
                        // Switching units disarms the armed ability on the old unit and turns its
                        // slot display off, unless the newly clicked unit has slot 0 stealth on
                        // and locked.
                        if (activeUnit != null && activeSpecialAbility >= 0 && !IsStealthOnAndLocked(unit, 0))
                        {
                            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(activeUnit.id, activeSpecialAbility, false));
                            activeSpecialAbility = -1;
                        }
                        activeUnit = unit;
                        quest.UpdateHexIndicators(unit.id, unit.actionPoints);
                        evtMgr.SendEvent(new SelectUnitEvent(unit.id));
                    }
                }
            }
        }
        else if (activeUnit != null && quest.canTriggerHexIDs.Contains(hexID))
        {
            // Clicking the selected unit's own hex can still fire a trigger when that hex is in
            // the trigger set, for example an interaction at the unit's own position.
            evtMgr.SendEvent(new UnitTriggerRequest(userID, quest.id, activeUnit.id, hexID));
        }
    }

    /// <summary>
    /// True only for a non-null unit that has Stealth, has it active, has stealthLock set and holds
    /// Stealth at slot specialNum; any one failing condition, or a null unit, gives false.
    /// </summary>
    private bool IsStealthOnAndLocked(Unit unit, int specialNum)
    {
        if (unit == null)
        {
            return false;
        }
        if (unit.HasSpecialAbility(SpecialAbility.Type.Stealth) &&
            unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) &&
            unit.stealthLock &&
            unit.IndexOfSpecialAbility(SpecialAbility.Type.Stealth) == specialNum)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sends the exit request straight away instead of queuing it, using the unit ID carried by the
    /// GUI event.
    /// </summary>
    private void OnClickMechExitFromGUI(ClickMechExitFromGUI evt)
    {
        EventManager evtMgr = EventManager.Instance;
        evtMgr.SendEvent(new ExitMechRequest(0, quest.id, evt.unitID, false));
    }

    /// <summary>
    /// Resolves the clicked ID to the mech holding that unit when there is one, so selecting a
    /// pilot selects its mech. The selection is queued, so it takes effect only after all earlier
    /// batches have played.
    /// </summary>
    private void OnClickUnitFromGUI(ClickUnitFromGUIEvent evt)
    {
        // GetMechByUnitID is tried first; the plain unit lookup is used only when it returns null.
        Unit unit = quest.unitData.GetMechByUnitID(evt.unitID);
        if (unit == null)
        {
            unit = quest.unitData.GetUnitByID(evt.unitID);
        }

        if (activeUnit == null || activeUnit.id != unit.id)
        {
            if (unit.actionPoints > 0)
            {
                // The action-point check happens at click time, but the selection, targeting reset
                // and indicator update happen when the batch reaches the head of the queue.
                BatchAction batchAction = new BatchAction();
                batchAction.Append(new Action.ActionFunction(() => {
        
                    EventManager evtMgr = EventManager.Instance;
                    if (activeUnit != null && activeSpecialAbility >= 0)
                    {
                        evtMgr.SendEvent(new ToggleSpecialAbilityEvent(activeUnit.id, activeSpecialAbility, false));
                        activeSpecialAbility = -1;
                    }
                    activeUnit = unit;
                    quest.UpdateHexIndicators(unit.id, unit.actionPoints);
                    EventManager.Instance.SendEvent(new SelectUnitEvent(unit.id));

                    return;
                }));
                actions.Add(batchAction);
            }
        }
    }
    
    /// <summary>
    /// Arms, disarms or directly fires one special ability slot of a unit, queued behind earlier
    /// batches. Stealth and DefensiveStance need no target and are sent as requests at once, while
    /// other abilities switch the hex indicators into targeting mode.
    /// </summary>
    private void OnClickSpecialAbility(ClickSpecialAbilityEvent evt)
    {
        int unitID = evt.unitID;

        // A unit inside a mech acts through the mech, so the mech's ID replaces the clicked ID for
        // the rest of the handler.
        if (quest.unitData.IsUnitInMech(unitID))
        {
            unitID = quest.unitData.GetMechByUnitID(unitID).id;
        }

        Unit unit = quest.unitData.GetUnitByID(unitID);
        EventManager evtMgr = EventManager.Instance;

        BatchAction batchAction = new BatchAction();
        // The step reads activeUnit and activeSpecialAbility when it runs, not when the click
        // arrives, so earlier queued batches can change what it sees.
        batchAction.Append(new Action.ActionFunction(() => {

            if (activeUnit == null || activeUnit.id != unitID)
            {
                // Before moving to another unit, the old unit's armed ability is disarmed and its
                // slot display turned off, unless the clicked unit has this slot's stealth on and
                // locked.
                if (activeUnit != null && activeSpecialAbility >= 0 && !IsStealthOnAndLocked(unit, evt.specialNum))
                {
                    evtMgr.SendEvent(new ToggleSpecialAbilityEvent(activeUnit.id, activeSpecialAbility, false));
                    activeSpecialAbility = -1;
                }

                // The selection itself goes through OnClickUnitFromGUI, which appends a new batch
                // behind this one, so activeUnit does not change during this step.
                evtMgr.SendEvent(new ClickUnitFromGUIEvent(unitID));
            }

            // The ability part runs in this step only if the unit was already the active one when
            // the step began and still has action points.
            if (activeUnit != null && activeUnit.id == unitID && unit.actionPoints > 0)
            {

                SpecialAbility sa = unit.GetSpecialAbility(evt.specialNum);
                // A charge count of zero blocks both enabling and disabling; any non-zero count
                // passes this check.
                if (sa != null && sa.charges != 0)
                {
                    // Assumes two slots: slot 0 gives 1 as the other slot and any other index
                    // gives 0, so slot 1 pairs with 0 and slot 0 pairs with 1.
                    int otherSpecialAbility = evt.specialNum == 0 ? 1 : 0;

                    if (evt.enable)
                    {
                        // Immediately enable Stealth without the targeting piece since we don't need a target

                        if (sa.type == SpecialAbility.Type.Stealth || sa.type == SpecialAbility.Type.DefensiveStance)
                        {
                            // The other slot's display is switched off and a request with target
                            // -1 is sent, since these two types take no target.
                            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, otherSpecialAbility, false));
                            evtMgr.SendEvent(new SpecialAbilityRequest(userID, quest.id, unitID, -1, evt.specialNum));
                        }
                        else
                        {
                            // Arming a targeted ability records the slot, redraws the indicators
                            // for the ability's reach and marks the slot as on.
                            activeSpecialAbility = evt.specialNum;
                            quest.UpdateHexIndicatorsForSpecialAbility(unitID, unit.actionPoints, sa);
                            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, evt.specialNum, true));

                            // The other slot's display is left alone when it holds Stealth or
                            // DefensiveStance, so an active stance or stealth indicator is not
                            // cleared just because a targeted ability is armed.
                            if (otherSpecialAbility != unit.IndexOfSpecialAbility(SpecialAbility.Type.Stealth) &&
                                otherSpecialAbility != unit.IndexOfSpecialAbility(SpecialAbility.Type.DefensiveStance))
                            {
                                evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, otherSpecialAbility, false));
                            }
                            evtMgr.SendEvent(new SelectUnitEvent(unitID));
                        }
                    }
                    else
                    {
                        // Turning off Stealth or DefensiveStance sends the same request with
                        // target -1 as turning it on; the request side decides the new state.
                        if (sa.type == SpecialAbility.Type.Stealth || sa.type == SpecialAbility.Type.DefensiveStance)
                        {
                            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, otherSpecialAbility, false));
                            evtMgr.SendEvent(new SpecialAbilityRequest(userID, quest.id, unitID, -1, evt.specialNum));
                        }
                        else
                        {
                            // Disarming a targeted ability clears the armed slot and restores the
                            // normal movement and action indicators for the unit's remaining
                            // points.
                            activeSpecialAbility = -1;
                            quest.UpdateHexIndicators(unitID, unit.actionPoints);
                            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, evt.specialNum, false));
                            evtMgr.SendEvent(new SelectUnitEvent(unitID));
                        }
                    }
                }
            }

            return;
        }));
        actions.Add(batchAction);
    }

    private void OnFinishAnimation(FinishAnimationEvent evt)
    {
        // Need to wait until animation is truly finished

        BatchAction batchAction = new BatchAction();
        // The finish request is sent only once this batch reaches the head of the queue, after
        // everything queued before it has played.
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new FinishAnimationRequest(userID, quest.id, evt.unitID, evt.anim));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The lock flag is written when the batch runs, so checks made at receipt by the stealth
    /// handlers still see the old value until then.
    /// </summary>
    private void OnLockSpecialAbility(LockSpecialAbilityEvent evt)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Unit unit = quest.unitData.GetUnitByID(evt.unitID);
            unit.stealthLock = evt.locked;
        }));
        actions.Add(batchAction);
    }
    
    private void OnFinishDialogue(FinishDialogueEvent evt)
    {
        // Need to wait until dialogue is truly finished

        BatchAction batchAction = new BatchAction();
        // Queued like the animation case, so the dialogue finish request leaves only after all
        // earlier batches have played.
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new FinishDialogueRequest(userID, quest.id, evt.sequenceName));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Queues the selection highlight for a unit chosen by the response, without touching
    /// activeUnit or the hex indicators.
    /// </summary>
    private void OnSelectUnitResponse(SelectUnitResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new SelectUnitEvent(resp.unitID));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Stores the user ID that every later request carries, then asks for a game based on the edit
    /// mode.
    /// </summary>
    private void OnLoginResponse(LoginResponse resp)
    {
        userID = resp.userID;
        // In Play mode the current level's map and scenario names go with the request; any other
        // edit mode starts a test game with only the user ID.
        if (TelneRenMain.Instance.editMode == TelneRenMain.EditMode.Play)
        {
            EventManager.Instance.SendEvent(new StartGameRequest(userID, TelneRenMain.gameMode, TelneRenMain.CurrentLevel.mapName, TelneRenMain.CurrentLevel.scenarioName));
        }
        else
        {
            EventManager.Instance.SendEvent(new StartTestGameRequest(userID));
        }
    }

    /// <summary>
    /// Resets to the logged-out value; handlers that filter on user ID, such as the quest start,
    /// then match none but a -1 response.
    /// </summary>
    private void OnLogoutResponse(LogoutResponse resp)
    {
        userID = -1;
    }
        
    /// <summary>
    /// Responses for another user ID are ignored entirely.
    /// </summary>
    private void OnStartQuestResponse(StartQuestResponse resp)
    {
        if (resp.userID == userID)
        {
            quest = resp.quest;
            // Pending batches are dropped so nothing left from a previous quest can run against
            // the new quest object.
            actions.Clear();

            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new CreateQuestEvent(quest));
        }
    }

    /// <summary>
    /// Queued so the HUD appears only after the effects already waiting in the queue.
    /// </summary>
    private void OnShowHUDResponse(ShowHUDResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ShowHUDEvent());
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Queued behind pending effects, so the success event is raised after the last visible action
    /// before it.
    /// </summary>
    private void OnQuestSuccessResponse(QuestSuccessResponse res)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new QuestSuccessEvent());
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Queued the same way as success, so the failure event follows any animations still waiting.
    /// </summary>
    private void OnQuestFailedResponse(QuestFailedResponse res)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new QuestFailedEvent());
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Sets up the new turn only after earlier batches have played and every block has been
    /// released. If the player has no unit to select, the step asks to finish the turn at once.
    /// </summary>
    private void OnStartTurnResponse(StartTurnResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        // The waiting step comes first in the batch, so the setup step below cannot start while
        // numBlocks is above zero.
        batchAction.Append(WaitActionFinish());
        batchAction.Append(new Action.ActionFunction(() => {
    
            activePlayer = quest.playerData.GetPlayerByID(resp.playerID);
            quest.ResetActionPoints(resp.playerID);

            // Continues from the unit that last finished an action when there is one, otherwise
            // starts the search from the default start.
            if (lastActiveUnit != null)
            {
                activeUnit = quest.FindNextUnit(activePlayer.id, lastActiveUnit);
            }
            else
            {
                activeUnit = quest.FindNextUnit(activePlayer.id);
            }

            EventManager evtMgr = EventManager.Instance;
            if (activeUnit != null) {
                // Runs only when the player has a selectable unit, and then raises an action-point
                // update for each of the player's units.
                List<Unit> units = quest.unitData.FindSortedUnitsByPlayerID(resp.playerID);
                foreach (Unit unit in units)
                {
                    // A unit with stealthLock set but stealth inactive gets slot 0 stealth
                    // switched back on, by sending a ToggleSpecialAbilityResponse that this class
                    // also handles and a SpecialAbilityRequest for slot 0 with no target.
                    if (unit.stealthLock && (unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) == false))
                    {
                        evtMgr.SendEvent(new ToggleSpecialAbilityResponse(userID, quest.id, unit.id, 0, -1, true));
                        evtMgr.SendEvent(new SpecialAbilityRequest(userID, quest.id, unit.id, -1, 0));
                    }
                    evtMgr.SendEvent(new UnitActionPointUpdateEvent(unit.id, unit.actionPoints));
                }
                
                evtMgr.SendEvent(new StartTurnEvent(resp.playerID));
                quest.UpdateHexIndicators(activeUnit.id, activeUnit.actionPoints);
                evtMgr.SendEvent(new SelectUnitEvent(activeUnit.id));
            }
            else {
                // With no unit to select, the turn is handed back immediately and no
                // StartTurnEvent is raised.
                evtMgr.SendEvent(new FinishTurnRequest(userID, quest.id, activePlayer.id));
            }
        }));
        actions.Add(batchAction);

        // Counted when the response arrives, not when the queued setup runs.
        LevelStatistics.TurnsTaken++;
    }

    /// <summary>
    /// Clears the indicators and highlights the acting unit before it acts, so stale move and
    /// attack markers are not shown during the action.
    /// </summary>
    private void OnStartActionResponse(StartActionResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {

            quest.ClearHexIndicators();

            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new SelectUnitEvent(resp.unitID));
            evtMgr.SendEvent(new ActionStartEvent(resp.unitID));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Applies the action-point total reported for the unit after the action and decides whether
    /// that unit keeps the selection, the next unit takes it, or the turn ends.
    /// </summary>
    private void OnFinishActionResponse(FinishActionResponse resp)
    {
        BatchAction finishActionBatchAction = new BatchAction();
        // Waits for all blocks first, so the unit is not reselected while the action's effects are
        // still playing.
        finishActionBatchAction.Append(WaitActionFinish());
        finishActionBatchAction.Append(new Action.ActionFunction(() => {

            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ActionFinishEvent(resp.unitID));

            int actionPoints = resp.actionPoints;
            evtMgr.SendEvent(new UnitActionPointUpdateEvent(resp.unitID, actionPoints));

            // When a selection exists but differs from the unit that acted, the acting unit
            // replaces it; with no selection at all, nothing after the update events runs.
            if (activeUnit != null && activeUnit.id != resp.unitID)
            {
                activeUnit = quest.unitData.GetUnitByID(resp.unitID);
            }

            if (activeUnit != null) {

                // Recorded before the search below, so the next turn start can continue from this
                // unit.
                lastActiveUnit = activeUnit;
                activeUnit.actionPoints = actionPoints;

                // For example, 2 points left keep the unit selected with indicators redrawn for 2;
                // 0 points make FindNextUnit look past this unit.
                if (actionPoints > 0) {
                    quest.UpdateHexIndicators(activeUnit.id, actionPoints);
                    evtMgr.SendEvent(new SelectUnitEvent(activeUnit.id));
                }
                else {
                    // A null result means no unit of the active player can act, so the turn is
                    // finished.
                    activeUnit = quest.FindNextUnit(activePlayer.id, activeUnit);
                    if (activeUnit != null) {
                        actionPoints = activeUnit.actionPoints;
                        quest.UpdateHexIndicators(activeUnit.id, actionPoints);
                        evtMgr.SendEvent(new SelectUnitEvent(activeUnit.id));
                    }
                    else {
                        evtMgr.SendEvent(new FinishTurnRequest(userID, quest.id, activePlayer.id));
                    }
                }
            }
        }));
        actions.Add(finishActionBatchAction);
    }

    /// <summary>
    /// Stores the new total on the unit and raises the update event; an unknown unit ID is skipped
    /// without an event.
    /// </summary>
    private void OnUnitActionPointUpdateResponse(UnitActionPointUpdateResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            if (unit != null) {
                unit.actionPoints = resp.actionPoints;
                EventManager evtMgr = EventManager.Instance;
                evtMgr.SendEvent(new UnitActionPointUpdateEvent(resp.unitID, resp.actionPoints));
            }
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Runs at receipt rather than through the queue, disarming any armed ability and clearing the
    /// selection and indicators. lastActiveUnit is kept for the next turn.
    /// </summary>
    private void OnFinishTurnResponse(FinishTurnResponse res)
    {
        // Reset visual indicators
        EventManager evtMgr = EventManager.Instance;

        if (activeSpecialAbility >= 0)
        {
            if (activeUnit != null)
            {
                evtMgr.SendEvent(new ToggleSpecialAbilityEvent(activeUnit.id, activeSpecialAbility, false));
            }
            activeSpecialAbility = -1;
        }

        // Both are cleared together, so later handlers see no player and no unit until the next
        // turn start sets them.
        activePlayer = null;
        activeUnit = null;
        quest.ClearHexIndicators();

        evtMgr.SendEvent(new FinishTurnEvent(res.playerID));
    }

    /// <summary>
    /// For a unit owned by a human player, the quest's target hex is set at receipt; the model move
    /// and the display are queued.
    /// </summary>
    private void OnUnitMoveResponse(UnitMoveResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        
        Unit unit = quest.unitData.GetUnitByID(resp.unitID);
        if (unit != null)
        {
            // Moves by units of other player types leave the target hex unchanged.
            Player player = quest.playerData.GetPlayerByID(unit.playerID);
            if (player.type == Player.Type.Human)
            {
                quest.targetHexID = resp.hexID;
            }
        }

        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {

            // A display-only move animates the path without changing the unit's hex in the model.
            if (!resp.displayOnly)
            {
                quest.unitData.MoveUnit(resp.unitID, resp.hexID);
            }
            evtMgr.SendEvent(new UnitMoveEvent(resp.unitID, resp.path, resp.moveAnim, resp.speedScale));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Same split as moving: the target hex is set at receipt for human-owned units, and a
    /// display-only teleport leaves the model's hex unchanged.
    /// </summary>
    private void OnUnitTeleportResponse(UnitTeleportResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        
        Unit unit = quest.unitData.GetUnitByID(resp.unitID);
        if (unit != null)
        {
            Player player = quest.playerData.GetPlayerByID(unit.playerID);
            if (player.type == Player.Type.Human)
            {
                quest.targetHexID = resp.hexID;
            }
        }
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            if (!resp.displayOnly)
            {
                quest.unitData.MoveUnit(resp.unitID, resp.hexID);
            }
            evtMgr.SendEvent(new UnitTeleportEvent(resp.unitID, resp.hexID));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Queued so the trigger effect plays in order with the movement and attacks before it.
    /// </summary>
    private void OnUnitTriggerResponse(UnitTriggerResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new UnitTriggerEvent(resp.unitID, resp.hexID));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// The server sends the target's new health, which is written as an absolute value.
    /// </summary>
    private void OnUnitAttackResponse(UnitAttackResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;

        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Unit target = quest.unitData.GetUnitByID(resp.targetID);
            // The health is written before the attack event is built, so IsDead reflects the new
            // value.
            target.health = resp.health;
            evtMgr.SendEvent(new UnitAttackEvent(resp.unitID, resp.targetID, target.IsDead, resp.attackName));
        }));
        // The health bar update is a separate, later step of the same batch, after the attack
        // event.
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new UnitHealthUpdateEvent(resp.targetID, resp.health));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Queues the attack display for an attack aimed at a hex; no health or model state changes
    /// here.
    /// </summary>
    private void OnHexAttackResponse(HexAttackResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new HexAttackEvent(resp.unitID, resp.hexID, resp.attackName));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Only the display is queued; no unit field is changed by this handler.
    /// </summary>
    private void OnToggleStunResponse(ToggleStunResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new ToggleStunEvent(resp.unitID, resp.stunned));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The unit is created in the model only when the batch runs, so earlier queued steps cannot
    /// see it.
    /// </summary>
    private void OnSpawnUnitResponse(SpawnUnitResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {

            Unit unit = quest.CreateUnit(resp.hexID, resp.template);
            // If CreateUnit returns null, no spawn event is raised and the response has no visible
            // effect.
            if (unit != null)
            {
                EventManager evtMgr = EventManager.Instance;
                evtMgr.SendEvent(new UnitSpawnEvent(unit, resp.originHexID, resp.waitFinish, resp.onSpawn, resp.keepInvisible, quest.id));
            }
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// As with attacks, the response carries the healed unit's absolute health, which is written
    /// first, and the health bar event follows as a second step.
    /// </summary>
    private void OnHealUnitResponse(HealUnitResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            unit.health = resp.health;
            evtMgr.SendEvent(new HealUnitEvent(resp.unitID));
        }));
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new UnitHealthUpdateEvent(resp.unitID, resp.health));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Unlike the attack and heal cases, the damage is relative and is subtracted from the health
    /// the unit has when the batch runs.
    /// </summary>
    private void OnDamageUnitResponse(DamageUnitResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        
        BatchAction batchAction = new BatchAction();
        // Shared by the two steps: the first writes it and the second reads it, so the bar update
        // depends on the first step having run.
        int health = 0;
        batchAction.Append(new Action.ActionFunction(() => {
            Unit target = quest.unitData.GetUnitByID(resp.targetID);
            // For example, health 10 with damage 3 gives 7; nothing here stops the result from
            // going below zero.
            health = target.health - resp.damage;
            target.health = health;
            evtMgr.SendEvent(new DamageUnitEvent(resp.attackerID, resp.targetID));
        }));
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new UnitHealthUpdateEvent(resp.targetID, health));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Removes the unit when the batch runs, moves the selection on if it was the destroyed unit,
    /// and records the experience for the kill.
    /// </summary>
    private void OnDestroyUnitResponse(DestroyUnitResponse resp)
    {
        // Looked up at receipt and held by the closure, so the XP calculation still has the unit
        // after RemoveUnit has run inside the batch.
        Unit dyingUnit = quest.unitData.GetUnitByID(resp.unitID);
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new UnitDestroyEvent(resp.unitID, resp.attackerID, resp.playDeathAnim, resp.sendOnDeath));
            // The destroy event is raised before removal, so listeners can still look the unit up
            // while handling it.
            quest.unitData.RemoveUnit(resp.unitID);

            // If the destroyed unit was selected, the search restarts from the default start
            // rather than from lastActiveUnit, and the turn ends if nothing can act.
            if (activeUnit != null && activeUnit.id == resp.unitID)
            {
                activeUnit = quest.FindNextUnit(activePlayer.id);
                if (activeUnit != null) {
                    quest.UpdateHexIndicators(activeUnit.id, activeUnit.actionPoints);
                    evtMgr.SendEvent(new SelectUnitEvent(activeUnit.id));
                }
                else {
                    evtMgr.SendEvent(new FinishTurnRequest(userID, quest.id, activePlayer.id));
                }
            }

            // The reward is the unit's own experienceReward when it has one, otherwise the default
            // for its prefab when an AI owns it, and 0 in every other case.
            int killXp = 0;
            if (dyingUnit != null)
            {
                
                // A unit owned by a human player without experience yields 0 XP, shows no
                // experience event, and still counts once as a defeat.
                if (dyingUnit.HasExperience)
                {
                    killXp = dyingUnit.experienceReward;
                    evtMgr.SendEvent(new ShowExperienceEvent(killXp));
                }
                else
                {
                    // The default comes from BugExpMap by prefab name and applies only to AI-owned
                    // units.
                    Player player = quest.playerData.GetPlayerByID(dyingUnit.playerID);
                    if (player.type == Player.Type.AI)
                    {
                        killXp = BugExpMap.GetDefaultExp(dyingUnit.PrefabName);
                        evtMgr.SendEvent(new ShowExperienceEvent(killXp));
                    }
                }
                // Runs for every non-null dying unit, even with 0 XP.
                LevelStatistics.DefeatEnemy(killXp);
            }
                  
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Applied and shown at receipt, not queued, so the experience display can appear ahead of
    /// effects still waiting in the queue.
    /// </summary>
    private void OnRewardXPResponse(RewardXPResponse resp)
    {
        LevelStatistics.DefeatEnemy(resp.xp);
        EventManager evtMgr = EventManager.Instance;
        evtMgr.SendEvent(new ShowExperienceEvent(resp.xp));
    }

    /// <summary>
    /// The amount, duration, delays and waitFinish flag are passed through unchanged when the batch
    /// runs.
    /// </summary>
    private void OnScreenShakeResponse(ScreenShakeResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ScreenShakeEvent(resp.amount, resp.duration, resp.startDelay, resp.endDelay, resp.waitFinish));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The animation list and the loopLast flag are passed through unchanged when the batch reaches
    /// the head.
    /// </summary>
    private void OnPlayAnimationResponse(PlayAnimationResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;

        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new UnitPlayAnimationEvent(resp.unitID, resp.animations, resp.waitFinish, resp.loopLast));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Queued so the sound plays after the effects that arrived before it.
    /// </summary>
    private void OnHexPlaySoundResponse(HexPlaySoundResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new HexPlaySoundEvent(resp.hexID, resp.soundName, resp.waitFinish));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Same as the hex sound, tied to a unit instead of a hex.
    /// </summary>
    private void OnUnitPlaySoundResponse(UnitPlaySoundResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new UnitPlaySoundEvent(resp.unitID, resp.soundName, resp.waitFinish));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Only the music event ID is passed on; nothing else is changed.
    /// </summary>
    private void OnMusicEventResponse(MusicEventResponse res)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new MusicEventEvent(res.musicEventID));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The hex is changed when the batch runs, so checks made before then still see the old
    /// traversable value.
    /// </summary>
    private void OnTraverseResponse(TraverseResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Hex hex = quest.hexData.GetHex(resp.hexID);
            hex.traversable = resp.traversable;
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// As with traversability, the line-of-sight flag is written only when the batch reaches the
    /// head of the queue.
    /// </summary>
    private void OnLineOfSightResponse(LineOfSightResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Hex hex = quest.hexData.GetHex(resp.hexID);
            hex.los = resp.los;
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Changes the owner in the model, raises the change event and updates the level statistics to
    /// match the new owner.
    /// </summary>
    private void OnChangeOwnerResponse(ChangeOwnerResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            quest.unitData.UpdateUnitPlayerID(resp.unitID, resp.ownerID);
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new UnitChangeOwnerEvent(resp.unitID));

            // The unit and player are looked up after the update, so the owner tested is the new
            // one: human means it joins the player's counted units, any other type means it is
            // removed from them.
            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            Player player = quest.playerData.GetPlayerByID(unit.playerID);
            if (player.type == Player.Type.Human)
            {
                // Player has just gain control of an enemy Unit. 
                LevelStatistics.AddUnit(unit);
            }
            else
            {
                // AI must have just gained control of a player unit. 
                LevelStatistics.RemoveUnit(unit);
            }
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Runs at receipt on the generator's conditions, ahead of any batches still in the queue.
    /// </summary>
    private void OnEnableResponse(EnableResponse resp)
    {
        Generator gen = quest.generatorData.GetGeneratorByID(resp.generatorID);
        gen.EnableConditions();
    }
    
    /// <summary>
    /// Same timing as enabling: applied at receipt, not queued.
    /// </summary>
    private void OnDisableResponse(DisableResponse resp)
    {
        Generator gen = quest.generatorData.GetGeneratorByID(resp.generatorID);
        gen.DisableConditions();
    }
    
    /// <summary>
    /// Writes the hibernate flag from the response, which can set it either way, and then raises
    /// the wakeup event.
    /// </summary>
    private void OnWakeupResponse(WakeupResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            unit.hibernate = resp.hibernate;
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new UnitWakeupEvent(resp.unitID));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Shown at receipt, not queued behind pending effects.
    /// </summary>
    private void OnMedalResponse(MedalResponse resp)
    {
        EventManager evtMgr = EventManager.Instance;
        evtMgr.SendEvent(new ShowMedalEvent(resp.medalID));

    }

    /// <summary>
    /// Raises the dialogue event and, for a positive wait time, also sends a
    /// BlockEngineUpdateEvent; a wait time of zero or less sends only the dialogue event.
    /// </summary>
    private void OnDialogResponse(DialogResponse res)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new DialogEvent(res.sequenceName, res.waitTime));
            if (res.waitTime > 0)
            {
                evtMgr.SendEvent(new BlockEngineUpdateEvent());
            }
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Raises numBlocks through the block event, waits the given seconds, then lowers it. Any
    /// WaitActionFinish step running meanwhile holds until the delay ends.
    /// </summary>
    private IEnumerator Wait(float wait)
    {
        EventManager evtMgr = EventManager.Instance;
        evtMgr.SendEvent(new BlockActionFinishEvent());
        yield return new WaitForSeconds(wait);
        evtMgr.SendEvent(new UnblockActionFinishEvent());
    }
        
    /// <summary>
    /// The attacker and the list of target IDs are passed to the display unchanged.
    /// </summary>
    private void OnDoomSpinResponse(DoomSpinResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        EventManager evtMgr = EventManager.Instance;
        
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new DoomSpinEvent(resp.attackerID, resp.targetIDs));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The stance is toggled in the model at receipt, ahead of earlier queued batches; only the
    /// display events wait for the queue.
    /// </summary>
    private void OnToggleDefensiveStanceResponse(ToggleDefensiveStanceResponse resp)
    {
        int unitID = resp.unitID;
        Unit unit = quest.unitData.GetUnitByID(unitID);
        // The new state comes from flipping the current one, and the value captured here is what
        // the queued slot display shows.
        bool enabled = unit.ToggleSpecialAbility(SpecialAbility.Type.DefensiveStance);
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ToggleDefensiveStanceEvent(unitID));
            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, unit.IndexOfSpecialAbility(SpecialAbility.Type.DefensiveStance), enabled));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Toggles stealth in the model at receipt and queues the display. A request to turn stealth
    /// off is ignored while the unit is locked.
    /// </summary>
    private void OnToggleStealthResponse(ToggleStealthResponse resp)
    {
        // resp.stealthed is used only in this guard; the state applied below comes from flipping
        // the current one, not from this value.
        if(quest.unitData.GetUnitByID(resp.unitID).stealthLock && resp.stealthed == false)
        {
            return;
        }
        int unitID = resp.unitID;
        Unit unit = quest.unitData.GetUnitByID(unitID);
        // The flipped state is captured now, so the display shows the state from receipt even if
        // the model changes again before the batch runs.
        bool stealthed = unit.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
        
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ToggleStealthEvent(unitID));
            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(unitID, unit.IndexOfSpecialAbility(SpecialAbility.Type.Stealth), stealthed));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Nothing happens when the unit named in resp.targetID is stealth-locked. Otherwise the target's
    /// stealth is toggled at once, and the display is queued.
    /// </summary>
    private void OnBreakStealthResponse(BreakStealthResponse resp)
    {
        if(quest.unitData.GetUnitByID(resp.targetID).stealthLock)
        {
            return;
        }
        EventManager evtMgr = EventManager.Instance;

        int unitID = resp.unitID;
        int targetID = resp.targetID;
        Unit target = quest.unitData.GetUnitByID(targetID);
        // The model flips at receipt, ahead of earlier queued batches; only the break event and
        // the slot display wait for the queue.
        target.ToggleSpecialAbility(SpecialAbility.Type.Stealth);

        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            evtMgr.SendEvent(new BreakStealthEvent(unitID, targetID));
            evtMgr.SendEvent(new ToggleSpecialAbilityEvent(targetID, target.IndexOfSpecialAbility(SpecialAbility.Type.Stealth), false));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Writes the response's charge count to the slot and sets the slot display to the response's
    /// enabled flag; an unknown unit or empty slot is skipped.
    /// </summary>
    private void OnToggleSpecialAbilityResponse(ToggleSpecialAbilityResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {

            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            if (unit != null)
            {
                SpecialAbility sa = unit.GetSpecialAbility(resp.specialNum);
                if (sa != null)
                {
                    // The count is assigned, not added, so the response carries the full new
                    // total.
                    sa.charges = resp.charges;
                    
                    EventManager evtMgr = EventManager.Instance;
                    evtMgr.SendEvent(new ToggleSpecialAbilityEvent(resp.unitID, resp.specialNum, resp.enabled));
                }
            }

        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Despite the name, the charge count is assigned from the response rather than incremented
    /// here.
    /// </summary>
    private void OnIncrementSpecialAbilityChargeResponse(IncrementSpecialAbilityChargeResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {

            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            if (unit != null)
            {
                SpecialAbility sa = unit.GetSpecialAbility(resp.specialNum);
                if (sa != null)
                {
                    sa.charges = resp.charges;
                    
                    EventManager evtMgr = EventManager.Instance;
                    
                    // The display keeps the slot's current on or off state, taken from whether its
                    // ability type is active, so only the charge count appears to change.
                    bool enabled = unit.IsSpecialAbilityActive(unit.GetSpecialAbility(resp.specialNum).type);
                    evtMgr.SendEvent(new ToggleSpecialAbilityEvent(resp.unitID, resp.specialNum, enabled));
                }
            }

        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// The unit ID, message name and value, waitFinish flag and component name are passed through
    /// unchanged.
    /// </summary>
    private void OnSendMessageResponse(SendMessageResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new SendMessageEvent(resp.unitID, resp.msgName, resp.msgValue, resp.waitFinish, resp.compName));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Queued so the camera moves to the unit only after the effects before it have played.
    /// </summary>
    private void OnCameraTargetResponse(CameraTargetResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new CameraTargetEvent(resp.unitID, resp.startDelay, resp.endDelay));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// The start and end delays are passed through unchanged.
    /// </summary>
    private void OnCameraResumeResponse(CameraResumeResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new CameraResumeEvent(resp.startDelay, resp.endDelay));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// The cloud type and data are passed through unchanged when the batch runs.
    /// </summary>
    private void OnCloudResponse(CloudResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new CloudEvent(resp.type, resp.clouds));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The resource path, display time and fade flag are passed through unchanged.
    /// </summary>
    private void OnShowInterstitialResponse(ShowInterstitialResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ShowInterstitialEvent(resp.resourcePath, resp.showTime, resp.finishBeforeFading));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Overwrites the local unit from the unit data in the response, matched by its ID, when the
    /// batch runs.
    /// </summary>
    private void OnUnitPropertyUpdateResponse(UnitPropertyUpdateResponse resp)
    {
         BatchAction batchAction = new BatchAction();
         batchAction.Append(new Action.ActionFunction(() => {
             Unit unit = quest.unitData.GetUnitByID(resp.unit.id);
            unit.ResetTo(resp.unit);
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Disarms any armed ability, puts the unit into the mech in the model, then raises the enter
    /// event with the mech's unit object.
    /// </summary>
    private void OnEnterMechResponse(EnterMechResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        EventManager evtMgr = EventManager.Instance;
        batchAction.Append(new Action.ActionFunction(() => {
            
            // Cleared so a slot armed before entering is not used against the mech's slots.
            activeSpecialAbility = -1;
            
            quest.unitData.UnitEnterMech(resp.unitID, resp.mechUnitID);

            evtMgr.SendEvent(new UnitEnterMechEvent(resp.unitID, quest.unitData.GetUnitByID(resp.mechUnitID)));
        }));
        actions.Add(batchAction);
    }
    
    /// <summary>
    /// Disarms any armed ability, takes the unit out of its mech, then raises the exit event and a
    /// health update for the unit.
    /// </summary>
    private void OnExitMechResponse(ExitMechResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            
            activeSpecialAbility = -1;

            EventManager evtMgr = EventManager.Instance;
            
            // Looked up before the exit so its health can be reported once it has left the mech.
            Unit unit = quest.unitData.GetUnitByID(resp.unitID);
            
            quest.unitData.UnitExitMech(resp.unitID);
            evtMgr.SendEvent(new UnitExitMechEvent(resp.unitID));
            evtMgr.SendEvent(new UnitHealthUpdateEvent(resp.unitID, unit.health));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// The hex ID and active flag are passed to the display unchanged.
    /// </summary>
    private void OnToggleInteractiveHexResponse(ToggleInteractiveHexResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ToggleInteractiveHexEvent(resp.hexID, resp.active));
        }));
        actions.Add(batchAction);
    }

    /// <summary>
    /// Only the display is queued; no unit field is changed by this handler.
    /// </summary>
    private void OnConfusedResponse(ConfusedResponse resp)
    {
        BatchAction batchAction = new BatchAction();
        batchAction.Append(new Action.ActionFunction(() => {
            EventManager evtMgr = EventManager.Instance;
            evtMgr.SendEvent(new ConfusedEvent(resp.unitID, resp.confused));
        }));
        actions.Add(batchAction);
    }
}
