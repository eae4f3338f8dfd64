/*
 * Coroutine that waits one second, pauses the game with the pause menu suppressed, then after four
 * end-of-frame yields unpauses and lets the menu show again.
 */
using UnityEngine;
using System.Collections;

public class FPLCinematicUtils {
	
	public static IEnumerator FixAIPausedAfterCinematicCoroutine () {
		yield return new WaitForSeconds(1);
		
		UIManager.DisableShowPauseMenu = true;
		GamestateManager.Instance.SetPaused( true, true );
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		UIManager.DisableShowPauseMenu = false;
		GamestateManager.Instance.SetPaused( false, true );
	}
}
