/*
 * Runs a worm boss as a state machine stepped from Update. Start caches the quest's data stores,
 * finds the worm on wormHexID, switches off its own FSM, wakes it and sets up three worm holes
 * with web counters. Each turn it melees human units in reach; when health falls past the next
 * retreat threshold, or nothing is in reach, it spawns adds, submerges, and later emerges at
 * another hole and web-attacks every visible human unit. Webbed units are tracked as WormWeb
 * objects, each human one with a per-hex interactive generator, and a hole collecting three or
 * more webs forces the worm to spend a turn unwebbing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class WormEncounter : Encounter
{
	public int wormHexID = -1;
	/// <summary>
	/// With maxNumberOfAdds, passed to UnityEngine.Random.Range(int, int), whose upper bound is
	/// exclusive, so the defaults give 3 or 4 adds.
	/// </summary>
	public int minNumberOfAdds = 3;
	public int maxNumberOfAdds = 5;
	/// <summary>
	/// Health fractions checked only at index 0; each one crossed is removed. At 60 of 100 health,
	/// 0.85 triggers a retreat, and 0.7 still triggers the next one.
	/// </summary>
	public List<float> retreatThresholds = new List<float>{0.85f, 0.7f, 0.55f, 0.4f, 0.25f, 0.1f};
	/// <summary>
	/// Exactly three entries are read by index; they must be distinct, since Start adds them to a
	/// dictionary with Add, which throws on a duplicate key.
	/// </summary>
	public List<int> wormHoleHexIDs = new List<int>{-1, -1, -1};
	/// <summary>
	/// Matched by index to wormHoleHexIDs; each unit receives its hole's OnWeb and OnUnweb
	/// messages.
	/// </summary>
	public List<int> wormHoleUnitIDs = new List<int>{-1, -1, -1};
	public List<Unit> addTemplates = new List<Unit>();
	private Unit worm;
	private Unit target;
	private State state;
	/// <summary>
	/// Turns left underground: 3 after a threshold retreat, 1 when nothing was in reach.
	/// </summary>
	private int retreatWait;
	/// <summary>
	/// Hex the worm submerged from, so it resurfaces elsewhere.
	/// </summary>
	private int lastHexID;
	private HexData hexData;
	private PlayerData playerData;
	private UnitData unitData;
	private GeneratorData generatorData;
	private List<WormWeb> webs = new List<WormWeb>();
	/// <summary>
	/// Per hole, webs counted from web attacks on units two hexes away; reset when the worm emerges
	/// there with 3 or more.
	/// </summary>
	private Dictionary<int, int> wormHoleWebs = new Dictionary<int, int>();
	private Dictionary<int, int> hexToUnitID = new Dictionary<int, int>();

	
	public static WormEncounter Create()
	{
		return ScriptableObject.CreateInstance<WormEncounter>();
	}
	
	public override void Start()
	{
		hexData = quest.hexData;
		playerData = quest.playerData;
		unitData = quest.unitData;
		generatorData = quest.generatorData;

		worm = unitData.FindUnitByHexID(wormHexID);
		worm.fsmEnabled = false;
		
		wormHoleWebs.Add(wormHoleHexIDs[0], 0);
		wormHoleWebs.Add(wormHoleHexIDs[1], 0);
		wormHoleWebs.Add(wormHoleHexIDs[2], 0);
		hexToUnitID[wormHoleHexIDs[0]] = wormHoleUnitIDs[0];
		hexToUnitID[wormHoleHexIDs[1]] = wormHoleUnitIDs[1];
		hexToUnitID[wormHoleHexIDs[2]] = wormHoleUnitIDs[2];
		
		state = State.CheckHealth;

		worm.hibernate = false;
		EventManager.Instance.SendEvent(new WakeupResponse(0, quest.id, worm.id, false));
	}
	
	public override void Update()
	{
		// First see if unit is dead
		if(worm.IsDead)
		{
			IsFinished = true;
			return;
		}
		
		// Otherwise run some unit logic!
		worm.actionPoints = worm.actionPointsPerTurn;
		while (worm.actionPoints > 0)
		{
			switch(state)
			{
			case State.CheckHealth:
				CheckRetreatThreshold();
				break;
			case State.CheckMelee:
				FindMeleeTarget();
				break;
			case State.Retreat:
				DoRetreatAction();
				break;
			case State.Underground:
				WaitUnderground();
				break;
			case State.MeleeAttack:
				DoMeleeAttack();
				break;
			case State.WebAttack:
				DoWebAttack();
				break;
			case State.Webbed:
				UnwebSelf();
				break;
			case State.SpawnAdds:
				SpawnAddsState();
				break;
			}
		}
	}
	
	private void CheckRetreatThreshold()
	{
		if(retreatThresholds.Count > 0 && (float)worm.health / (float)worm.maxHealth <= retreatThresholds[0])
		{
			retreatThresholds.RemoveAt(0);
			// WaitUnderground decrements before testing, so 3 surfaces the worm on its third turn
			// underground and 1 on its first.
			retreatWait = 3;
			state = State.Retreat;
		}
		else
		{
			state = State.CheckMelee;
		}
	}
	
	private void FindMeleeTarget()
	{
		List<Unit> unitsInReach = new List<Unit>();
		// Reach is the hexagon of radius attackRange; stealthed units and units of non-human
		// players are skipped.
		foreach(Hex h in hexData.GetHexesInHexagon(worm.hexID, worm.attackRange))
		{
			Unit u = unitData.FindUnitByHexID(h.id);
			if(u != null && u.IsSpecialAbilityActive(SpecialAbility.Type.Stealth) == false)
			{
				Player p = playerData.GetPlayerByID(u.playerID);
				if(p.type == Player.Type.Human)
				{
					unitsInReach.Add(u);
				}
			}
		}

		// Mechs are preferred; otherwise the first unit in hexagon order.
		target = unitsInReach.Find(u => u.isAMech);
		// If no mech was found (or no units were found at all), just pick from one of the
		//   units we found
		target = target ?? System.Linq.Enumerable.FirstOrDefault(unitsInReach);

		if (target == null)
		{
			// With nothing in reach the worm retreats for one turn; the retreat also spawns adds.
			retreatWait = 1;
			state = State.Retreat;
			return;
		}
		
		state = State.MeleeAttack;
	}
	
	private void DoMeleeAttack()
	{
		int distance = hexData.GetDistance(worm.hexID, target.hexID);
		// 3 hexes away plays MeleeAttackFar, 2 or fewer MeleeAttackNear.
		string anim = distance > 2 ? "MeleeAttackFar" : "MeleeAttackNear";
		quest.AttackUnit(worm, target, worm.damage, anim);
		target = null;
		// Melee costs one point, not a whole turn, so with several points per turn the worm
		// attacks again after another health check.
		worm.actionPoints -= 1;
		state = State.CheckHealth;
	}
	
	private void DoWebAttack()
	{
		// Every living, awake, unstealthed human unit is hit by a zero-damage WebAttack.
		foreach(Unit unit in quest.FindUnitsByType(Player.Type.Human))
		{
			if(unit.IsDead || unit.hibernate)
			{
				continue;
			}
			
			if(unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
			{
				continue;
			}
			
			quest.AttackUnit(worm, unit, 0, "WebAttack");
			
			// Collect holes that are 2-hexes away from player units
			foreach(int wormHoleHexID in wormHoleHexIDs)
			{
				// A hole gains one web per unit standing two hexes away, so two such units add 2.
				if(hexData.GetDistance(wormHoleHexID, unit.hexID) == 2)
				{
					wormHoleWebs[wormHoleHexID] += 1;
					int wormHoleUnitID = hexToUnitID[wormHoleHexID];
					EventManager.Instance.SendEvent(new SendMessageResponse(0, quest.id, wormHoleUnitID, "OnWeb", null, false, null));
				}
			}
			
			// Web neighboring player mechs
			foreach(Hex n in hexData.GetNeighbours(unit.hexID))
			{
				// GetNeighbours can yield null entries, which are skipped.
				if(n == null)
				{
					continue;
				}
				Unit u = unitData.FindUnitByHexID(n.id);
				if(u != null && u != worm)
				{
					// Any neighbouring unit whose player is not NPC is webbed without waiting for
					// its animation.
					if(playerData.GetPlayerByID(u.playerID).type != Player.Type.NPC)
					{
						WebUnit(u, false);
					}
				}
			}
			
			// Web player
			WebUnit(unit, true);
		}
		// Like melee, the web attack costs one point.
		worm.actionPoints -= 1;
		state = State.CheckMelee;
	}
	
	private void DoRetreatAction()
	{
		lastHexID = worm.hexID;
		EventManager eventManager = EventManager.Instance;
		
		eventManager.SendEvent(new CameraTargetResponse(0, quest.id, worm.id, 0f, 0.5f));
		DoSpawnAdds();
		eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "Submerge", null, true, "WormBehaviour"));
		
		// Move Worm off any hex
		eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 0.5f, 0f));
		// Hex -1 takes the worm off the board; WaitUnderground then spends its turns.
		unitData.MoveUnit(worm.id, -1);
		eventManager.SendEvent(new UnitTeleportResponse(0, quest.id, worm.id, -1, false));
		worm.actionPoints -= worm.actionPointsPerTurn;
		state = State.Underground;
	}
	
	/// <summary>
	/// Spawns adds without submerging, spends the turn, then returns to melee checks.
	/// </summary>
	private void SpawnAddsState()
	{
		EventManager eventManager = EventManager.Instance;

		eventManager.SendEvent(new CameraTargetResponse(0, quest.id, worm.id, 0f, 0.5f));
		DoSpawnAdds();
		eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 0.5f, 0f));
		
		worm.actionPoints -= worm.actionPointsPerTurn;
		state = State.CheckMelee;
	}
	
	private void DoSpawnAdds()
	{
		EventManager eventManager = EventManager.Instance;
		
		// Find a good hex to spawn at
		List<Hex> hexes = hexData.GetHexesInHexagon(worm.hexID, 3);
		// The spawn point is the first hex exactly two away that is flat, walkable, visible, not
		// empty and free of units.
		Hex spawnHex = System.Linq.Enumerable.FirstOrDefault(hexes, h =>
			h.traversable &&
			h.los &&
			!h.empty &&
			hexData.GetHexHeight(h) == 0 &&
			hexData.GetDistance(worm.hexID, h.id) == 2 &&
			unitData.FindUnitByHexID(h.id) == null
		);
		
		if(spawnHex != null)
		{
			// Get valid spawn hexes and sort them by distance from the spawn hex
			List<Hex> validHexes = hexData.GetHexesInHexagon(worm.hexID, 5);
			// List.Sort is not stable, so hexes at equal distance from the spawn point can come in
			// any order.
			validHexes.Sort((h0, h1) => hexData.GetDistance(spawnHex.id, h0.id) - hexData.GetDistance(spawnHex.id, h1.id));
			
			// Then filter out invalid hexes to spawn
			validHexes.RemoveAll(h =>
				!h.traversable ||
				!h.los ||
				h.empty ||
				hexData.GetHexHeight(h) != 0 ||
				unitData.FindUnitByHexID(h.id) != null
			);
			
			// We don't want the first hex to be the spawn hex - so if it is, remove it from the front and move it to the back
			if(validHexes.Count > 1 && validHexes[0] == spawnHex)
			{
				validHexes.RemoveAt(0);
				validHexes.Add(spawnHex);
			}
			
			// Show the worm spawning its minions
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "StartSpawnAdds", hexData.GetHexPosition(spawnHex.id), true, "WormBehaviour"));
			
			// Spawn some adds
			int numberOfAdds = UnityEngine.Random.Range(minNumberOfAdds, maxNumberOfAdds);
			// Capped by free hexes: rolling 4 with 2 valid hexes spawns 2.
			numberOfAdds = System.Math.Min(numberOfAdds, validHexes.Count);
			for(int i = 0; i < numberOfAdds; i++)
			{
				// A template is picked at random for each add, so addTemplates must not be empty.
				int index = UnityEngine.Random.Range(0, addTemplates.Count);
				Unit addTemplate = addTemplates[index];
				Unit add = quest.CreateUnit(validHexes[i].id, addTemplate);
				if(add != null)
				{
					eventManager.SendEvent(new SpawnUnitResponse(0, quest.id, validHexes[i].id, validHexes[i].id, addTemplate, false, false, true));
					eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "SpawnAdd", new int[]{add.id, spawnHex.id, validHexes[i].id}, true, "WormBehaviour"));
				}
				else
				{
					// A failed creation stops the rest of the spawns.
					break;
				}
			}
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "StopSpawnAdds", null, true, "WormBehaviour"));
		}
	}
	
	private void WaitUnderground()
	{
		--retreatWait;
		if(retreatWait <= 0)
		{
			// Find new hex to spawn at
			int newHexID = -1;
			Extension.Shuffle(wormHoleHexIDs, 3);
			// After Extension.Shuffle, the first hole is taken unless it is the hex the worm left,
			// in which case the second; as holes are distinct, it never resurfaces where it went
			// down.
			newHexID = (lastHexID == wormHoleHexIDs[0]) ? wormHoleHexIDs[1] : wormHoleHexIDs[0];
			// A negative hole id leaves the worm underground; the turn is spent and the next one
			// retries.
			if(newHexID >= 0)
			{
				EventManager eventManager = EventManager.Instance;
				
				// Move worm to new hex
				unitData.MoveUnit(worm.id, newHexID);
				eventManager.SendEvent(new UnitTeleportResponse(0, quest.id, worm.id, newHexID, false));
				
				// change to new hex
				eventManager.SendEvent(new CameraTargetResponse(0, quest.id, worm.id, 0f, 0.5f));
				
				// If the hex has 3 or more webs attached, force an unweb
				bool forceUnweb = wormHoleWebs[newHexID] >= 3;
				if(forceUnweb)
				{
					wormHoleWebs[newHexID] = 0;
					int wormHoleUnitID = hexToUnitID[newHexID];
					eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "OnWeb", null, false, null));
					eventManager.SendEvent(new SendMessageResponse(0, quest.id, wormHoleUnitID, "OnUnweb", null, false, null));
				}
				eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "Emerge", forceUnweb, true, "WormBehaviour"));
				eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 0.5f, 0f));
				
				// Emerging without a forced unweb returns before spending points, so the worm
				// web-attacks in the same turn; a forced unweb ends the turn instead.
				if(forceUnweb)
				{
					state = State.Webbed;
				}
				else
				{
					state = State.WebAttack;
					return;
				}
			}
		}
		worm.actionPoints -= worm.actionPointsPerTurn;
	}
	
	/// <summary>
	/// Spends no points; the turn it costs is the one WaitUnderground charged on emerging.
	/// </summary>
	private void UnwebSelf()
	{
		EventManager eventManager = EventManager.Instance;
		
		eventManager.SendEvent(new CameraTargetResponse(0, quest.id, worm.id, 0f, 0f));
		
		eventManager.SendEvent(new SendMessageResponse(0, quest.id, worm.id, "OnUnweb", null, true, "OnWebAffectWorm"));
		
		eventManager.SendEvent(new CameraResumeResponse(0, quest.id, 0.5f, 0f));
		state = State.CheckHealth;
	}
	
	private void WebUnit(Unit unit, bool waitFinish)
	{
		WormWeb web = webs.Find(c => c.unit == unit);
		if(web == null)
		{
			// unit hasn't been webbed yet
			web = new WormWeb(unit);
			webs.Add(web);
			web.Apply();
			// Subscribed once per web, when it is first created, so the handler runs only once for
			// each web.
			web.OnUnweb += OnUnitWasUnwebbed;
		}
		else
		{
			// unit has been webbed before, just reset unweb time
			web.Reapply();
		}
		
		// Only webs on human-owned units get an interactive hex generator.
		if(playerData.GetPlayerByID(unit.playerID).type == Player.Type.Human)
		{
			AddWebGenerator(unit.hexID, web);
		}
		
		var eventManager = EventManager.Instance;
		// Being webbed breaks stealth.
		if(unit.IsSpecialAbilityActive(SpecialAbility.Type.Stealth))
		{
			unit.ToggleSpecialAbility(SpecialAbility.Type.Stealth);
			eventManager.SendEvent(new ToggleStealthResponse(0, quest.id, unit.id, false));
		}
		// The directly attacked unit's message waits on OnWebAffectUnit; neighbours are messaged
		// without waiting.
		if(waitFinish)
		{
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "OnWeb", null, true, "OnWebAffectUnit"));
		}
		else
		{
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "OnWeb", null, false, null));
		}
		eventManager.SendEvent(new UnitPropertyUpdateResponse(0, quest.id, unit));
	}
	
	private void UnwebUnit(Unit unit)
	{
		WormWeb web = webs.Find(c => c.unit == unit);
		if(web != null)
		{
			web.Unapply();
			webs.Remove(web);
			
			if(playerData.GetPlayerByID(unit.playerID).type == Player.Type.Human)
			{
				RemoveWebGenerator(web.hexID);
			}
			
			var eventManager = EventManager.Instance;
			eventManager.SendEvent(new SendMessageResponse(0, quest.id, unit.id, "OnUnweb", null, false, null));
			eventManager.SendEvent(new UnitPropertyUpdateResponse(0, quest.id, unit));
		}
	}
	
	private void AddWebGenerator(int hexID, WormWeb web)
	{
		// Reuses the hex's generator or creates one; it is disconnected while conditions and
		// reactions are added and reconnected at the end.
		HexGenerator hexGenerator = generatorData.GetGeneratorByHexID(hexID);
		if(hexGenerator == null)
		{
			hexGenerator = new HexGenerator();
			hexGenerator.hexID = hexID;
			generatorData.AddGenerator(hexGenerator, false);
		}
		generatorData.Disconnect(hexGenerator);
		
		// Condition and reaction share one name per hex, which lets RemoveWebGenerator find and
		// remove both.
		string connectionName = ConnectionName(hexID);
		
		var reaction = hexGenerator.GetReaction(connectionName) as WormWebReaction;
		if(reaction == null)
		{
			reaction = WormWebReaction.Create();
			reaction.autoReset = true;
			reaction.web = web;
			reaction.connections.Add(connectionName);
			hexGenerator.AddReaction(reaction);
		}
		
		var condition = hexGenerator.GetCondition(connectionName) as ToggleSwitchCondition;
		if(condition == null)
		{
			condition = ToggleSwitchCondition.Create();
			condition.autoReset = true;
			condition.autoResetState = true;
			condition.connections.Add(connectionName);
			hexGenerator.AddCondition(condition);
			
			// The hex becomes interactive only when its condition is first added.
			EventManager.Instance.SendEvent(new ToggleInteractiveHexResponse(0, quest.id, hexID, true));
		}
		
		generatorData.Connect(hexGenerator);
	}
	
	private void RemoveWebGenerator(int hexID)
	{
		HexGenerator hexGenerator = generatorData.GetGeneratorByHexID(hexID);
		if(hexGenerator != null)
		{
			generatorData.Disconnect(hexGenerator);
			
			string connectionName = ConnectionName(hexID);
			hexGenerator.RemoveCondition(connectionName);
			hexGenerator.RemoveReaction(connectionName);
			
			// The generator is dropped only when nothing else remains on it; otherwise it is
			// reconnected for its other conditions and reactions.
			if(hexGenerator.ConditionCount + hexGenerator.ReactionCount == 0)
			{
				generatorData.RemoveGenerator(hexGenerator, false);
			}
			else
			{
				generatorData.Connect(hexGenerator);
			}
			
			EventManager.Instance.SendEvent(new ToggleInteractiveHexResponse(0, quest.id, hexID, false));
		}
	}
	
	/// <summary>
	/// Runs when a WormWeb raises OnUnweb: undoes the web, forgets it, removes its hex generator
	/// and tells the client.
	/// </summary>
	private void OnUnitWasUnwebbed(WormWeb web)
	{
		web.Unapply();
		webs.Remove(web);
		RemoveWebGenerator(web.hexID);
			var eventManager = EventManager.Instance;
		eventManager.SendEvent(new SendMessageResponse(0, quest.id, web.unit.id, "OnUnweb", null, false, null));
		eventManager.SendEvent(new UnitPropertyUpdateResponse(0, quest.id, web.unit));
	}
	
	private string ConnectionName(int hexID)
	{
		// One name per hex: hex 12 gives __SYSTEM_WormWeb_12.
		return "__SYSTEM_WormWeb_" + hexID;
	}
	
	private enum State
	{
		CheckHealth = 0,
		CheckMelee,
		Retreat,
		Underground,
		MeleeAttack,
		WebAttack,
		Webbed,
		SpawnAdds,
	}
}
