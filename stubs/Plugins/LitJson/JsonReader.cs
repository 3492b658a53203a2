// Stand-in for the LitJson fork the game was written against: JsonReader, the JSON source that
// JsonMapper.ToObject reads (tokenising is handed to System.Text.Json) and its type-hint setting.
using System;
using System.IO;
using STJ = System.Text.Json;

namespace LitJson
{
	public class JsonReader
	{
		string text;
		readonly TextReader reader;

		/// <summary>Lets "__type" hints choose the concrete class of an object.</summary>
		public bool TypeHinting { get; set; }

		public JsonReader(string json_text)
		{
			text = json_text ?? throw new ArgumentNullException("json_text");
		}

		public JsonReader(TextReader reader)
		{
			this.reader = reader ?? throw new ArgumentNullException("reader");
		}

		/// <summary>Parses the whole document; a JSON null gives null.</summary>
		internal JsonData ReadDocument()
		{
			if (text == null) text = reader.ReadToEnd();
			var options = new STJ.JsonDocumentOptions { CommentHandling = STJ.JsonCommentHandling.Skip, AllowTrailingCommas = true };
			try
			{
				using (var doc = STJ.JsonDocument.Parse(text, options))
				{
					return Convert(doc.RootElement);
				}
			}
			catch (STJ.JsonException ex)
			{
				throw new JsonException("Invalid JSON: " + ex.Message, ex);
			}
		}

		static JsonData Convert(STJ.JsonElement e)
		{
			switch (e.ValueKind)
			{
				case STJ.JsonValueKind.Object:
					var o = JsonData.NewObject();
					foreach (var p in e.EnumerateObject()) o[p.Name] = Convert(p.Value);
					return o;
				case STJ.JsonValueKind.Array:
					var a = JsonData.NewArray();
					foreach (var item in e.EnumerateArray()) a.Add(Convert(item));
					return a;
				case STJ.JsonValueKind.String: return new JsonData(e.GetString());
				case STJ.JsonValueKind.Number: return new JsonData(e.GetRawText(), false);
				case STJ.JsonValueKind.True: return new JsonData(true);
				case STJ.JsonValueKind.False: return new JsonData(false);
				default: return null;
			}
		}
	}
}
