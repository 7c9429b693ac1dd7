using UnityEngine;

/// <summary>
/// Moves the map camera: centres it on a map position, at once or scrolling there over a few
/// frames, and tells whether a scroll is running or has just ended.
/// </summary>
public class NavigationCameraController : MonoBehaviour
{
	public Camera MainCamera;
	// Map units per second of a smooth scroll
	public float ScrollSpeed = 10f;

	private bool scrolling;
	private Vector2 scrollTarget;
	private int scrollFinishedFrame = -1;

	public void CenterOnPosition(Vector2 position, bool smooth)
	{
		if (smooth)
		{
			scrollTarget = position;
			scrolling = true;
		}
		else
		{
			scrolling = false;
			SetCameraPosition(position);
		}
	}

	public bool IsScrolling()
	{
		return scrolling;
	}

	/// <summary>
	/// True on the frame a smooth scroll ended and the one after.
	/// </summary>
	public bool IsScrollingJustFinished()
	{
		return scrollFinishedFrame >= 0 && Time.frameCount - scrollFinishedFrame <= 1;
	}

	void SetCameraPosition(Vector2 position)
	{
		Transform cam = MainCamera.transform;
		cam.position = new Vector3(position.x, position.y, cam.position.z);
	}

	void Update()
	{
		if (!scrolling)
		{
			return;
		}
		Vector2 current = MainCamera.transform.position;
		Vector2 next = Vector2.MoveTowards(current, scrollTarget, ScrollSpeed * Time.unscaledDeltaTime);
		SetCameraPosition(next);
		if (next == scrollTarget)
		{
			scrolling = false;
			scrollFinishedFrame = Time.frameCount;
		}
	}
}
