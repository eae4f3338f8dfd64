// Stand-in for the Prime31 Play Game Services plug-in: a sign-in service that never signs anyone in, recording what was asked of it.
namespace Prime31
{
	public static class PlayGameServices
	{
		public static bool debugLogEnabled { get; private set; } // host side: not in the real library
		public static int authenticateRequests { get; private set; } // host side: not in the real library

		public static bool isSignedIn()
		{
			return false;
		}

		public static void enableDebugLog(bool shouldEnable)
		{
			debugLogEnabled = shouldEnable;
		}

		public static void authenticate()
		{
			authenticateRequests++;
		}

		public static void Reset() // host side: not in the real library
		{
			debugLogEnabled = false;
			authenticateRequests = 0;
		}
	}
}
