using System;
using System.Collections.Generic;
using LitJson;

[Serializable]
public sealed class SpecialAbility {

	public enum Type {
		DoomSpin,
		Tamper,
		Repair,
		Stealth,
		LongShot,
		RocketLaunch,
		BazookaLaunch,
		DashAndSmash,
		DefensiveStance,
		ShieldBash,
		Heal,
		SmokeGrenade,
		Decoy
	}

	/// <summary>
	/// Slots of a unit's first and second ability (Unit.HasSpecialAbility(int)).
	/// </summary>
	public const int JUMP = 0, DASH = 1;

	public Type type;

	/// <summary>
	/// Whether or not this ability is always available by default.
	/// </summary>
	public bool active;

	/// <summary>
	/// Whether or not this ability is currently chosen by the player.
	/// </summary>
	[NonSerialized]
	[JsonIgnore]
	public bool enabled;
	
	/// <summary>
	/// The range of an uninitialized ability
	/// </summary>
	public int range;
	
	/// <summary>
	/// The damge of an uninitialized ability
	/// </summary>
	public int damage;
	
	/// <summary>
	/// Charges start at 3; HasSpecialAbilityCharges treats any value other than zero as available,
	/// so a negative count never runs out.
	/// </summary>
	public int charges = 3;
	public float turnSpeed = 250.0f;
	
	public string spriteName;
	public SpecialAbility()
	{
	}

	/// <summary>
	/// A shallow copy is enough since every field is a value type or a string.
	/// </summary>
	public SpecialAbility Clone()
	{
		return (SpecialAbility) MemberwiseClone();
	}
	
	public override string ToString ()
	{
		return string.Format ("[SpecialAbility] type:{0}, active:{1}, enabled:{2}, range:{3}, damage:{4}",
		                      type, active, enabled, range, damage);
	}

	/// <summary>
	/// Null in gives null out rather than an empty list; each ability is copied so edits to one
	/// unit do not leak to another.
	/// </summary>
	public static List<SpecialAbility> Clone(List<SpecialAbility> abilities) {
		List<SpecialAbility> specialAbilities = null;
		if(abilities != null) {
			specialAbilities = new List<SpecialAbility>(abilities.Count);
			foreach(var ability in abilities) {
				specialAbilities.Add(ability.Clone ());
			}
		}
		return specialAbilities;
	}
}
