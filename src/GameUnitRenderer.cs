/*
 * Turns game-state events into scene objects and timed visual sequences for units on a hex map.
 * OnEnable subscribes one handler per event type and OnDisable removes the same set. A
 * CreateQuestEvent has to arrive first, because it stores the hex, unit and player data that later
 * handlers read, and it instantiates one UnitEntity per unit. Most other handlers look up the
 * entity by unit id, send BlockEngineUpdateEvent, build a BatchAction of waits, turns, animations
 * and callbacks, and start it as a coroutine on the entity, appending the unblocking step last.
 * The units map is the shared state: AddUnit fills it, while the end of a destroy batch and
 * DestroyQuestEvent empty it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class GameUnitRenderer : MonoBehaviour
{
	/// <summary>
	/// Resource paths loaded through TelneRenCache. The stealth one is used by ToggleStealth and
	/// the confused one by OnConfused; the doom spin path is not loaded anywhere in this class.
	/// </summary>
	private const string doomSpinParticle = "Particles/Mice/HeavyA/HeavySpecialDoomSpin01";
	private const string stealthParticle = "Particles/Mice/ReconA/ReconSpecialCloak01";
	private const string confusedParticle = "Particles/Mice/CommanderA/Particle_SmokeConfuse01";
	//----------------------------------------
	private HexData hexData = null;
	/// <summary>
	/// The three data references are null between quests. OnCreateQuest sets them before any unit
	/// is added, and AddUnit and several handlers dereference them without checking.
	/// </summary>
	private UnitData unitData = null;
	private PlayerData playerData = null;
	/// <summary>
	/// Maps unit id to its scene entity. Dictionary.Add in AddUnit throws if an id is already
	/// present, so each id may be spawned once per quest unless it is removed first.
	/// </summary>
	private Dictionary<int, UnitEntity> units = new Dictionary<int, UnitEntity>();
	//----------------------------------------

	//----------------------------------------
	public void OnEnable()
	{
		// Each AddListener here has a matching RemoveListener in OnDisable. A handler added to one
		// list must be added to the other, or a disabled renderer keeps receiving events.
		EventManager evtMgr = EventManager.Instance;
		evtMgr.AddListener<CreateQuestEvent>(OnCreateQuest);
		evtMgr.AddListener<DestroyQuestEvent>(OnDestroyQuest);
		evtMgr.AddListener<UnitSpawnEvent>(OnUnitSpawn);
		evtMgr.AddListener<UnitMoveEvent>(OnUnitMove);
		evtMgr.AddListener<UnitTeleportEvent>(OnUnitTeleport);
		evtMgr.AddListener<UnitTriggerEvent>(OnUnitTrigger);
		evtMgr.AddListener<UnitAttackEvent>(OnUnitAttack);
		evtMgr.AddListener<UnitPlayAnimationEvent>(OnUnitPlayAnimation);
		evtMgr.AddListener<UnitPlaySoundEvent>(OnUnitPlaySound);
		evtMgr.AddListener<UnitDestroyEvent>(OnUnitDestroy);
		evtMgr.AddListener<HealUnitEvent>(OnHealUnit);
		evtMgr.AddListener<HexAttackEvent>(OnHexAttack);
		evtMgr.AddListener<DamageUnitEvent>(OnDamageUnit);
		evtMgr.AddListener<DoomSpinEvent>(OnDoomSpin);
		evtMgr.AddListener<ToggleStealthEvent>(OnToggleStealth);
		evtMgr.AddListener<BreakStealthEvent>(OnBreakStealth);
		evtMgr.AddListener<ToggleStunEvent>(OnToggleStun);
		evtMgr.AddListener<ToggleDefensiveStanceEvent>(OnToggleDefensiveStance);
		evtMgr.AddListener<SendMessageEvent>(OnSendMessage);
		evtMgr.AddListener<UnitEnterMechEvent>(OnUnitEnterMech);
		evtMgr.AddListener<UnitExitMechEvent>(OnUnitExitMech);
		evtMgr.AddListener<ConfusedEvent>(OnConfused);
	}

	//----------------------------------------
	public void OnDisable()
	{
		// Removal uses the same method groups as OnEnable, so the delegates compare equal and are
		// taken off the same listener lists.
		EventManager evtMgr = EventManager.Instance;
		evtMgr.RemoveListener<CreateQuestEvent>(OnCreateQuest);
		evtMgr.RemoveListener<DestroyQuestEvent>(OnDestroyQuest);
		evtMgr.RemoveListener<UnitSpawnEvent>(OnUnitSpawn);
		evtMgr.RemoveListener<UnitMoveEvent>(OnUnitMove);
		evtMgr.RemoveListener<UnitTeleportEvent>(OnUnitTeleport);
		evtMgr.RemoveListener<UnitTriggerEvent>(OnUnitTrigger);
		evtMgr.RemoveListener<UnitAttackEvent>(OnUnitAttack);
		evtMgr.RemoveListener<UnitPlayAnimationEvent>(OnUnitPlayAnimation);
		evtMgr.RemoveListener<UnitPlaySoundEvent>(OnUnitPlaySound);
		evtMgr.RemoveListener<UnitDestroyEvent>(OnUnitDestroy);
		evtMgr.RemoveListener<HealUnitEvent>(OnHealUnit);
		evtMgr.RemoveListener<HexAttackEvent>(OnHexAttack);
		evtMgr.RemoveListener<DamageUnitEvent>(OnDamageUnit);
		evtMgr.RemoveListener<DoomSpinEvent>(OnDoomSpin);
		evtMgr.RemoveListener<ToggleStealthEvent>(OnToggleStealth);
		evtMgr.RemoveListener<BreakStealthEvent>(OnBreakStealth);
		evtMgr.RemoveListener<ToggleStunEvent>(OnToggleStun);
		evtMgr.RemoveListener<ToggleDefensiveStanceEvent>(OnToggleDefensiveStance);
		evtMgr.RemoveListener<SendMessageEvent>(OnSendMessage);
		evtMgr.RemoveListener<UnitEnterMechEvent>(OnUnitEnterMech);
		evtMgr.RemoveListener<UnitExitMechEvent>(OnUnitExitMech);
		evtMgr.RemoveListener<ConfusedEvent>(OnConfused);
	}

	//----------------------------------------
	public UnitEntity FindUnitEntityByID(int unitID)
	{
		UnitEntity unitEnt;
		// TryGetValue leaves unitEnt at its default (null) when the id is unknown, so callers get
		// null rather than an exception.
		units.TryGetValue(unitID, out unitEnt);
		return unitEnt;
	}

	//----------------------------------------
	public UnitEntity FindUnitEntityByHexID(int hexID)
	{
		// Goes through the unit data to turn a hex into a unit id. Returns null when no unit
		// stands on the hex or when the unit has no entity yet.
		Unit unit = unitData.FindUnitByHexID(hexID);
		if (unit != null)
		{
			return FindUnitEntityByID(unit.id);
		}
		
		return null;
	}

	//----------------------------------------
	public UnitEntity FindClosestUnitEntity(Vector3 target, string dirStructureName)
	{
		UnitEntity closeUnit = null;
		float minMagnitude = float.PositiveInfinity;
		// Linear scan over every entity, keeping the nearest one whose resourcePath begins with
		// the given prefix. With distances 5 and 3 it returns the second. On an exact tie the
		// strict comparison keeps whichever came first in dictionary order. Returns null when
		// nothing matches.
		foreach (UnitEntity unitEnt in units.Values)
		{
			if (unitEnt.Unit.resourcePath.StartsWith(dirStructureName))
			{
				float magnitude = Vector3.Distance(unitEnt.gameObject.transform.position, target);
				if (magnitude < minMagnitude)
				{
					closeUnit = unitEnt;
					minMagnitude = magnitude;
				}
			}
		}

		return closeUnit;
	}

	//----------------------------------------
	public UnitEntity FindClosestUnitEntity(Vector3 target, Player.Type playerType)
	{
		UnitEntity closeUnit = null;
		float minMagnitude = float.PositiveInfinity;
		foreach (UnitEntity unitEnt in units.Values)
		{
			// The Unity null check skips entities whose GameObject was destroyed but is still in
			// the map. Each survivor's owner type is looked up through playerData, so this must
			// not run before a quest is created.
			if (unitEnt != null && playerType == playerData.GetPlayerByID(unitEnt.Unit.playerID).type)
			{
				float magnitude = Vector3.Distance(unitEnt.gameObject.transform.position, target);
				if (magnitude < minMagnitude)
				{
					closeUnit = unitEnt;
					minMagnitude = magnitude;
				}
			}
		}

		return closeUnit;
	}

	//----------------------------------------
	private void OnCreateQuest(CreateQuestEvent evt)
	{
		// These are stored before AddUnit runs, because AddUnit reads hexData for placement and
		// playerData for statistics.
		hexData = evt.quest.hexData;
		unitData = evt.quest.unitData;
		playerData = evt.quest.playerData;

		// Statistics are reset before units are added, since AddUnit counts human units into
		// LevelStatistics.
		LevelStatistics.Reset();
		LevelStatistics.Mode = evt.quest.gameMode;

		if (unitData != null)
		{
			foreach (Unit unit in unitData.units)
			{
				AddUnit(unit, unit.hexID);
			}
		}
	}

	//----------------------------------------
	private void OnDestroyQuest(DestroyQuestEvent evt)
	{
		// Data references are cleared first. After this, handlers that reach hexData or playerData
		// would fail until the next quest.
		hexData = null;
		unitData = null;
		playerData = null;
		
		foreach (UnitEntity unitEnt in units.Values)
		{
			// Entities already destroyed elsewhere test false here and are skipped. The map is
			// then cleared in one step instead of removing entries during the loop.
			if (unitEnt)
			{
				GameObject.Destroy(unitEnt.gameObject);
			}
		}
		units.Clear();
	}

	//----------------------------------------
	private void OnUnitSpawn(UnitSpawnEvent evt)
	{
		EventManager evtMgr = EventManager.Instance;

		// The entity is placed at the origin hex, not the destination. When the two differ, the
		// MoveAction appended below walks it from origin to destination.
		UnitEntity unitEnt = AddUnit(evt.unit, evt.originHexID);
		if (unitEnt)
		{
			if (unitEnt.animation)
			{
				// AlwaysAnimate keeps the animation running when the unit is off screen, so waits
				// on animation end still complete. The same setting is applied before most
				// sequences in this class.
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			// isSpawning and the disabled colliders stay in place until the batch's last step
			// re-enables them, so the unit cannot be hit or clicked mid-spawn.
			unitEnt.isSpawning = true;

			Collider[] colliders = unitEnt.GetComponentsInChildren<Collider>();
			foreach (Collider collider in colliders)
			{
				collider.enabled = false;
			}

			// Only spawns flagged waitFinish block the engine. The matching unblock is appended at
			// the very end of the batch.
			if (evt.waitFinish)
			{
				evtMgr.SendEvent(new BlockEngineUpdateEvent());
			}

			MonoBehaviour unitEntReceiver = unitEnt.GetReceiver("OnSpawn") as MonoBehaviour;
			// A unit that plays its own OnSpawn routine, or is kept invisible, starts hidden.
			// Otherwise it is shown in the else branch below.
			if (evt.onSpawn || evt.keepInvisible)
			{
				unitEnt.SetVisible(false);
			}

			BatchAction action = new BatchAction();
			action.Append(delegate()
			{
				// Units whose object name contains WormA02 play Emerge and then queue IdleNormal;
				// other units skip this step.
				if (unitEnt.gameObject.name.Contains("WormA02"))
				{
					unitEnt.animation.Play("Emerge");
					unitEnt.animation.PlayQueued("IdleNormal");
				}
			});
			if (unitEntReceiver && evt.onSpawn)
			{
				// existOnMap is true when the unit spawns where it will stay, and false when it
				// still has to move in from the origin hex.
				bool existOnMap = evt.unit.hexID == evt.originHexID;
				action.Append(unitEntReceiver, "OnSpawn", existOnMap);

				// An identity rotation means no facing was set. In that case an AI unit is turned
				// about its vertical axis only, toward the nearest human unit, keeping its x and z
				// angles.
				if (unitEnt.transform.rotation == Quaternion.identity && playerData.GetPlayerByID(unitEnt.Unit.playerID).type == Player.Type.AI)
				{
					UnitEntity closeUnit = FindClosestUnitEntity(unitEnt.transform.position, Player.Type.Human);
					if (closeUnit != null)
					{
						Quaternion targetRotation = Quaternion.LookRotation(closeUnit.transform.position - unitEnt.transform.position);
						Vector3 rotation = unitEnt.transform.rotation.eulerAngles;
						unitEnt.transform.rotation = Quaternion.Euler(new Vector3(rotation.x, targetRotation.eulerAngles.y, rotation.z));
					}
				}
			}
			else if (!evt.keepInvisible)
			{
				unitEnt.SetVisible(true);
			}

			// A unit that cannot move stays on the origin hex even when its hexID differs.
			if (evt.unit.hexID != evt.originHexID && evt.unit.CanMove)
			{
				GameHexRenderer hexRenderer = this.gameObject.GetComponent<GameHexRenderer>();

				// Two-entry path from origin to destination, the same shape OnUnitMove builds, so
				// the MoveAction steps once between them.
				List<HexEntity> path = new List<HexEntity>(2);
				path.Add(hexRenderer.FindHexByID(evt.originHexID));
				path.Add(hexRenderer.FindHexByID(evt.unit.hexID));

				action.Append(new MoveAction(unitEnt, path, null, null));
			}

			action.Append(delegate()
			{
				unitEnt.isSpawning = false;
				Collider[] spawnColliders = unitEnt.GetComponentsInChildren<Collider>();
				foreach (Collider collider in spawnColliders)
				{
					collider.enabled = true;
				}
			});

			if (evt.waitFinish)
			{
				action.Append(delegate()
				{
					evtMgr.SendEvent(new UnblockEngineUpdateEvent());
				});
			}
			
			// The coroutine runs on the unit entity, so destroying that object also stops its
			// pending steps.
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnUnitMove(UnitMoveEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt != null)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());

			Unit unit = unitEnt.Unit;

			GameHexRenderer hexMdl = this.gameObject.GetComponent<GameHexRenderer>();

			// The path begins with the unit's current hex, followed by the event's hexes. For a
			// unit on hex 4 and evt.path [5, 6] it becomes [4, 5, 6]. Capacity is path count plus
			// one for that first entry.
			List<HexEntity> path = new List<HexEntity>(evt.path.Count + 1);
			path.Add(hexMdl.FindHexByID(unit.hexID));
			foreach (int hexID in evt.path)
			{
				HexEntity hexEnt = hexMdl.FindHexByID(hexID);
				path.Add(hexEnt);
			}

			BatchAction action = new BatchAction();
			// WaitSpawn heads most batches so that a move, attack or animation does not start on
			// an entity that is still spawning.
			action.Append(Action.WaitSpawn(unitEnt));
			action.Append(new MoveAction(unitEnt, path, evt.moveAnim, evt.speedScale));
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnUnitTeleport(UnitTeleportEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt && evt.hexID >= 0)
		{
			// Teleport is immediate, with no batch or engine block. A negative hexID is ignored.
			unitEnt.transform.position = hexData.GetHexPosition(evt.hexID);
		}
	}

	//----------------------------------------
	private void OnUnitTrigger(UnitTriggerEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());
			
			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(unitEnt));
			// The unit turns toward the triggered hex, receives OnInteract, plays Interact, then
			// returns to IdleNormal before the engine is unblocked.
			Hex hex = hexData.GetHex(evt.hexID);
			Vector3 targetPos = hexData.GetHexPosition(hex);
			action.Append(new TurnAction(unitEnt, targetPos, false));
			action.Append(delegate()
			{
				unitEnt.SendMessage("OnInteract", SendMessageOptions.DontRequireReceiver);
			});
			action.Append(new Action(unitEnt.animation, "Interact", true, false, true));
			action.Append(new Action(unitEnt.animation, "IdleNormal", true, true, false));
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnUnitEnterMech(UnitEnterMechEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			// Deactivating the object hides the unit while it is inside a mech. Its entry stays in
			// the map, so OnUnitExitMech can find and reactivate it.
			unitEnt.gameObject.SetActive(false);
		}
	}

	//----------------------------------------
	private void OnUnitExitMech(UnitExitMechEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			unitEnt.gameObject.SetActive(true);
		}
	}

	//----------------------------------------
	private void OnUnitAttack(UnitAttackEvent evt)
	{
		UnitEntity attackerEnt = FindUnitEntityByID(evt.unitID);
		UnitEntity targetEnt = FindUnitEntityByID(evt.targetID);
		// Both entities must exist; an attack on a missing target produces no sequence and no
		// engine block.
		if (attackerEnt && targetEnt)
		{
			if (attackerEnt.animation)
			{
				attackerEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			if (targetEnt.animation)
			{
				targetEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());
			
			Unit attacker = attackerEnt.Unit;
			Unit target = targetEnt.Unit;
			
			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(attackerEnt));
			action.Append(Action.WaitSpawn(targetEnt));

			if (attacker.CanMove)
			{
				action.Append(new TurnAction(attackerEnt, targetEnt.transform.position, false));
			}
			
			Attack attack = attackerEnt.GetAttack(evt.attackName);
			string anim = attack.animationName;
			// An attack with no animation name falls back to AttackNormal; OnHexAttack does the
			// same.
			if (string.IsNullOrEmpty(anim))
			{
				anim = "AttackNormal";
			}
			// The attack clip is rewound if it is already playing and set to play once, so it
			// restarts from its first frame and ends instead of looping.
			if (attackerEnt.animation.IsPlaying(anim))
			{
				attackerEnt.animation.Rewind(anim);
			}
			if (attackerEnt.animation[anim] != null)
			{
				attackerEnt.animation[anim].wrapMode = WrapMode.Once;
			}
			action.Append(new Action(attackerEnt.animation, anim, true, false, false));
			action.Append(new AttackAction(attackerEnt, targetEnt, evt.attackName));
			action.Append(new Action(attackerEnt.animation, "IdleNormal", false, true, false));

			// The target turns back toward the attacker only if it can move.
			if (target.CanMove)
			{
				action.Append(new TurnAction(targetEnt, attackerEnt.transform.position, true));
			}

			action.Append(delegate()
			{
				targetEnt.SendMessage("OnPreDamage", SendMessageOptions.DontRequireReceiver);
			});
			// The target's reaction depends on the outcome. A killing blow sends OnPreDeath and
			// plays Submerge (for WormA02) or Death. An active defensive stance plays the special
			// reaction, then the special idle. Any other hit plays ReactionMinor, then IdleNormal.
			if (evt.targetDies)
			{
				action.Append(delegate()
				{
					targetEnt.SendMessage("OnPreDeath", SendMessageOptions.DontRequireReceiver);
				});
				if (targetEnt.gameObject.name.Contains("WormA02"))
				{
					action.Append(new Action(targetEnt.animation, "Submerge", false, false, true));
				}
				else
				{
					action.Append(new Action(targetEnt.animation, "Death", false, false, true));
				}
			}
			else if (target.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance))
			{
				action.Append(new Action(targetEnt.animation, "AttackSpecialReaction", true, false, true));
				action.Append(new Action(targetEnt.animation, "AttackSpecialIdle", true, true, false));
			}
			else
			{
				action.Append(new Action(targetEnt.animation, "ReactionMinor", true, false, true));
				action.Append(new Action(targetEnt.animation, "IdleNormal", true, true, false));
			}
			// The engine is unblocked before OnDamage is sent, so the damage message is the last
			// step in the batch.
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			action.Append(delegate()
			{
				targetEnt.SendMessage("OnDamage", SendMessageOptions.DontRequireReceiver);
			});

			// The whole sequence runs on the attacker, so both units' animations are driven from
			// the attacker's coroutine.
			attackerEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnHexAttack(HexAttackEvent evt)
	{
		UnitEntity attackerEnt = FindUnitEntityByID(evt.unitID);
		GameHexRenderer hexMdl = this.gameObject.GetComponent<GameHexRenderer>();
		// The hex entity comes from the GameHexRenderer on the same GameObject. Nothing happens if
		// the hex or the attacker is missing.
		HexEntity hexEnt = hexMdl.FindHexByID(evt.hexID);
		if (attackerEnt && hexEnt)
		{
			if (attackerEnt.animation)
			{
				attackerEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());
			
			Unit attacker = attackerEnt.Unit;
			
			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(attackerEnt));
			if (attacker.CanMove)
			{
				action.Append(new TurnAction(attackerEnt, hexEnt.transform.position, false));
			}
			
			Attack attack = attackerEnt.GetAttack(evt.attackName);
			string anim = attack.animationName;
			if (string.IsNullOrEmpty(anim))
			{
				anim = "AttackNormal";
			}
			action.Append(new Action(attackerEnt.animation, anim, true, false, false));
			action.Append(new AttackAction(attackerEnt, hexEnt, evt.attackName));
			action.Append(new Action(attackerEnt.animation, "IdleNormal", false, true, false));
			
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});

			attackerEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnDoomSpin(DoomSpinEvent evt)
	{
		// Capacity matches the id count, but only ids with a live entity are kept.
		List<UnitEntity> targetEnts = new List<UnitEntity>(evt.targetIDs.Count);
		foreach (int targetID in evt.targetIDs)
		{
			UnitEntity targetEnt = FindUnitEntityByID(targetID);
			// A target id missing from the map gives null and is skipped, so it is not rendered.
			if (!targetEnt)
			{
				continue;
			}
			if (targetEnt.animation)
			{
				targetEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			targetEnts.Add(targetEnt);
		}

		UnitEntity attackerEnt = FindUnitEntityByID(evt.attackerID);
		// With no resolvable target the spin is skipped entirely and the engine is never blocked.
		if (attackerEnt && targetEnts.Count > 0)
		{
			if (attackerEnt.animation)
			{
				attackerEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());

			Unit attacker = attackerEnt.Unit;

			// attackAction plays the attack and idle animations and fires the attack on every
			// target. The separate action below handles the delay, the full turn and the unblock,
			// so the two can run side by side.
			BatchAction attackAction = new BatchAction();
			attackAction.Append(Action.WaitSpawn(attackerEnt));
			attackAction.Append(new Action(attackerEnt.animation, "AttackNormal", false, false, false));
			attackAction.Append(new AttackAction(attackerEnt, targetEnts, "DoomSpin"));
			attackAction.Append(new Action(attackerEnt.animation, "IdleNormal", false, true, false));

			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(attackerEnt));
			
			if (attacker.CanMove)
			{
				DoomSpinAttack attack = (DoomSpinAttack)attackerEnt.GetAttack("DoomSpin");
				// The attack object is stamped with the attacker's player id before the spin
				// starts.
				attack.playerID = attackerEnt.Unit.playerID;

				// The 360-degree turn starts only after the attack's initialBulletDelay and uses
				// the turn speed of the DoomSpin special ability. A unit that cannot move skips
				// both and only unblocks.
				action.Append(Action.WaitSeconds(attack.initialBulletDelay));
				action.Append(new TurnAction(attackerEnt, 360.0f, attacker.GetSpecialAbility(SpecialAbility.Type.DoomSpin).turnSpeed));
			}

			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			
			// The attacker first faces the first target. Only then are both batches started
			// together as separate coroutines.
			BatchAction initBatch = new BatchAction();
			initBatch.Append(new TurnAction(attackerEnt, targetEnts[0].transform.position, false));
			initBatch.Append(delegate()
			{
				attackerEnt.StartCoroutine(action);
				attackerEnt.StartCoroutine(attackAction);
			});

			attackerEnt.StartCoroutine(initBatch);
		}
	}

	//----------------------------------------
	private void OnUnitPlayAnimation(UnitPlayAnimationEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());
			
			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(unitEnt));
			
			for (int i = 0; i < evt.animations.Count; i++)
			{
				string anim = evt.animations[i];
				// Every clip after the first cross-fades from the previous one.
				bool crossfade = i > 0;
				bool waitFinish = evt.waitFinish;

				if (unitEnt.animation[anim] != null)
				{
					// Only the last clip's wrap mode is set: Loop when loopLast is set, otherwise
					// Once. A looping last clip never finishes, so waitFinish is cleared for it.
					// For [A, B] with loopLast, A waits according to evt.waitFinish, while B loops
					// and does not wait.
					if (i == evt.animations.Count - 1)
					{
						if (evt.loopLast)
						{
							unitEnt.animation[anim].wrapMode = WrapMode.Loop;
						}
						else
						{
							unitEnt.animation[anim].wrapMode = WrapMode.Once;
						}
						waitFinish &= !evt.loopLast;
					}
				}
				else
				{
					// A missing clip is logged but still appended, so the rest of the list still
					// plays.
					Debug.LogError("Missing animation: " + anim + " on object " + unitEnt.name + " not found.");
				}

				action.Append(new Action(unitEnt.animation, anim, false, crossfade, waitFinish));
			}

			action.Append(delegate()
			{
				// A FinishAnimationEvent is sent for each requested name, in order, and the engine
				// is unblocked afterwards.
				foreach (string animName in evt.animations)
				{
					evtMgr.SendEvent(new FinishAnimationEvent(evt.unitID, animName));
				}
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnUnitPlaySound(UnitPlaySoundEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());
			
			// A unit without an AudioSource gets one, configured with the unit sound defaults,
			// before the sound step is queued.
			AudioSource aud = unitEnt.audio;
			if (aud == null)
			{
				aud = unitEnt.gameObject.AddComponent<AudioSource>();
				AudioDefaults.SetAudioSourceDefault(aud, AudioDefaults.SoundEffectDefault.Unit);
			}

			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(unitEnt));
			action.Append(new Action(aud, evt.soundName, evt.waitFinish));
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnHealUnit(HealUnitEvent evt)
	{
		int unitID = evt.unitID;
		UnitEntity unitEnt = this.FindUnitEntityByID(unitID);
		if (unitEnt)
		{
			unitEnt.SendMessage("OnHeal", SendMessageOptions.DontRequireReceiver);
		}
	}

	//----------------------------------------
	private void OnDamageUnit(DamageUnitEvent evt)
	{
		UnitEntity attackerEnt = FindUnitEntityByID(evt.attackerID);
		UnitEntity targetEnt = FindUnitEntityByID(evt.targetID);
		// isBeingDamaged makes a second damage event ignored while a reaction is still playing.
		// The flag is cleared only in the batch's last step.
		if (targetEnt && !targetEnt.isBeingDamaged)
		{
			if (targetEnt.animation)
			{
				targetEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}

			targetEnt.isBeingDamaged = true;
			
			BatchAction action = new BatchAction();
			if (attackerEnt)
			{
				action.Append(Action.WaitSpawn(attackerEnt));
			}
			action.Append(Action.WaitSpawn(targetEnt));

			if (targetEnt.Unit.CanMove && attackerEnt != null)
			{
				// The aim point takes the target's own height, so the turn toward the attacker
				// differs only horizontally.
				Vector3 targetPos = attackerEnt.transform.position;
				targetPos.y = targetEnt.transform.position.y;
				action.Append(new TurnAction(targetEnt, targetPos, true));
			}
			
			action.Append(delegate()
			{
				targetEnt.isMovementPaused = true;
			});
			
			action.Append(delegate()
			{
				targetEnt.SendMessage("OnPreDamage", SendMessageOptions.DontRequireReceiver);
			});
			action.Append(new Action(targetEnt.animation, "ReactionMinor", true, false, true));
			action.Append(new Action(targetEnt.animation, "IdleNormal", true, true, false));

			action.Append(delegate()
			{
				targetEnt.SendMessage("OnDamage", SendMessageOptions.DontRequireReceiver);
				targetEnt.isMovementPaused = false;
				targetEnt.isBeingDamaged = false;
			});
			targetEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnUnitDestroy(UnitDestroyEvent evt)
	{
		int unitID = evt.unitID;
		UnitEntity unitEnt = FindUnitEntityByID(unitID);
		UnitEntity attackerEnt = FindUnitEntityByID(evt.attackerID);

		if (unitEnt)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			// A unit still in a damage reaction has all its coroutines stopped. This keeps that
			// batch from later sending OnDamage or resetting its flags while the death sequence
			// runs.
			if (unitEnt.isBeingDamaged)
			{
				unitEnt.StopAllCoroutines();
			}
			// Each destroyed AI-owned unit adds one to EnemiesDefeated, counted when the event
			// arrives rather than when the animation ends.
			if (playerData.GetPlayerByID(unitEnt.Unit.playerID).type == Player.Type.AI)
			{
				LevelStatistics.EnemiesDefeated++;
			}

			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(unitEnt));
			if (attackerEnt)
			{
				action.Append(Action.WaitSpawn(attackerEnt));
			}
			if (evt.playDeathAnim)
			{
				if (evt.sendOnDeath)
				{
					// OnPreDeath is sent at once, not queued, so receivers hear it before any
					// waiting starts.
					unitEnt.SendMessage("OnPreDeath", SendMessageOptions.DontRequireReceiver);
				}
				if (unitEnt.gameObject.name.Contains("WormA02"))
				{
					action.Append(new Action(unitEnt.animation, "Submerge", false, false, true));
				}
				else
				{
					action.Append(new Action(unitEnt.animation, "Death", false, false, true));
				}
			}
			// When OnDeath is requested and the unit has a receiver for it, removing the
			// GameObject is left to that receiver; otherwise the object is destroyed here. In both
			// cases the map entry is removed as the final step.
			if (evt.sendOnDeath && unitEnt.HasReceiver("OnDeath"))
			{
				action.Append(delegate()
				{
					unitEnt.SendMessage("OnDeath");
				});
			}
			else
			{
				action.Append(delegate()
				{
					GameObject.Destroy(unitEnt.gameObject);
				});
			}
			action.Append(delegate()
			{
				units.Remove(unitID);
			});

			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnToggleStun(ToggleStunEvent evt)
	{
		int unitID = evt.unitID;
		UnitEntity unitEnt = this.FindUnitEntityByID(unitID);
		if (unitEnt)
		{
			unitEnt.SendMessage("OnStun", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//----------------------------------------
	private void OnToggleDefensiveStance(ToggleDefensiveStanceEvent evt)
	{
		int unitID = evt.unitID;
		UnitEntity unitEnt = this.FindUnitEntityByID(unitID);
		if (unitEnt)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			// The stance flag is read from the unit data after the toggle: active plays the
			// transition into the special idle, inactive plays the transition out to IdleNormal.
			bool stanceActive = unitEnt.Unit.IsSpecialAbilityActive(SpecialAbility.Type.DefensiveStance);
			
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());
			
			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(unitEnt));
			if (stanceActive)
			{
				action.Append(new Action(unitEnt.animation, "AttackSpecialIn", false, false, true));
				action.Append(new Action(unitEnt.animation, "AttackSpecialIdle", false, true, false));
			}
			else
			{
				action.Append(new Action(unitEnt.animation, "AttackSpecialOut", false, false, true));
				action.Append(new Action(unitEnt.animation, "IdleNormal", false, true, false));
			}
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnToggleStealth(ToggleStealthEvent evt)
	{
		int unitID = evt.unitID;
		UnitEntity unitEnt = FindUnitEntityByID(unitID);
		if (unitEnt)
		{
			ToggleStealth(unitEnt);
		}
	}

	//----------------------------------------
	private void OnBreakStealth(BreakStealthEvent evt)
	{
		int unitID = evt.unitID;
		int targetID = evt.targetID;
		UnitEntity unitEnt = FindUnitEntityByID(unitID);
		UnitEntity targetEnt = FindUnitEntityByID(targetID);
		if (unitEnt && targetEnt)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			if (targetEnt.animation)
			{
				targetEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());

			Unit unit = unitEnt.Unit;
			Unit target = targetEnt.Unit;
			
			// The target's stealth state is applied immediately. Then both units turn toward each
			// other and react in two batches that run at the same time.
			ToggleStealth(targetEnt);
			
			BatchAction action = new BatchAction();
			if (unit.CanMove)
			{
				action.Append(new TurnAction(unitEnt, targetEnt.transform.position, true));
			}
			action.Append(new Action(unitEnt.animation, "ReactionMinor", false, false, true));
			action.Append(new Action(unitEnt.animation, "IdleNormal", true, true, false));

			BatchAction targetAction = new BatchAction();
			if (target.CanMove)
			{
				targetAction.Append(new TurnAction(targetEnt, unitEnt.transform.position, true));
			}
			targetAction.Append(new Action(targetEnt.animation, "ReactionMinor", false, false, false));
			targetAction.Append(new Action(targetEnt.animation, "IdleNormal", true, true, false));
			
			// Only the breaking unit's batch carries the unblock step; the target's reaction runs
			// alongside it.
			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});

			unitEnt.StartCoroutine(action);
			targetEnt.StartCoroutine(targetAction);
		}
	}

	//----------------------------------------
	private void OnSendMessage(SendMessageEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			if (unitEnt.animation)
			{
				unitEnt.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
			EventManager evtMgr = EventManager.Instance;
			evtMgr.SendEvent(new BlockEngineUpdateEvent());

			BatchAction action = new BatchAction();
			action.Append(Action.WaitSpawn(unitEnt));

			// With waitFinish, the step goes through the component named compName and the batch
			// waits on it. Otherwise the message is sent through SendMessage with no receiver
			// required, and the batch moves on.
			if (evt.waitFinish)
			{
				action.Append((MonoBehaviour)unitEnt.GetComponent(evt.compName), evt.msgName, evt.msgValue);
			}
			else
			{
				action.Append(delegate()
				{
					unitEnt.SendMessage(evt.msgName, evt.msgValue, SendMessageOptions.DontRequireReceiver);
				});
			}

			action.Append(delegate()
			{
				evtMgr.SendEvent(new UnblockEngineUpdateEvent());
			});
			unitEnt.StartCoroutine(action);
		}
	}

	//----------------------------------------
	private void OnConfused(ConfusedEvent evt)
	{
		UnitEntity unitEnt = FindUnitEntityByID(evt.unitID);
		if (unitEnt)
		{
			if (evt.confused)
			{
				Vector3 position;
				// The effect is placed at the unit's EnemyHealthBar child when there is one, or
				// else at the top corner of the object's renderer bounds.
				Transform healthBarTrans = unitEnt.transform.Find("EnemyHealthBar");
				if (healthBarTrans)
				{
					position = healthBarTrans.position;
				}
				else
				{
					position = unitEnt.gameObject.GetRendererBounds().max;
				}
				ParticleSystem confused = (ParticleSystem)GameObject.Instantiate(TelneRenCache.Load<ParticleSystem>(confusedParticle), position, Quaternion.identity);
				// The instance is named Confused and parented to the unit so that the removal
				// branch can find it by that name.
				confused.name = "Confused";
				confused.transform.parent = unitEnt.transform;
			}
			else
			{
				Transform confusedTrans = unitEnt.transform.Find("Confused");
				if (confusedTrans)
				{
					GameObject confused = confusedTrans.gameObject;
					// The old effect is renamed so a new Confused effect is not mistaken for it.
					// Its particles are stopped, including children, and the object is destroyed
					// two seconds later so the existing particles can fade.
					confused.name = "Confused (old)";
					confused.particleSystem.Stop(true);
					GameObject.Destroy(confused, 2.0f);
				}
			}
		}
	}

	//----------------------------------------
	IEnumerator SendOnDamage(UnitEntity unitEnt)
	{
		// Waiting one frame lets the UnitEntity finish setting up before OnDamage reaches it.
		yield return null; //can't send messages in Awake()
		unitEnt.SendMessage("OnDamage", SendMessageOptions.DontRequireReceiver);
	}

	//----------------------------------------
	private void SetChildrenActive(Transform unit, bool active)
	{
		// Sets only the direct children active or inactive; the unit's own GameObject is
		// untouched.
		for (int i = 0; i < unit.childCount; i++)
		{
			unit.GetChild(i).gameObject.SetActive(active);
		}
	}

	//----------------------------------------
	private void ToggleStealth(UnitEntity unitEnt)
	{
		Unit unit = unitEnt.Unit;
		bool stealthed = unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth);
		// Index 1 of each MaterialList is used while stealth is active and index 0 otherwise, so
		// the call matches the unit's current state whichever way it toggled. Renderers without a
		// MaterialList keep their material.
		int matIndex = stealthed ? 1 : 0;
		
		Renderer[] renderers = unitEnt.GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers)
		{
			if (renderer)
			{
				MaterialList matList = renderer.GetComponent<MaterialList>();
				if (matList)
				{
					renderer.material = matList[matIndex];
				}
			}
		}
		
		// The stealth effect is spawned at the unit's position but not parented, so it stays where
		// the unit was.
		GameObject.Instantiate(TelneRenCache.Load<GameObject>(stealthParticle), unitEnt.transform.position, Quaternion.identity);
	}

	//----------------------------------------
	private UnitEntity AddUnit(Unit unit, int hexID)
	{
		// A missing prefab logs an error and returns null. No entity is created and no map entry
		// is made, and OnUnitSpawn's null check then skips the whole sequence.
		UnityEngine.Object prefab = TelneRenSceneCache.Instance.Get(unit.resourcePath);
		if (!prefab)
		{
			Debug.LogError("Resource does not exist! " + unit.resourcePath);
			return null;
		}

		GameObject go = (GameObject)GameObject.Instantiate(prefab);

		//Copy the emotions from unit default
		UnitDefault unitDef = go.GetComponent<UnitDefault>();
		if (unitDef)
		{
			unit.Emotions = unitDef.unit.Emotions;
			GameObject.Destroy(unitDef);
		}

		go.name = string.Format("Unit_{0}_{1}", unit.id, prefab.name);
		go.transform.parent = this.transform;
		
		Hex hex = hexData.GetHex(hexID);
		// Position defaults to the hex centre. A non-zero stored position, a non-zero scale and a
		// non-identity rotation each override the prefab or hex value; zero and identity mean "not
		// set".
		go.transform.position = hexData.GetHexPosition(hex);
		
		if (unit.position != Vector3.zero)
		{
			go.transform.position = unit.position;
		}
		if (unit.scale != Vector3.zero)
		{
			go.transform.localScale = unit.scale;
		}
		if (unit.rotation != Quaternion.identity)
		{
			go.transform.localRotation = unit.rotation;
		}

		UnitEntity unitEnt = go.AddComponent<UnitEntity>();
		unitEnt.Unit = unit;
		// Registration happens before the damage message and the statistics, so later lookups by
		// id find this entity.
		units.Add(unit.id, unitEnt);

		// A living unit that starts below full health is sent OnDamage one frame later so it can
		// show its damage state from the start.
		if (unit.Living && unit.health < unit.maxHealth)
		{
			StartCoroutine(SendOnDamage(unitEnt));
		}

		// Only units owned by a human player are added to LevelStatistics.
		if (playerData.GetPlayerByID(unit.playerID).type == Player.Type.Human)
		{
			LevelStatistics.AddUnit(unit);
		}

		return unitEnt;
	}
}
