using UnityEngine;

/******************************************************
 * Attach this to the camera that's generating a viewport.
 * Resize the camera to provide a viewport sized to fit
 * between the corners.
 * *****************************************************/
[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(UnityEngine.Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	Camera mCam;
	
	// Use this for initialization
	void Start ()
	{
		mCam = camera;
		
		if(sourceCamera == null)
		{
			sourceCamera = Camera.main;
		}
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		if(topLeft != null && bottomRight != null)
		{
			Vector3 topLeftPixels = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 bottomRightPixels = sourceCamera.WorldToScreenPoint(bottomRight.position);
			
			// Screen y grows upward, so bottomRight's y is the rect's bottom. Example: on an
			// 800x800 screen, corners at (200,600) and (600,200) px give rect (0.25, 0.25, 0.5,
			// 0.5).
			Rect r = new Rect(topLeftPixels.x/Screen.width, bottomRightPixels.y/Screen.height,
				(bottomRightPixels.x-topLeftPixels.x)/Screen.width, (topLeftPixels.y-bottomRightPixels.y)/Screen.height);
			
			// Scaling by the height fraction keeps world units per pixel equal to a full-screen
			// camera of fullSize; height 0.5 with fullSize 1 gives 0.5.
			float size = fullSize * r.height;
			
			if(r != mCam.rect)
			{
				mCam.rect = r;
			}
			
			if(mCam.orthographicSize != size)
			{
				mCam.orthographicSize = size;
			}
		}
	}
}
