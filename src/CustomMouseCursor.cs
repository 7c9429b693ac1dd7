/*
 * Sets the hardware cursor from a list of animated cursor definitions and cycles through the
 * current definition's icons. SetCursor switches definition and resets the animation clock and
 * frame; Update works out the frame from real time elapsed since then.
 */
using System.Linq;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

public class CustomMouseCursor : MonoBehaviour
{
	public enum CursorType
	{
		Normal,
		Draggable,
		Dragging,
		Hidden
	}
	
	public List<CustomCursor> Cursors;
	
	public CursorType CurrentCursor;
	public int IconIndex;
	public float ActivationTime;
	
	// Use this for initialization
	void Start()
	{
		SetCursor(CursorType.Normal, true);
	}
	
	public void SetCursor(CursorType newCursor, bool force = false)
	{
		// Choosing the current type again does nothing unless forced, so its animation does not
		// restart; Start forces it because CurrentCursor may already be Normal.
		if (newCursor == CurrentCursor && !force)
			return;
			
		var cursor = Cursors
						.Slinq()
						.First(c => c.Type == newCursor);
		Cursor.SetCursor(cursor.Icons[0], cursor.HotSpot, CursorMode.Auto);
		CurrentCursor = newCursor;
		IconIndex = 0;
		ActivationTime = Time.realtimeSinceStartup;
	}
	
	// Update is called once per frame
	void Update()
	{
		var cursor = Cursors
						.Slinq()
						.First(c => c.Type == CurrentCursor);
						
		// Example: interval 0.5, four icons and 2.3 seconds elapsed gives (int)4.6 = 4, and 4 % 4
		// = 0.
		int newIndex = (int) ((Time.realtimeSinceStartup - ActivationTime) / cursor.Interval) % cursor.Icons.Count;
		if (newIndex != IconIndex)
		{
			// Steps one frame forward and wraps at the icon count instead of jumping straight to
			// newIndex.
			IconIndex ++;
			if (IconIndex == cursor.Icons.Count)
				IconIndex = 0;
			Cursor.SetCursor(cursor.Icons[IconIndex], cursor.HotSpot, CursorMode.Auto);
		}
	}
}
