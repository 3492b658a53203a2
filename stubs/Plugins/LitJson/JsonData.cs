// Stand-in for the LitJson fork the game was written against: JsonData, a parsed JSON value (object,
// array, string, number or bool; a JSON null is a null JsonData) with the conversions the game uses.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LitJson
{
	/// <summary>
	/// LitJson's JsonType also has a None member for a JsonData that holds nothing, but this enum
	/// has none, so every JsonData here has one of these seven types.
	/// </summary>
	public enum JsonType { Object, Array, String, Int, Long, Double, Boolean }

	public sealed class JsonData
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		JsonType type;
		string text; // a string's value, or a number as written
		bool boolean;
		List<JsonData> list;
		OrderedDictionary<string, JsonData> obj;

		JsonData() { }
		public JsonData(bool b) { type = JsonType.Boolean; boolean = b; }
		public JsonData(string s) { type = JsonType.String; text = s; }

		/// <summary>
		/// A number keeps its written text and takes its type from it: "12" is Int, "3000000000" is
		/// Long because it is over int.MaxValue, and "1.5" or "1e3" is Double. LitJson has public
		/// JsonData(int), JsonData(long) and JsonData(double) constructors, which this stub lacks.
		/// </summary>
		internal JsonData(string number, bool unused)
		{
			text = number;
			type = number.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0 ? JsonType.Double
				: long.TryParse(number, NumberStyles.Integer, Inv, out long l) && l >= int.MinValue && l <= int.MaxValue ? JsonType.Int : JsonType.Long;
		}

		internal static JsonData NewObject() { return new JsonData { type = JsonType.Object, obj = new OrderedDictionary<string, JsonData>() }; }
		internal static JsonData NewArray() { return new JsonData { type = JsonType.Array, list = new List<JsonData>() }; }

		public JsonType GetJsonType() { return type; }
		public bool IsObject { get { return type == JsonType.Object; } }
		public bool IsArray { get { return type == JsonType.Array; } }
		public bool IsString { get { return type == JsonType.String; } }
		public bool IsBoolean { get { return type == JsonType.Boolean; } }
		public bool IsNumber { get { return type == JsonType.Int || type == JsonType.Long || type == JsonType.Double; } }

		public int Count
		{
			get
			{
				if (IsObject) return obj.Count;
				if (IsArray) return list.Count;
				throw new InvalidOperationException("JsonData is neither an object nor an array");
			}
		}

		public bool ContainsKey(string key) { return AsObject().ContainsKey(key); }

		public JsonData this[string key]
		{
			get { return AsObject()[key]; }
			// The setter is internal in this stub, while LitJson's string indexer can be set by
			// any caller.
			internal set { AsObject()[key] = value; }
		}

		/// <summary>
		/// This stub's Add returns nothing, unlike LitJson's, which takes any object and returns
		/// the index of the new item.
		/// </summary>
		public void Add(JsonData item) { AsArray().Add(item); }

		OrderedDictionary<string, JsonData> AsObject()
		{
			if (obj == null) throw new InvalidOperationException("JsonData is not an object");
			return obj;
		}

		List<JsonData> AsArray()
		{
			if (list == null) throw new InvalidOperationException("JsonData is not an array");
			return list;
		}

		internal IEnumerable<KeyValuePair<string, JsonData>> Properties { get { return obj; } }
		internal List<JsonData> Items { get { return list; } }
		internal string Text { get { return text; } }

		string Number()
		{
			if (!IsNumber) throw new InvalidCastException("JsonData doesn't hold a number but " + type);
			return text;
		}

		internal long ToInt64()
		{
			string s = Number();
			if (long.TryParse(s, NumberStyles.Integer, Inv, out long l)) return l;
			double d = double.Parse(s, NumberStyles.Float, Inv);
			if (d != Math.Floor(d) || d < long.MinValue || d > long.MaxValue) throw new InvalidCastException("JsonData doesn't hold an integer: " + s);
			return (long)d;
		}

		public static explicit operator bool(JsonData d)
		{
			if (d == null || !d.IsBoolean) throw new InvalidCastException("JsonData doesn't hold a bool");
			return d.boolean;
		}

		public static explicit operator int(JsonData d) { return checked((int)Num(d).ToInt64()); }
		public static explicit operator long(JsonData d) { return Num(d).ToInt64(); }
		public static explicit operator double(JsonData d) { return double.Parse(Num(d).text, NumberStyles.Float, Inv); }
		public static explicit operator float(JsonData d) { return float.Parse(Num(d).text, NumberStyles.Float, Inv); }
		public static explicit operator decimal(JsonData d) { return decimal.Parse(Num(d).text, NumberStyles.Float, Inv); }

		static JsonData Num(JsonData d)
		{
			if (d == null) throw new InvalidCastException("JsonData is null");
			d.Number();
			return d;
		}

		/// <summary>The value as a plain CLR object: string, bool, int, long or double (JsonData for objects and arrays).</summary>
		internal object ToPlain()
		{
			switch (type)
			{
				case JsonType.String: return text;
				case JsonType.Boolean: return boolean;
				case JsonType.Int: return (int)this;
				case JsonType.Long: return (long)this;
				case JsonType.Double: return (double)this;
				default: return this;
			}
		}

		internal void WriteTo(JsonWriter w)
		{
			switch (type)
			{
				case JsonType.Object:
					w.WriteObjectStart();
					foreach (var p in obj)
					{
						w.WritePropertyName(p.Key);
						if (p.Value == null) w.WriteNull(); else p.Value.WriteTo(w);
					}
					w.WriteObjectEnd();
					break;
				case JsonType.Array:
					w.WriteArrayStart();
					foreach (var item in list)
					{
						if (item == null) w.WriteNull(); else item.WriteTo(w);
					}
					w.WriteArrayEnd();
					break;
				case JsonType.String: w.Write(text); break;
				case JsonType.Boolean: w.Write(boolean); break;
				default: w.WriteNumber(text); break;
			}
		}

		public string ToJson()
		{
			var w = new JsonWriter();
			WriteTo(w);
			return w.ToString();
		}

		public override string ToString()
		{
			return type == JsonType.String || IsNumber ? text : type == JsonType.Boolean ? (boolean ? "True" : "False") : ToJson();
		}
	}
}
