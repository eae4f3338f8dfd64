/*
 * Holds an inspector flag muteAudio, default true; Start is empty and nothing here reads it.
 */
using UnityEngine;

public class FPLEditorAudioMuter : MonoBehaviour {
	
	public bool muteAudio = true;

	private void Start () {
	}
}
