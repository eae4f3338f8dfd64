/*
 * Paths under the application's data folder, and a whole-file text read through System.IO.
 */
using System.IO;
using UnityEngine;

public class FilePaths
{
	public static string RootPath
	{
		get { return Application.dataPath; }
	}

	public static string InsightPath
	{
		get { return RootPath + "/insights.json"; }
	}
}

public class FileSystem
{
	public static string LoadResourceText(string path)
	{
		return File.ReadAllText(path);
	}
}
