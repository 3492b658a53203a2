/*
 * Subscribes to quest and unit events while enabled and turns unit moves, interactions, attacks,
 * damage and deaths into GameAnalytics design events named "<side>:unit:<action>:<prefab name>",
 * placed at the hex's world position. The hex, unit and player data come from the quest in
 * CreateQuestEvent and are cleared on DestroyQuestEvent. The unit handlers read that cached data,
 * so a quest must be created before unit events arrive.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GameAnalyticsListener : MonoBehaviour
{
   private HexData hexData;
   private UnitData unitData;
   private PlayerData playerData;

   /// <summary>
   /// Maps the three player types to the side prefix of each event name; SendUnitEvent indexes it
   /// directly.
   /// </summary>
   private static readonly Dictionary<Player.Type, string> playerNames = new Dictionary<Player.Type, string>()
   {
      { Player.Type.Human, "player" },
      { Player.Type.AI, "enemy" },
      { Player.Type.NPC, "npc" }
   };

   #region Unity Methods

   /// <summary>
   /// Listeners follow the component's enabled state, so a disabled listener records nothing.
   /// </summary>
   public void OnEnable()
   {
      EventManager evtMgr = EventManager.Instance;
      evtMgr.AddListener<CreateQuestEvent>( OnCreateQuest );
      evtMgr.AddListener<DestroyQuestEvent>( OnDestroyQuest );
      evtMgr.AddListener<UnitMoveEvent>( OnUnitMove );
      evtMgr.AddListener<UnitTriggerEvent>( OnUnitTrigger );
      evtMgr.AddListener<UnitAttackEvent>( OnUnitAttack );
      evtMgr.AddListener<UnitDestroyEvent>( OnUnitDestroy );
      evtMgr.AddListener<DamageUnitEvent>( OnDamageUnit );
   }

   public void OnDisable()
   {
      EventManager evtMgr = EventManager.Instance;
      evtMgr.RemoveListener<CreateQuestEvent>( OnCreateQuest );
      evtMgr.RemoveListener<DestroyQuestEvent>( OnDestroyQuest );
      evtMgr.RemoveListener<UnitMoveEvent>( OnUnitMove );
      evtMgr.RemoveListener<UnitTriggerEvent>( OnUnitTrigger );
      evtMgr.RemoveListener<UnitAttackEvent>( OnUnitAttack );
      evtMgr.RemoveListener<UnitDestroyEvent>( OnUnitDestroy );
      evtMgr.RemoveListener<DamageUnitEvent>( OnDamageUnit );
   }

   #endregion

   #region Event Handlers

   private void OnCreateQuest( CreateQuestEvent evt )
   {
      this.hexData = evt.quest.hexData;
      this.unitData = evt.quest.unitData;
      this.playerData = evt.quest.playerData;
   }

   /// <summary>
   /// Clearing the cached data ends event reporting until the next quest is created.
   /// </summary>
   private void OnDestroyQuest( DestroyQuestEvent evt )
   {
      this.hexData = null;
      this.unitData = null;
      this.playerData = null;
   }

   private void OnUnitMove( UnitMoveEvent evt )
   {
      // Sends one "move" event per hex on the path, so a three-hex path gives three events.
      foreach (int hexId in evt.path)
      {
         this.SendUnitEvent( "move", evt.unitID, hexId );
      }
   }

   private void OnUnitTrigger( UnitTriggerEvent evt )
   {
      Unit unit = this.unitData.GetUnitByID( evt.unitID );
      if (unit != null)
      {
         this.SendUnitEvent( "interact", unit.id, unit.hexID );
      }   
   }

   /// <summary>
   /// The target's "damage" event goes out first, with the target's current health as its value,
   /// then the attacker's "attack" event; either is skipped if its unit id is not found.
   /// </summary>
   private void OnUnitAttack( UnitAttackEvent evt )
   {
      Unit attackerUnit = this.unitData.GetUnitByID( evt.unitID );
      Unit targetUnit = this.unitData.GetUnitByID( evt.targetID );

      if (targetUnit != null)
      {
         this.SendUnitEvent( "damage", targetUnit.id, targetUnit.hexID, targetUnit.health );
      }

      if (attackerUnit != null)
      {
         this.SendUnitEvent( "attack", attackerUnit.id, attackerUnit.hexID );
      }
   }

   private void OnDamageUnit( DamageUnitEvent evt )
   {
      Unit targetUnit = this.unitData.GetUnitByID( evt.targetID );

      if (targetUnit != null)
      {
         this.SendUnitEvent( "damage", targetUnit.id, targetUnit.hexID, targetUnit.health );
      }
   }

   private void OnUnitDestroy( UnitDestroyEvent evt )
   {
      Unit unit = this.unitData.GetUnitByID( evt.unitID );

      if (unit != null)
      {
         this.SendUnitEvent( "death", unit.id, unit.hexID );
      }
   }

   #endregion

   #region Helper Methods

   /// <summary>
   /// Sends an event with no value.
   /// </summary>
   private void SendUnitEvent( string actionName, int unitID, int hexID )
   {
      this.SendUnitEvent( actionName, unitID, hexID, null );
   }

   private void SendUnitEvent( string actionName, int unitID, int hexID, float? eventValue )
   {
      // Events on a negative hex id are dropped silently.
      if (hexID >= 0) // Greater than or equal to zero is a valid hex!
      {
         Unit unit = this.unitData.GetUnitByID( unitID );
         Player player = this.playerData.GetPlayerByID( unit.playerID );
         // The player comes from the unit's owner id, and the player's type picks the name prefix.
         string playerName = playerNames[ player.type ];

         // For a human-owned unit with PrefabName P, action "move" gives "player:unit:move:P".
         string eventName = string.Format( "{0}:unit:{1}:{2}", playerName, actionName, unit.PrefabName );
         Vector3 position = this.hexData.GetHexPosition( hexID );

         GA.API.Design.NewEvent( eventName, eventValue, position );
      }
   }

   #endregion
}
