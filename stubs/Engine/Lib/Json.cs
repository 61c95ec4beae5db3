// Stand-in for the MiniJSON-style Json helper (Json.Serialize / Json.Deserialize) this project uses, built on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class Json
{
	public static object Deserialize(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Read(doc.RootElement);
		}
		catch (JsonException) { return null; }
	}

	static object Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				var dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
				return dict;
			case JsonValueKind.Array:
				var list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}

	public static string Serialize(object obj)
	{
		var stream = new MemoryStream();
		using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			Write(w, obj);
		return Encoding.UTF8.GetString(stream.ToArray());
	}

	static void Write(Utf8JsonWriter w, object v)
	{
		switch (v)
		{
			case null: w.WriteNullValue(); break;
			case string s: w.WriteStringValue(s); break;
			case char c: w.WriteStringValue(c.ToString()); break;
			case bool b: w.WriteBooleanValue(b); break;
			case float f: WriteReal(w, f, f.ToString("R", CultureInfo.InvariantCulture)); break;
			case double d: WriteReal(w, d, d.ToString("R", CultureInfo.InvariantCulture)); break;
			case decimal m: w.WriteNumberValue(m); break;
			case ulong u: w.WriteNumberValue(u); break;
			case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
				w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); break;
			case IDictionary dict:
				w.WriteStartObject();
				foreach (DictionaryEntry kv in dict)
				{
					w.WritePropertyName(kv.Key.ToString());
					Write(w, kv.Value);
				}
				w.WriteEndObject();
				break;
			case IEnumerable list:
				w.WriteStartArray();
				foreach (object item in list) Write(w, item);
				w.WriteEndArray();
				break;
			default: w.WriteStringValue(v.ToString()); break;
		}
	}

	static void WriteReal(Utf8JsonWriter w, double value, string text)
	{
		if (double.IsNaN(value) || double.IsInfinity(value)) w.WriteNullValue();
		else w.WriteRawValue(text, true);
	}
}
