// Stand-in for the LitJson fork the game was written against: JsonMapper maps objects to JSON and back
// through reflection (public fields and read/write properties, [JsonInclude] non-public ones), honours
// JsonIgnore/JsonAlias/JsonIgnoreMember, registered exporters, importers (also from a JsonData subtree)
// and factories, and "__type" hints for polymorphic members.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace LitJson
{
	public static class JsonMapper
	{
		const string TypeKey = "__type";
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		static readonly ConcurrentDictionary<Type, Action<object, JsonWriter>> exporters = new ConcurrentDictionary<Type, Action<object, JsonWriter>>();
		static readonly ConcurrentDictionary<(Type, Type), Func<object, object>> importers = new ConcurrentDictionary<(Type, Type), Func<object, object>>();
		static readonly ConcurrentDictionary<Type, Func<object>> factories = new ConcurrentDictionary<Type, Func<object>>();
		static readonly ConcurrentDictionary<Type, TypeMap> maps = new ConcurrentDictionary<Type, TypeMap>();
		static readonly ConcurrentDictionary<string, Type> hinted = new ConcurrentDictionary<string, Type>();

		sealed class Member
		{
			public string Name, CsName;
			public bool AcceptOriginal;
			public Type Type;
			public FieldInfo Field;
			public PropertyInfo Property;
			public bool Write, Read;

			public object Get(object o) { return Field != null ? Field.GetValue(o) : Property.GetValue(o); }
			public void Set(object o, object v) { if (Field != null) Field.SetValue(o, v); else Property.SetValue(o, v); }
		}

		sealed class TypeMap
		{
			public readonly List<Member> All = new List<Member>();
			public readonly Dictionary<string, Member> ByName = new Dictionary<string, Member>();
		}

		public static void RegisterExporter<T>(ExporterFunc<T> exporter)
		{
			exporters[typeof(T)] = (o, w) => exporter((T)o, w);
		}

		/// <summary>TJson is JsonData (the value's whole subtree) or the plain type of a JSON scalar (string, bool, int, long, double).</summary>
		public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
		{
			importers[(typeof(TJson), typeof(TValue))] = o => importer((TJson)o);
		}

		/// <summary>Instances of T read from JSON (also through a type hint) are made by the factory.</summary>
		public static void RegisterFactory<T>(FactoryFunc<T> factory)
		{
			factories[typeof(T)] = () => factory();
		}

		public static string ToJson(object obj)
		{
			var writer = new JsonWriter();
			ToJson(obj, writer);
			return writer.ToString();
		}

		public static void ToJson(object obj, JsonWriter writer)
		{
			WriteValue(obj, obj == null ? typeof(object) : obj.GetType(), writer);
		}

		public static T ToObject<T>(string json)
		{
			return ToObject<T>(new JsonReader(json));
		}

		public static T ToObject<T>(JsonReader reader)
		{
			JsonData doc = reader.ReadDocument();
			try
			{
				return (T)ReadValue(doc, typeof(T), reader);
			}
			catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException || ex is ArgumentException || ex is KeyNotFoundException || ex is InvalidOperationException)
			{
				throw new JsonException("Can't read " + typeof(T) + ": " + ex.Message, ex);
			}
		}

		static void WriteValue(object v, Type declared, JsonWriter w)
		{
			if (v == null) { w.WriteNull(); return; }
			Type t = v.GetType();
			if (exporters.TryGetValue(t, out var export)) { export(v, w); return; }
			switch (v)
			{
				case JsonData d: d.WriteTo(w); return;
				case string s: w.Write(s); return;
				case bool b: w.Write(b); return;
				case double d: w.Write(d); return;
				case float f: w.Write(f); return;
				case decimal m: w.Write(m); return;
				case ulong u: w.Write(u); return;
				case char c: w.Write(c.ToString()); return;
				// A DateTime is written in the round-trip "o" format, while LitJson's built-in
				// exporter writes it with the invariant culture's general format.
				case DateTime dt: w.Write(dt.ToString("o", Inv)); return;
				case Enum e: w.Write(Convert.ToInt64(e, Inv)); return;
				case IDictionary dict:
					Type vt = DictionaryTypes(t)[1];
					w.WriteObjectStart();
					foreach (DictionaryEntry entry in dict)
					{
						w.WritePropertyName(Convert.ToString(entry.Key, Inv));
						WriteValue(entry.Value, vt, w);
					}
					w.WriteObjectEnd();
					return;
				case IList list:
					Type et = ElementType(t);
					w.WriteArrayStart();
					foreach (object item in list) WriteValue(item, et, w);
					w.WriteArrayEnd();
					return;
			}
			if (t.IsPrimitive) { w.Write(Convert.ToInt64(v, Inv)); return; }
			w.WriteObjectStart();
			if (w.TypeHinting && t != (Nullable.GetUnderlyingType(declared) ?? declared))
			{
				w.WritePropertyName(TypeKey);
				w.Write(w.UseAssemblyQualifiedName ? t.AssemblyQualifiedName : t.FullName);
			}
			foreach (var m in Map(t).All)
			{
				if (!m.Write) continue;
				w.WritePropertyName(m.Name);
				WriteValue(m.Get(v), m.Type, w);
			}
			w.WriteObjectEnd();
		}

		static object ReadValue(JsonData node, Type t, JsonReader r)
		{
			Type under = Nullable.GetUnderlyingType(t);
			if (under != null) t = under;
			if (t == typeof(JsonData)) return node;
			// A JSON null read into a non-nullable value type gives that type's default (0, false)
			// in this stub, while LitJson throws a JsonException for it.
			if (node == null) return t.IsValueType && under == null ? Activator.CreateInstance(t) : null;
			if (importers.TryGetValue((typeof(JsonData), t), out var import)) return import(node);
			if (node.IsObject) return t == typeof(object) ? node : ReadObject(node, t, r);
			if (node.IsArray)
			{
				if (t == typeof(object)) return node;
				Type et = ElementType(t);
				if (t.IsArray)
				{
					var arr = Array.CreateInstance(et, node.Count);
					for (int i = 0; i < arr.Length; i++) arr.SetValue(ReadValue(node.Items[i], et, r), i);
					return arr;
				}
				if (!typeof(IList).IsAssignableFrom(t)) throw Mismatch(node, t);
				var list = (IList)Create(t);
				foreach (var item in node.Items) list.Add(ReadValue(item, et, r));
				return list;
			}
			object plain = node.ToPlain();
			if (importers.TryGetValue((plain.GetType(), t), out import)) return import(plain);
			if (t == typeof(object)) return plain;
			if (t == typeof(string)) return node.IsString ? node.Text : throw Mismatch(node, t);
			// An enum can also be read from its name, matched without regard to case, while
			// LitJson reads an enum only from a number.
			if (t.IsEnum) return node.IsString ? Enum.Parse(t, node.Text, true) : Enum.ToObject(t, node.ToInt64());
			if (t == typeof(bool)) return (bool)node;
			if (t == typeof(float)) return (float)node;
			if (t == typeof(double)) return (double)node;
			if (t == typeof(decimal)) return (decimal)node;
			if (t == typeof(DateTime) && node.IsString) return DateTime.Parse(node.Text, Inv, DateTimeStyles.RoundtripKind);
			if (t == typeof(char) && node.IsString && node.Text.Length == 1) return node.Text[0];
			if (t.IsPrimitive && node.IsNumber) return Convert.ChangeType(node.ToInt64(), t, Inv);
			throw Mismatch(node, t);
		}

		static object ReadObject(JsonData node, Type t, JsonReader r)
		{
			if (r.TypeHinting && node.ContainsKey(TypeKey) && node[TypeKey] != null && node[TypeKey].IsString)
			{
				Type hint = Resolve(node[TypeKey].Text);
				if (!t.IsAssignableFrom(hint)) throw new JsonException("Type hint " + hint + " is not a " + t);
				t = hint;
			}
			if (typeof(IDictionary).IsAssignableFrom(t))
			{
				var dict = (IDictionary)Create(t);
				Type[] kv = DictionaryTypes(t);
				foreach (var p in node.Properties) dict[ReadKey(p.Key, kv[0])] = ReadValue(p.Value, kv[1], r);
				return dict;
			}
			if (t.IsPrimitive || t == typeof(string) || typeof(IList).IsAssignableFrom(t)) throw Mismatch(node, t);
			object obj = Create(t);
			var map = Map(t);
			foreach (var p in node.Properties)
			{
				if (map.ByName.TryGetValue(p.Key, out var m)) m.Set(obj, ReadValue(p.Value, m.Type, r));
			}
			return obj;
		}

		static object ReadKey(string key, Type t)
		{
			if (t == typeof(string) || t == typeof(object)) return key;
			return t.IsEnum ? Enum.Parse(t, key, true) : Convert.ChangeType(key, t, Inv);
		}

		static JsonException Mismatch(JsonData node, Type t)
		{
			return new JsonException("Can't read a JSON " + node.GetJsonType() + " as " + t);
		}

		static object Create(Type t)
		{
			if (factories.TryGetValue(t, out var factory)) return factory();
			if (t.IsAbstract || t.IsInterface) throw new JsonException("Can't create an instance of " + t + " (a type hint is missing?)");
			for (Type b = t; b != null; b = b.BaseType)
			{
				// Unity's ScriptableObjects can't be made with new: ask the engine (found by name, so no reference to it).
				if (b.FullName == "UnityEngine.ScriptableObject")
					return b.GetMethod("CreateInstance", new[] { typeof(Type) }).Invoke(null, new object[] { t });
			}
			try
			{
				// The nonPublic argument lets a private or protected parameterless constructor be
				// used too, while LitJson calls Activator.CreateInstance(type), which needs a
				// public one.
				return Activator.CreateInstance(t, true);
			}
			catch (MissingMethodException ex)
			{
				throw new JsonException(t + " has no parameterless constructor", ex);
			}
		}

		static Type Resolve(string name)
		{
			return hinted.GetOrAdd(name, n =>
			{
				Type found = Type.GetType(n, false);
				foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (found != null) break;
					found = asm.GetType(n, false);
				}
				return found ?? throw new JsonException("Unknown type in type hint: " + n);
			});
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			foreach (var i in t.GetInterfaces())
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>)) return i.GetGenericArguments()[0];
			return typeof(object);
		}

		static Type[] DictionaryTypes(Type t)
		{
			foreach (var i in t.GetInterfaces())
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>)) return i.GetGenericArguments();
			return new[] { typeof(string), typeof(object) };
		}

		static TypeMap Map(Type t)
		{
			return maps.GetOrAdd(t, BuildMap);
		}

		/// <summary>Members of t and its bases, base ones first; a redeclared name keeps the most derived.</summary>
		static TypeMap BuildMap(Type t)
		{
			var skip = new HashSet<string>();
			foreach (JsonIgnoreMember a in t.GetCustomAttributes(typeof(JsonIgnoreMember), true)) skip.UnionWith(a.Members);
			var chain = new List<Type>();
			for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType) chain.Insert(0, b);
			var members = new List<Member>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (Type c in chain)
			{
				foreach (var f in c.GetFields(flags))
				{
					bool include = f.IsDefined(typeof(JsonInclude), true);
					if (f.IsPublic || include) Add(members, new Member { Name = f.Name, Type = f.FieldType, Field = f, Write = true, Read = true }, f);
				}
				foreach (var p in c.GetProperties(flags))
				{
					if (p.GetIndexParameters().Length > 0) continue;
					bool include = p.IsDefined(typeof(JsonInclude), true);
					bool get = p.GetGetMethod(include) != null, set = p.GetSetMethod(include) != null;
					if (include ? get || set : get && set) Add(members, new Member { Name = p.Name, Type = p.PropertyType, Property = p, Write = get, Read = set }, p);
				}
			}
			var map = new TypeMap();
			foreach (var m in members)
			{
				if (skip.Contains(m.CsName) || !m.Write && !m.Read) continue;
				map.All.Add(m);
				if (!m.Read) continue;
				map.ByName[m.Name] = m;
				if (m.AcceptOriginal) map.ByName.TryAdd(m.CsName, m);
			}
			return map;
		}

		static void Add(List<Member> members, Member m, MemberInfo info)
		{
			m.CsName = m.Name;
			var ignore = (JsonIgnore)Attribute.GetCustomAttribute(info, typeof(JsonIgnore), true);
			if (ignore != null)
			{
				m.Write &= (ignore.Usage & JsonIgnoreWhen.Serializing) == 0;
				m.Read &= (ignore.Usage & JsonIgnoreWhen.Deserializing) == 0;
			}
			var alias = (JsonAlias)Attribute.GetCustomAttribute(info, typeof(JsonAlias), true);
			if (alias != null) { m.Name = alias.Alias; m.AcceptOriginal = alias.AcceptOriginalName; }
			int at = members.FindIndex(x => x.CsName == m.CsName);
			if (at >= 0) members[at] = m; else members.Add(m);
		}
	}
}
