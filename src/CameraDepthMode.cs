using UnityEngine;

public class CameraDepthMode : MonoBehaviour {
    public Camera currentCam = new Camera();

    // Use this for initialization
    void Start () {
        // Asks the camera to render a depth texture for shaders that sample it.
        currentCam.depthTextureMode = DepthTextureMode.Depth;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
