using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

[Serializable]
public sealed class Unit {
	/// <summary>
	/// Throughout this class -1 means unset or not applicable; the Can and Observer properties test
	/// for values of at least 0.
	/// </summary>
	public int id = -1;
	public int hexID = -1;
	public int playerID = -1;
	public int memberID = -1;
	
	[NonSerialized]
	[JsonIgnore]
	public int patrolIndex = 0;

	[NonSerialized]
	[JsonIgnore]
	public int actionPoints = 0;
	
	[NonSerialized]
	[JsonIgnore]
	public int stun = 0;
	
	[NonSerialized]
	[JsonIgnore]
	public int web = 0;

	[NonSerialized]
	[JsonIgnore]
	public int aiPriority;
	
	[NonSerialized]
	[JsonIgnore] 
	public bool fsmEnabled = true;

	// for disabling AI in hibernation
	[NonSerialized]
	[JsonIgnore]
	public bool hibernate = false;

	[NonSerialized]
	[JsonIgnore]
	public bool pauseMovement = false;

	// for temporary hibernation during challenge maps
	[NonSerialized]
	[JsonIgnore]
	public bool temporaryHibernate = false;

	public string resourcePath;
	public string displayName;
	
	public int footprintSize;
	public int actionPointsPerTurn = -1;
	
	public int health = -1;
	public int maxHealth = -1;
	
	public int visibleRange = -1;
	public int observerRange = -1;
	
	public int damage = -1;
	public int attackRange = -1;
	
	public int pathingQuality = -1;
	
	public int patrolRange = -1;
	
	public int moveRange = -1;
	public int moveBonus = -1;
	public float moveSpeed = -1.0f;
	public float rotationSpeed = -1.0f;
	
	public Vector3 position = Vector3.zero;
	public Vector3 scale = Vector3.one;
	public Quaternion rotation = Quaternion.identity;
	
	public int experienceReward = -1;

	public bool kamikaze = false;
	public bool repairable = false;
	public bool tamperable = false;
	public bool mechanical = false;
	
	public bool dontChangeLayer = false;
	public bool isStoryModeOnly = false;
	public bool isAMech = false;
	public bool stealthLock = false;

	[SerializeField][JsonInclude]
	private bool hasSpecials = false;
	
	[SerializeField][JsonInclude]
	private bool hasEmotions = false;
	
	[SerializeField][JsonInclude]
	private bool hasExperience = false;
	
	[JsonInclude][SerializeField]
	private List<SpecialAbility> specialAbilities;
	[JsonIgnore]
	public List<SpecialAbility> SpecialAbilities {
		get {
			return specialAbilities;
		}
		set {
			specialAbilities = value;
			// The has flag is stored beside the list so it is serialized too; always set the list
			// through this property to keep both in step.
			hasSpecials = (specialAbilities != null);
		}
	}

	[SerializeField][JsonInclude]
	private bool canPatrol = false;
	
	[SerializeField][JsonInclude]
	private List<int> patrolHexIDs;
	
	[SerializeField][JsonInclude]
	private List<string> emotions;
	[JsonIgnore]
	public List<string> Emotions {
		get {
			return emotions;
		}
		set {
			emotions = value;
		}
	}

	[JsonInclude]
	[SerializeField]
	private bool cannotBeMech = false;
	
	[JsonIgnore]
	public List<int> PatrolHexIDs {
		get {
			return patrolHexIDs;
		}
		set {
			patrolHexIDs = value;
			// canPatrol follows whether a list exists, so an empty list still counts as
			// patrolling.
			canPatrol = (patrolHexIDs != null);
		}
	}
	
	[JsonIgnore]
	public bool CanAct {
		get { return actionPointsPerTurn >= 0; }
	}

	[JsonIgnore]
	public bool CanMove {
		get { return moveRange >= 0; }
	}
	
	[JsonIgnore]
	public bool CanAttack {
		get { return attackRange >= 0;  }
	}
	
	[JsonIgnore]
	public bool CanSee {
		get { return visibleRange >= 0;  }
	}
	
	[JsonIgnore]
	public bool Living {
		get { return health >= 0 && maxHealth >= 0; }
	}
	
	[JsonIgnore]
	public bool IsDead {
		// A unit with an unset health of -1 counts as dead here even though Living is false.
		get { return health <= 0; }
	}
	
	[JsonIgnore]
	public bool Incapacitated {
		get { return stun > 0 || web > 0; }
	}
	
	[JsonIgnore]
	public bool GUIEnabled {
		get { return !string.IsNullOrEmpty(displayName); }
	}
	
	[JsonIgnore]
	public bool Observer {
		get { return observerRange >= 0; }
	}
	
	[JsonIgnore]
	public bool HasSpecials {
		get { return hasSpecials; }
	}
	
	[JsonIgnore]
	public bool HasEmotions {
		get {
			return hasEmotions;
		}
		set {
			// Any change of the flag replaces the emotion list with an empty one, dropping earlier
			// entries.
			if(hasEmotions != value) {
				this.Emotions = new List<string>();
			}
			hasEmotions = value;
		}
	}

	[JsonIgnore]
	public bool HasExperience {
		get {
			return hasExperience;
		}
		set {
			hasExperience = value;
		}
	}
	
