using UnityEngine;

/// <summary>
/// Collects log entries while logging and writes them, with JSONFile, when logging stops.
/// </summary>
public class DataLogger : GameObjectSingleton<DataLogger>
{
	private bool m_isLogging = false;
	private JSONFile m_file = new JSONFile();

	public string LogPath
	{
		get { return Application.persistentDataPath + "/datalog.json"; }
	}

	public bool IsLogging
	{
		get { return m_isLogging; }
		set
		{
			if (m_isLogging && !value)
			{
				m_file.Save(LogPath);
				m_file = new JSONFile();
			}
			m_isLogging = value;
		}
	}

	/// <summary>
	/// Each entry is kept under its category: { "ENTRY": { category: entry } }.
	/// </summary>
	public void Log(string category, JSONObject entry)
	{
		if (m_isLogging)
		{
			m_file.CreateEntry().AddField(category, entry);
		}
	}
}
