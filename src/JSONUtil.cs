/*
 * Reads typed values from a JSONObject with a fallback default, and builds flat JSON object text
 * from a string dictionary.
 */
using System.Collections.Generic;
using System.Text;

public class JSONUtil
{
	public static int GetInt(JSONObject obj, string key, int defaultValue = 0)
	{
		// A key that is present but of the wrong type also yields defaultValue, so a string "5"
		// read with GetInt returns the default.
		if (!obj.HasField(key) || obj[key].type != JSONObject.Type.NUMBER)
		{
			return defaultValue;
		}
		// The cast truncates toward zero: 3.9 becomes 3 and -2.7 becomes -2.
		return (int)obj[key].n;
	}

	public static float GetFloat(JSONObject obj, string key, float defaultValue = 0f)
	{
		if (!obj.HasField(key) || obj[key].type != JSONObject.Type.NUMBER)
		{
			return defaultValue;
		}
		return obj[key].n;
	}

	public static string GetString(JSONObject obj, string key, string defaultValue = "")
	{
		if (!obj.HasField(key) || obj[key].type != JSONObject.Type.STRING)
		{
			return defaultValue;
		}
		return obj[key].str;
	}

	public static bool GetBool(JSONObject obj, string key, bool defaultValue = false)
	{
		if (!obj.HasField(key) || obj[key].type != JSONObject.Type.BOOL)
		{
			return defaultValue;
		}
		return obj[key].b;
	}

	public static bool HasArray(JSONObject obj, string key)
	{
		if (!obj.HasField(key))
			return false;
		if (obj[key].type == JSONObject.Type.ARRAY)
			return true;

		return false;
	}

	public static string DictionaryToJson(Dictionary<string, string> dict)
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("{\n");
		int last = dict.Count - 1;
		int index = 0;
		foreach (KeyValuePair<string, string> kv in dict)
		{
			// Keys and values are escaped, so a quote, backslash or line break stays inside its string.
			sb.Append("\"" + Escape(kv.Key) + "\":\"" + Escape(kv.Value) + "\"");
			// The comma goes after every pair but the last: with two pairs, index 0 is below last
			// (1) and gets one, index 1 does not.
			if (index++ < last)
				sb.Append(",\n");
			sb.AppendLine();
		}
		sb.AppendLine("}");

		return sb.ToString();
	}

	static string Escape(string text)
	{
		// Backslashes are doubled first, so the backslashes added by the later replacements are
		// not doubled again.
		return text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
	}
}