	[JsonIgnore]
	public bool CannotBeMech {
		get {
			return this.cannotBeMech;
		}
		set {
			this.cannotBeMech = value;
		}
	}

	
	[JsonIgnore]
	public bool CanPatrol {
		get { return canPatrol; }
	}
	
	[JsonIgnore]
	public string PrefabName {
		get
		{
			if(!string.IsNullOrEmpty(resourcePath))
			{
				int index = resourcePath.LastIndexOf('/');
				if (index >= 0)
				{
					return resourcePath.Substring(index + 1);
				}
			}
			return "unknown";
		}
	}
	
	public Unit Clone() {
		// MemberwiseClone shares reference fields, so the patrol list and abilities are copied
		// here; the emotion list stays shared.
		Unit clone = (Unit) MemberwiseClone();
		if ( patrolHexIDs != null )
		{
			clone.patrolHexIDs = new List<int>( patrolHexIDs );
		}
		clone.SpecialAbilities = SpecialAbility.Clone(this.SpecialAbilities);
		return clone;
	}
	
	public void ResetTo( Unit template )
	{
		// Identity, placement, naming, patrol and emotion fields are kept while the named template
		// fields are copied; abilities are then copied separately so the two units do not share
		// them.
		this.CopyFrom( template, "id", "hexID", "playerID", "memberID",
			               "displayName", "resourcePath", "canPatrol", "patrolHexIDs", "emotions" );
		
		this.SpecialAbilities = SpecialAbility.Clone( template.SpecialAbilities );
	}

	#region SpecialAbility Methods
	/// <summary>
	/// Determines whether this instance has a special ability of a specific type
	/// </summary>
	public bool HasSpecialAbility(SpecialAbility.Type type) {
		return IndexOfSpecialAbility(type) >= 0;
	}
	
	/// <summary>
	/// Determines whether this instance has a special ability at the specified index
	/// </summary>
	public bool HasSpecialAbility(int index) {
		return (index >= 0 && specialAbilities != null && index < specialAbilities.Count);
	}
	
	/// <summary>
	/// Returns the index of a special ability with the specified type, otherwise -1
	/// </summary>
	public int IndexOfSpecialAbility(SpecialAbility.Type type) {
		if(specialAbilities != null) {
			for(int i = 0; i < specialAbilities.Count; ++i) {
				SpecialAbility ability = specialAbilities[i];
				if(ability.type == type)
					return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Gets the an instance of a special ability with a specific type, otherwise null.
	/// </summary>
	public SpecialAbility GetSpecialAbility(SpecialAbility.Type type) {
		int index = IndexOfSpecialAbility(type);
		return (index >= 0) ? specialAbilities[index] : null;
	}
	
	/// <summary>
	/// Gets the an instance of a special ability at a given index, otherwise null.
	/// </summary>
	public SpecialAbility GetSpecialAbility(int index) {
		return (specialAbilities != null && index >= 0 && index < specialAbilities.Count) ? specialAbilities[index] : null;
	}
	
	/// <summary>
	/// Toggles the visibility of a special ability with a specific type.
	/// </summary>
	public bool ToggleSpecialAbility(SpecialAbility.Type type) {
		SpecialAbility ability = GetSpecialAbility(type);
		if(ability != null) {
			ability.active = !ability.active;
			return ability.active;
		}
		return false;
	}
	
	/// <summary>
	/// Determines whether this instance has a special ability with a specific type and whether it is active.
	/// </summary>
	public bool IsSpecialAbilityActive(SpecialAbility.Type type) {
		SpecialAbility ability = GetSpecialAbility(type);
		return ((ability != null) ? ability.active : false);
	}
	
	/// <summary>
	/// Determines whether this instance has a special ability at a given index and whether it is active.
	/// </summary>
	public bool IsSpecialAbilityActive(int index) {
		SpecialAbility ability = GetSpecialAbility(index);
		return ((ability != null) ? ability.active : false);
	}

	/// <summary>
	/// Determines whether this instance has a special ability with a specific type and whether it has charges.
	/// </summary>
	public bool HasSpecialAbilityCharges(SpecialAbility.Type type) {
		SpecialAbility ability = GetSpecialAbility(type);
		return ((ability != null) ? (ability.charges != 0) : false);
	}
	
	/// <summary>
	/// Determines whether this instance has a special ability at a given index and whether it has charges.
	/// </summary>
	public bool HasSpecialAbilityCharges(int index) {
		SpecialAbility ability = GetSpecialAbility(index);
		return ((ability != null) ? (ability.charges != 0) : false);
	}
	#endregion
	
	#region Patrol Route Methods
	[JsonIgnore]
	public int PatrolHexID {
		get {
			// Returns -1 when there is no route or the index is out of range.
			return (patrolHexIDs != null && patrolIndex >= 0 && patrolHexIDs.Count > patrolIndex) ? patrolHexIDs[patrolIndex] : -1; 
		}
	}
	
	public void PatrolTargetReached() {
		if(patrolHexIDs != null && patrolHexIDs.Count > 0) {
			// Wraps to the start, so routes loop; e.g. with 3 hexes the index goes 0, 1, 2, 0.
			patrolIndex = (patrolIndex + 1) % patrolHexIDs.Count;
		}
	}
	
	#endregion
	
	public override string ToString()
	{
		return "[Unit]" + JsonMapper.ToJson(this);
	}
}
