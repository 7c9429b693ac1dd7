/*
 * Letterboxes or pillarboxes the attached camera so its viewport keeps the configured width/height
 * ratio. The viewport rect is recomputed at start and again whenever the screen ratio differs from
 * the last one used.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FixAspectRatio : MonoBehaviour
{
	// Width/height
	public float AspectRatio;
	private float currentAspectRatio;

	void Start()
	{
		Fix();
	}

	void Fix()
	{
		currentAspectRatio = (float)Screen.width/(float)Screen.height;
		float value = currentAspectRatio/AspectRatio;
		Camera cam = GetComponent<Camera>();
		// Example: a 4:3 screen (1.333) with a 16:9 target (1.778) gives 0.75, so the viewport is
		// full width, 0.75 high, and centred at y 0.125.
		if (value < 1)
		{
			Rect rect = cam.rect;
			rect.width = 1f;
			rect.height = value;
			rect.x = 0;
			rect.y = (1 - value)/2;
			cam.rect = rect;
		}
		else 
		{
			float scaleheight = 1/value;
			Rect rect = cam.rect;
			rect.width = scaleheight;
			rect.height =1f;
			rect.x = (1 - scaleheight)/2;
			rect.y = 0;
			cam.rect = rect;
		}
	}

	void Update()
	{
		float aspectRatio = (float)Screen.width/(float)Screen.height;
		if (aspectRatio != currentAspectRatio)
		{
			Fix();
		}
	}
}
