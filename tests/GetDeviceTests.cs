using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// GetDevice reads the process's command line, so these run the example host, a desktop player.
/// </summary>
public class GetDeviceTests
{
	static string RunExample(string arg)
	{
		// Run from the test output folder, where Example.dll and its Data folder are found.
		var start = new ProcessStartInfo("dotnet", "Example.dll " + arg) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
		using (var process = Process.Start(start))
		{
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	[Theory]
	[InlineData("-d", "device.txt", "standin-device-0001")]
	[InlineData("/v", "version.txt", "121212")]
	public void SwitchWritesFileThenQuits(string arg, string file, string contents)
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Data", file);
		// Deleted first, so the read below proves this run wrote the file.
		File.Delete(path);
		string output = RunExample(arg);
		Assert.Equal(contents, File.ReadAllText(path));
		File.Delete(path);
		// No DRM.bin is present, so after writing the file the token check still fails and asks to
		// quit.
		Assert.Contains("DRM.bin file not Found", output);
		Assert.Contains("Quit requested: True", output);
	}
}
