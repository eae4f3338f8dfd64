/*
 * Debug component that caches six components from its own GameObject at Start and logs their
 * enabled flags and motion state every frame as one multi-line message. All six must be on the
 * same object: GetComponent returns null for a missing one, and Update then throws on the first
 * null access.
 */
using UnityEngine;

public class FPLFoxInspector : MonoBehaviour {

	private Animator _foxAnimator;
	private PathController _pathController;
	private CharacterVelocity _characterVelocity;
	private ActorControllerRootMotion _rootMotion;
	private FoxAnimController _foxAnimController;
	private CompanionAI _companionAI;

	/// <summary>
	/// GetComponent searches only this GameObject, not its children or parents, so components on a
	/// child model are not found.
	/// </summary>
	void Start()
	{
		_foxAnimator = this.GetComponent<Animator> (); 
		_pathController = this.GetComponent<PathController> (); 
		_characterVelocity = this.GetComponent<CharacterVelocity> (); 
		_rootMotion = this.GetComponent<ActorControllerRootMotion> ();
		_foxAnimController = this.GetComponent<FoxAnimController> ();
		_companionAI = this.GetComponent<CompanionAI> ();
	}
	void Update()
	{
		// Runs every frame, so at 60 frames per second this writes 60 long messages a second; each
		// "\n" starts the group for the next component.
		Debug.Log("name = " + this.name +
		          " anim enabled = " + _foxAnimator.enabled +
		          " anim speed = " + _foxAnimator.speed +
		          "\n Path contro enabled = " + _pathController.enabled +
		          " Orienting = " + _pathController.Orienting +
		          " PathPercentage = " + _pathController.PathPercentage +
		          " path speed = " + _pathController.speed+
		          "\n char vel enabled = " + _characterVelocity.enabled +
		          " char vel = " + _characterVelocity.GetVelocity()+
		          "\n _rootMotion.enabled = "  + _rootMotion.enabled +
		          " AllowRootRotation = " + _rootMotion.AllowRootRotation +
		          " velocity = " + _rootMotion.velocity +
		          "\n _foxAnimController.enabled = " + _foxAnimController.enabled +
		          " CurrentAbsSpeed" + _foxAnimController.CurrentAbsSpeed +
		          " CurrentSpeed = " + _foxAnimController.CurrentSpeed +
		          " Velocity = " + _foxAnimController.Velocity +
		          "\n _companionAI.enabled = " + _companionAI.enabled +
		          "_companionAI.AIEnabled = " + _companionAI.AIEnabled +
		          " IsInAutomatonState = " + _companionAI.IsInAutomatonState() +
		          " IsInFollowState = " + _companionAI.IsInFollowState());
	}
}
