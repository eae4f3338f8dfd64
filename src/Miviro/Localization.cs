using System.Collections.Generic;

namespace MIVIRO
{
	/// <summary>
	/// Text for each key, from a string table data file of entries with KEY and TEXT.
	/// </summary>
	public class Localization
	{
		private Dictionary<string, string> m_strings = new Dictionary<string, string>();

		public Localization()
		{
			LoadStringTable(FilePaths.RootPath + "/strings.json");
		}

		/// <summary>
		/// Replaces the table, for instance when the language changes.
		/// </summary>
		public bool LoadStringTable(string path)
		{
			JSONFile jsonFile = new JSONFile();
			return jsonFile.Load(path, m_strings.Clear, AddString);
		}

		/// <summary>
		/// An unknown key gives the key back.
		/// </summary>
		public string GetString(string key)
		{
			string text;
			return m_strings.TryGetValue(key, out text) ? text : key;
		}

		private void AddString(JSONObject entry)
		{
			m_strings[JSONUtil.GetString(entry, "KEY")] = JSONUtil.GetString(entry, "TEXT");
		}
	}
}
