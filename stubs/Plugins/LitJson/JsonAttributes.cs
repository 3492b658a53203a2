// Stand-in for the LitJson fork the game was written against: the attributes, delegates and exception
// of its public API (written from the game's callers).
using System;

namespace LitJson
{
	/// <summary>Which directions a [JsonIgnore] member is left out of.</summary>
	[Flags]
	public enum JsonIgnoreWhen
	{
		Serializing = 1,
		Deserializing = 2
	}

	/// <summary>Leaves a field or property out of the JSON (both directions unless told otherwise).</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonIgnore : Attribute
	{
		public JsonIgnoreWhen Usage { get; private set; }

		public JsonIgnore() : this(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing) { }

		public JsonIgnore(JsonIgnoreWhen usage)
		{
			Usage = usage;
		}
	}

	/// <summary>Maps a non-public field or property too.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonInclude : Attribute
	{
	}

	/// <summary>
	/// The member's JSON name is the alias; with acceptOriginalName the C# name is also read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class JsonAlias : Attribute
	{
		public string Alias { get; private set; }
		public bool AcceptOriginalName { get; private set; }

		public JsonAlias(string aliasName, bool acceptOriginalName = false)
		{
			Alias = aliasName;
			AcceptOriginalName = acceptOriginalName;
		}
	}

	/// <summary>Leaves the named members (inherited ones included) of a class out of the JSON.</summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public sealed class JsonIgnoreMember : Attribute
	{
		public string[] Members { get; private set; }

		public JsonIgnoreMember(params string[] members)
		{
			Members = members ?? new string[0];
		}
	}

	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
	public delegate T FactoryFunc<T>();

	public class JsonException : Exception
	{
		public JsonException(string message) : base(message) { }
		public JsonException(string message, Exception inner) : base(message, inner) { }
	}
}
