/*
 * Builds a JSON object whose children are all added under the key ENTRY and saves it
 * pretty-printed. It also loads a resource file and passes each child of an object-typed root to a
 * callback.
 */
using System;
using System.IO;

public class JSONFile
{
	public delegate void JSONObjectCallback(JSONObject obj);
	public delegate void JSONObjectSuccessfulReadCallback();

	private JSONObject m_root;

	public JSONFile()
	{
		m_root = new JSONObject(JSONObject.Type.OBJECT);
	}

	public JSONObject CreateEntry()
	{
		var entry = new JSONObject(JSONObject.Type.OBJECT);
		m_root.AddField("ENTRY", entry);
		return entry;
	}

	public bool Save(string filename)
	{
		try
		{
			using (StreamWriter outfile = new StreamWriter(filename))
			{
				outfile.Write(m_root.Print(true));
				return true;
			}
		}
		catch (Exception e)
		{
			Logging.Log(string.Empty + e);
		}

		return false;
	}

	public bool Load(string filename, JSONObjectSuccessfulReadCallback read, JSONObjectCallback fn)
	{
		try
		{
			// read fires once before parsing, and only when the text is non-empty; an empty file
			// still returns true without calling either callback.
			var contents = FileSystem.LoadResourceText(filename);
			if (contents.Length > 0)
			{
				read();
				JSONObject j = new JSONObject(contents);
				if (j == null)
				{
					Logging.LogError("[JSONFile] - failed to parse JSON file...");
				}

				// iterate over all object in the JSON file (root)
				switch (j.type)
				{
					case JSONObject.Type.OBJECT:
						for (int i = 0; i < j.list.Count; ++i)
						{
							fn(j.list[i]);
						}
						break;
				}
			}
			return true;
		}
		catch (Exception e)
		{
			Logging.LogError("" + e);
		}

		return false;
	}
}
