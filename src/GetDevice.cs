/*
 * Handles two startup duties for a Unity app. On Windows or macOS desktop players, a -d or -v
 * switch makes it write a text file into the data folder and request quit. Start reads the device
 * id from the signed DRM.bin token in the persistent data path and compares it with this machine's
 * id. Any mismatch or error logs the cause and requests quit.
 */
using System;
using UnityEngine;
using System.IO;

public class GetDevice : MonoBehaviour {
	public GUIText debug;
	
	void Awake () {
		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer) {
			foreach (string arg in Environment.GetCommandLineArgs ()) {
				// Both the dash and the slash forms are accepted, and each matching argument
				// writes its file and requests quit.
				if (arg == "-d" || arg == "/d") {
						
					string filepath = Application.dataPath + Path.DirectorySeparatorChar + "device.txt";
					Debug.Log(Application.dataPath + Path.DirectorySeparatorChar + "device.txt");
					// Writes the same identifier that Start later compares against the token.
					File.WriteAllText(filepath, SystemInfo.deviceUniqueIdentifier);
					Application.Quit();
						
				} else if (arg == "-v" || arg == "/v") {
						
					string filepath = Application.dataPath + Path.DirectorySeparatorChar + "version.txt";
					Debug.Log (Application.dataPath + Path.DirectorySeparatorChar + "version.txt");
					File.WriteAllText(filepath, "121212");
					Application.Quit ();
					
				}
			}
		}
	}
	  
	void Start () {
		try {
				
			Logging.LogError ("Started DRM check");
			// Built with a literal forward slash rather than Path.DirectorySeparatorChar.
			string deviceToken = Application.persistentDataPath + "/DRM.bin";
			Logging.LogError (deviceToken);
			string claimedDevice = TokenCheck.validateDevice (deviceToken);
			// The token's signature can be valid and the app still quits if it names a different
			// device.
			if (claimedDevice != SystemInfo.deviceUniqueIdentifier) {
				Logging.LogError ("Device Id invalid");
				Application.Quit ();
			}
			Logging.LogError ("Everything worked");
				
		} catch (FileNotFoundException ex) {
				
			Logging.LogError ("DRM.bin file not Found: " + ex.ToString ());
			Application.Quit ();
				
		} catch (InvalidToken ex) {
				
			Logging.LogError ("Invalid Token: " + ex.ToString ());
			Application.Quit ();
				
		} catch (System.IO.IsolatedStorage.IsolatedStorageException ex) {
		
			Logging.LogError ("Isolated Storage: " + ex.ToString ());
			Application.Quit ();
		} catch (Exception ex) {
				
			// The catch-all logs only the exception type, not its message.
			Logging.LogError (ex.GetType().ToString());
			Application.Quit ();
				
		}
	}
}
