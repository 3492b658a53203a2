// Stand-in for the LitJson fork the game was written against: JsonWriter, which writes compact JSON to
// a TextWriter (or to a string, see ToString) and carries the type-hint settings the mapper follows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace LitJson
{
	public class JsonWriter
	{
		readonly TextWriter writer;
		readonly List<int> counts = new List<int>(); // items written so far, one entry per open object or array
		readonly List<bool> isObject = new List<bool>();
		bool afterName;

		/// <summary>Writes "__type" hints for objects whose type differs from the declared one.</summary>
		public bool TypeHinting { get; set; }
		/// <summary>Hints with assembly-qualified names; false: the type's full name.</summary>
		public bool UseAssemblyQualifiedName { get; set; }

		public JsonWriter() : this(new StringWriter(CultureInfo.InvariantCulture)) { }

		public JsonWriter(TextWriter writer)
		{
			this.writer = writer ?? throw new ArgumentNullException("writer");
			UseAssemblyQualifiedName = true;
		}

		void BeforeValue()
		{
			if (afterName) { afterName = false; return; }
			int top = counts.Count - 1;
			if (top < 0) return;
			if (isObject[top]) throw new JsonException("A value in an object needs a property name first");
			if (counts[top]++ > 0) writer.Write(',');
		}

		public void WritePropertyName(string name)
		{
			int top = counts.Count - 1;
			if (top < 0 || !isObject[top] || afterName) throw new JsonException("A property name can only be written inside an object");
			if (counts[top]++ > 0) writer.Write(',');
			WriteString(name);
			writer.Write(':');
			afterName = true;
		}

		public void WriteObjectStart() { Open('{', true); }
		public void WriteObjectEnd() { Close('}', true); }
		public void WriteArrayStart() { Open('[', false); }
		public void WriteArrayEnd() { Close(']', false); }

		void Open(char c, bool obj)
		{
			BeforeValue();
			writer.Write(c);
			counts.Add(0);
			isObject.Add(obj);
		}

		void Close(char c, bool obj)
		{
			int top = counts.Count - 1;
			if (top < 0 || isObject[top] != obj || afterName) throw new JsonException("No open " + (obj ? "object" : "array") + " to close");
			counts.RemoveAt(top);
			isObject.RemoveAt(top);
			writer.Write(c);
		}

		public void Write(bool b) { BeforeValue(); writer.Write(b ? "true" : "false"); }
		public void Write(long n) { WriteNumber(n.ToString(CultureInfo.InvariantCulture)); }
		public void Write(ulong n) { WriteNumber(n.ToString(CultureInfo.InvariantCulture)); }
		public void Write(decimal n) { WriteNumber(n.ToString(CultureInfo.InvariantCulture)); }
		public void Write(double n) { WriteReal(n.ToString("R", CultureInfo.InvariantCulture), double.IsFinite(n)); }
		public void Write(float n) { WriteReal(n.ToString("R", CultureInfo.InvariantCulture), float.IsFinite(n)); }

		/// <summary>Shortest text that reads back to the same value, with ".0" on whole numbers.</summary>
		void WriteReal(string s, bool finite)
		{
			if (!finite) throw new JsonException("Can't write " + s + " as JSON");
			WriteNumber(s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s);
		}

		public void Write(string s)
		{
			if (s == null) { WriteNull(); return; }
			BeforeValue();
			WriteString(s);
		}

		public void WriteNull() { BeforeValue(); writer.Write("null"); }

		internal void WriteNumber(string text) { BeforeValue(); writer.Write(text); }

		void WriteString(string s)
		{
			writer.Write('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': writer.Write("\\\""); break;
					case '\\': writer.Write("\\\\"); break;
					case '\n': writer.Write("\\n"); break;
					case '\r': writer.Write("\\r"); break;
					case '\t': writer.Write("\\t"); break;
					default:
						if (c < ' ') writer.Write("\\u" + ((int)c).ToString("x4")); else writer.Write(c);
						break;
				}
			}
			writer.Write('"');
		}

		public override string ToString()
		{
			return writer is StringWriter ? writer.ToString() : base.ToString();
		}
	}
}
