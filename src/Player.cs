/*
 * Serializable player record with a field-by-field Clone.
 */
using System;

[Serializable]
public class Player
{
	public enum Type
	{
		Human,
		AI,
		NPC
	}
	
	public int id = -1;
	public string name;
	public Player.Type type;

	public Player Clone()
	{
		return new Player
		{
			id = this.id,
			name = this.name,
			type = this.type
		};
	}
}
