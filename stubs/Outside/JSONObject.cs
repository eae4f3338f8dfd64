// Stand-in for the JSONObject library used by the engine scripts: a small working replacement; parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type;
	public float n;
	public string str;
	public bool b;
	public List<JSONObject> list;
	public List<string> keys;

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY)
		{
			list = new List<JSONObject>();
			keys = new List<string>();
		}
	}

	/// <summary>
	/// Malformed text makes JsonDocument.Parse throw JsonException in this stub, unlike the
	/// library, whose own parser does not use System.Text.Json.
	/// </summary>
	public JSONObject(string json)
	{
		using (JsonDocument doc = JsonDocument.Parse(json))
		{
			Read(doc.RootElement);
		}
	}

	private JSONObject(JsonElement e)
	{
		Read(e);
	}

	private void Read(JsonElement e)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				type = Type.OBJECT;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (JsonProperty p in e.EnumerateObject())
				{
					keys.Add(p.Name);
					list.Add(new JSONObject(p.Value));
				}
				break;
			case JsonValueKind.Array:
				type = Type.ARRAY;
				list = new List<JSONObject>();
				keys = new List<string>();
				foreach (JsonElement v in e.EnumerateArray())
				{
					list.Add(new JSONObject(v));
				}
				break;
			case JsonValueKind.String:
				type = Type.STRING;
				str = e.GetString();
				break;
			case JsonValueKind.Number:
				type = Type.NUMBER;
				n = (float)e.GetDouble();
				break;
			case JsonValueKind.True:
			case JsonValueKind.False:
				type = Type.BOOL;
				b = e.GetBoolean();
				break;
			default:
				type = Type.NULL;
				break;
		}
	}

	public void AddField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT)
		{
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		keys.Add(name);
		list.Add(obj ?? new JSONObject(Type.NULL));
	}

	public void AddField(string name, float val)
	{
		AddField(name, new JSONObject(Type.NUMBER) { n = val });
	}

	public bool HasField(string name)
	{
		return keys != null && keys.Contains(name);
	}

	public JSONObject this[string name]
	{
		get
		{
			int i = keys == null ? -1 : keys.IndexOf(name);
			return i < 0 ? null : list[i];
		}
	}

	public string Print(bool pretty = false)
	{
		StringBuilder sb = new StringBuilder();
		Print(sb, 0, pretty);
		return sb.ToString();
	}

	private void Print(StringBuilder sb, int depth, bool pretty)
	{
		switch (type)
		{
			case Type.STRING:
				Quote(sb, str ?? "");
				break;
			case Type.NUMBER:
				// NaN and infinities are written as null in this stub, whereas the library writes
				// the quoted strings "NaN", "INFINITY" and "NEGINFINITY".
				sb.Append(float.IsNaN(n) || float.IsInfinity(n) ? "null" : n.ToString("R", CultureInfo.InvariantCulture));
				break;
			case Type.BOOL:
				sb.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
			case Type.ARRAY:
				bool obj = type == Type.OBJECT;
				sb.Append(obj ? '{' : '[');
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
					{
						sb.Append(',');
					}
					if (pretty)
					{
						sb.Append('\n').Append('\t', depth + 1);
					}
					if (obj)
					{
						Quote(sb, keys[i]);
						sb.Append(pretty ? ": " : ":");
					}
					list[i].Print(sb, depth + 1, pretty);
				}
				if (pretty && list.Count > 0)
				{
					sb.Append('\n').Append('\t', depth);
				}
				sb.Append(obj ? '}' : ']');
				break;
			default:
				sb.Append("null");
				break;
		}
	}

	private static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"').Append(JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString()).Append('"');
	}
}
