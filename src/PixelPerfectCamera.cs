using UnityEngine;

///<summary>
/// Place this script on the main camera.
/// It also sets the simulation to a pixels-perfect world
///</summary>
public class PixelPerfectCamera : MonoBehaviour {
	public Vector2 nativeResolution = new Vector2(320,568); 

	public static float pixelsToUnits=1;
	public static float scale = 1;
	public static float size = 9.4f;
   	// Use this for initialization
	void Awake()
	{
		Camera camera = GetComponent<Camera>();
		if (camera.orthographic) {
			float screenHeight = Screen.height;
			PixelPerfectCamera.scale = screenHeight / nativeResolution.y;
			PixelPerfectCamera.pixelsToUnits *= scale;
			camera.orthographicSize = PixelPerfectCamera.size = screenHeight / 2 / PixelPerfectCamera.pixelsToUnits;
		}
	}

	void Update()
	{
		Camera camera = GetComponent<Camera>();
		if (camera.orthographic) {
			// Reset to 1 before multiplying, or the static value would compound every frame.
			PixelPerfectCamera.pixelsToUnits = 1;
			float screenHeight = Screen.height;
			PixelPerfectCamera.scale = screenHeight / nativeResolution.y;
			PixelPerfectCamera.pixelsToUnits *= scale;
			// For example, at 1136 px high, scale is 2 and size is 1136/2/2 = 284, which is half
			// of 568 on any screen.
			camera.orthographicSize = size = screenHeight / 2 / PixelPerfectCamera.pixelsToUnits;
		}
	}
}
