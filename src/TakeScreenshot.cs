/*
 * Saves a screenshot to ScreenShot.png when Key is pressed.
 */
using UnityEngine;

public class TakeScreenshot : MonoBehaviour 
{
	public KeyCode Key;

	void LateUpdate () 
	{
		if (Input.GetKeyDown (Key))
		{
			Application.CaptureScreenshot ("ScreenShot.png");
		}
		
	}
}
