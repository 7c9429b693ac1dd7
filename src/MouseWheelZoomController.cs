/*
 * Each frame, adds the mouse scroll-wheel axis to the attached camera's orthographic size.
 */
using UnityEngine;

public class MouseWheelZoomController : MonoBehaviour 
{
    Camera curCamera;

	void Start ()
    {
        curCamera = GetComponent<Camera>();
	}
	
	void Update ()
    {
        curCamera.orthographicSize += Input.GetAxis("Mouse ScrollWheel");
	}
}
