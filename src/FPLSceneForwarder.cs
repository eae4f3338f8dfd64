/*
 * Watches a MediaPlayerCtrl and loads sceneName once playback has started and then left the
 * PLAYING state; ForwardScene can also be called directly to skip ahead.
 */
using UnityEngine;

public class FPLSceneForwarder : MonoBehaviour {
	
	//attached to a GameObject for moviePlayer
	public string sceneName;
	public MediaPlayerCtrl mediaPlayerCtrl;
	private bool startedPlaying = false;
	private bool ended = false;

	void Start(){
	}
	
	/// <summary>
	/// startedPlaying stops the early, not-yet-playing states from triggering; ended limits
	/// LoadLevel to one call. Any later state other than PLAYING, a pause included, forwards the
	/// scene.
	/// </summary>
	void Update() {
		if( !startedPlaying && mediaPlayerCtrl.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING )
		{
			startedPlaying = true;
		}
		if( !ended && startedPlaying && mediaPlayerCtrl.GetCurrentState() != MediaPlayerCtrl.MEDIAPLAYER_STATE.PLAYING )
		{
			End();
			ended = true;
		}
	}

	private void End(){
		ForwardScene();
	}
	
	public void ForwardScene(){
		Application.LoadLevel (sceneName);
	}
}
