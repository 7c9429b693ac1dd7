/*
 * Chooses which child tooltip object to use for a screen-space box or point, and where to anchor
 * it. Start caches the direct children that carry a TooltipObject, and every lookup walks that
 * cache, so Start must run before any lookup. The lookups filter candidates by tooltip type, line
 * count and whether the tooltip fits on screen. They then pick one by preferred arrow direction
 * and size. Position helpers turn the box and an arrow direction into an anchor point, optionally
 * clamped to the camera view. Text lookups also rewrap the caller's string, passed by ref, to the
 * chosen tooltip's line width through TextBoundsHelper.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TooltipObjectsManager : MonoBehaviour
{
	/// <summary>
	/// When true, the selection helpers keep the preferred-direction candidate even if a candidate
	/// with another direction is under 75% of its width.
	/// </summary>
	public bool IgnoreTooltipObjectsSize;
	/// <summary>
	/// Used for text measuring in place of any tooltip whose own TextMesh has a dynamic font.
	/// </summary>
	public TextMesh DefaultTextMesh;

	// TOOLTIP OBJECTS CACHING
	private List<GameObject> tooltipObjects;

	private void Start()
	{
		tooltipObjects = new List<GameObject>();
		// Only direct children are scanned, and only once, so grandchildren and children added
		// after Start never become candidates.
		for(int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i).gameObject;
			if(child.GetComponent<TooltipObject>() != null)
				tooltipObjects.Add(child);
		}
	}

	// TEXT MESSAGE SIZE
	private TextMesh GetTextMesh(TooltipObject tooltipObject)
	{
		// The returned mesh is what TextBoundsHelper.GetTextInBounds measures against when
		// wrapping text to a tooltip's LineWidth.
		if(tooltipObject.TextMesh.font.dynamic)
			return DefaultTextMesh;
		return tooltipObject.TextMesh;
	}

	//TOOLTIP DIRECTION
	private Vector2 GetTooltipPosition(Rect box, TooltipObject.TooltipDirection direction = TooltipObject.TooltipDirection.NoDirection)
	{
		// Returns the midpoint of the box edge the tooltip sits beyond, with no screen clamping.
		// For example, with box center (0,0), width 4 and height 2, ArrowDown gives (0,1),
		// ArrowLeft gives (2,0), ArrowRight gives (-2,0) and ArrowUp gives (0,-1). NoDirection, or
		// any other value, gives the center.
		switch(direction)
		{
		case TooltipObject.TooltipDirection.ArrowDown:
			return box.center + new Vector2(0f, box.height*0.5f);

		case TooltipObject.TooltipDirection.ArrowLeft:
			return box.center + new Vector2(box.width*0.5f, 0f);

		case TooltipObject.TooltipDirection.ArrowRight:
			return box.center - new Vector2(box.width*0.5f, 0f);

		case TooltipObject.TooltipDirection.ArrowUp:
			return box.center - new Vector2(0f, box.height*0.5f);

		default:
			return box.center;
		}
	}

	private Vector2 GetTooltipPositionToFitInScreen(Rect box, TooltipObject tooltip, TooltipObject.TooltipDirection direction, Camera cam)
	{
		// Viewport 0.01 and 0.99 leave a 1% margin on every side of the visible area once
		// converted to world points.
		Vector3 botLeft = new Vector3(0.01f, 0.01f, 0f);
		Vector3 topRight = new Vector3(0.99f, 0.99f, 0f);
		
		Vector3 botLeftScreen = cam.ViewportToWorldPoint(botLeft);
		Vector3 topRightScreen = cam.ViewportToWorldPoint(topRight);
		Vector2 position = box.center;
		// Each case starts from the same edge point as GetTooltipPosition and then clamps it.
		// Along the arrow's axis, one bound moves in by the image's full size and the other stays
		// at the margin; across it, both bounds move in by half the image size. For example, if
		// the margin spans x from -10 to 10 and extents.x is 2, an ArrowDown anchor at x 9.5
		// becomes 8. NoDirection returns the center unclamped.
		switch(direction)
		{
		case TooltipObject.TooltipDirection.ArrowDown:
			position = box.center + new Vector2(0f, box.height*0.5f);
			position.x = Mathf.Clamp(position.x, botLeftScreen.x + tooltip.Image.bounds.extents.x, 
			                               topRightScreen.x - tooltip.Image.bounds.extents.x);
			position.y = Mathf.Clamp(position.y, botLeftScreen.y + tooltip.Image.bounds.size.y, 
			                               topRightScreen.y);
			break;
		
		case TooltipObject.TooltipDirection.ArrowLeft:
			position = box.center + new Vector2(box.width*0.5f, 0f);
			position.x = Mathf.Clamp(position.x, botLeftScreen.x, 
			                               topRightScreen.x - tooltip.Image.bounds.size.x);
			position.y = Mathf.Clamp(position.y, botLeftScreen.y + tooltip.Image.bounds.extents.y, 
			                               topRightScreen.y - tooltip.Image.bounds.extents.y);
			break;
		
		case TooltipObject.TooltipDirection.ArrowRight:
			position = box.center - new Vector2(box.width*0.5f, 0f);
			position.x = Mathf.Clamp(position.x, botLeftScreen.x + tooltip.Image.bounds.size.x, 
			                               topRightScreen.x);
			position.y = Mathf.Clamp(position.y, botLeftScreen.y + tooltip.Image.bounds.extents.y, 
			                               topRightScreen.y - tooltip.Image.bounds.extents.y);
			break;
		
		case TooltipObject.TooltipDirection.ArrowUp:
			position = box.center - new Vector2(0f, box.height*0.5f);
			position.x = Mathf.Clamp(position.x, botLeftScreen.x + tooltip.Image.bounds.extents.x, 
			                               topRightScreen.x - tooltip.Image.bounds.extents.x);
			position.y = Mathf.Clamp(position.y, botLeftScreen.y, 
			                               topRightScreen.y - tooltip.Image.bounds.size.y);
			break;
		}
		return position;
	}

	/// <summary>
	/// Pushes the anchor past the box edge by half the BackRenderer's localScale on the arrow axis.
	/// For example, a box centered at (0,0) with height 2 and a scale y of 3 gives (0,2.5) for
	/// ArrowDown.
	/// </summary>
	private Vector2 GetVariableTooltipPosition(Rect box, TooltipObject tooltip, TooltipObject.TooltipDirection direction, Camera cam)
	{
		Vector3 botLeft = new Vector3(0.01f, 0.01f, 0f);
		Vector3 topRight = new Vector3(0.99f, 0.99f, 0f);

		Vector2 position = box.center;
		// Up and down arrows clamp x, and left, right and NoDirection clamp y; the arrow-axis
		// coordinate is never clamped.
		bool clampsX = false;
		switch(direction)
		{
		case TooltipObject.TooltipDirection.ArrowDown:
			position = box.center + new Vector2(0f, box.height*0.5f + tooltip.BackRenderer.transform.localScale.y*0.5f);
			clampsX = true;
			break;
		
		case TooltipObject.TooltipDirection.ArrowLeft:
			position = box.center + new Vector2(box.width*0.5f + tooltip.BackRenderer.transform.localScale.x*0.5f, 0f);
			break;
		
		case TooltipObject.TooltipDirection.ArrowRight:
			position = box.center + new Vector2(-box.width*0.5f - tooltip.BackRenderer.transform.localScale.x*0.5f, 0f);
			break;
		
		case TooltipObject.TooltipDirection.ArrowUp:
			position = box.center + new Vector2(0f, -box.height*0.5f - tooltip.BackRenderer.transform.localScale.y*0.5f);
			clampsX = true;
			break;
		}

		if(clampsX)
		{
			position.x = Mathf.Clamp(position.x, 
			                         cam.ViewportToWorldPoint(botLeft).x + tooltip.BackRenderer.transform.localScale.x*0.5f, 
			                         cam.ViewportToWorldPoint(topRight).x - tooltip.BackRenderer.transform.localScale.x*0.5f);
		}
		else
		{
			position.y = Mathf.Clamp(position.y, 
			                         cam.ViewportToWorldPoint(botLeft).y + tooltip.BackRenderer.transform.localScale.y*0.5f, 
			                         cam.ViewportToWorldPoint(topRight).y - tooltip.BackRenderer.transform.localScale.y*0.5f);
		}
		return position;
	}

	// META-METHODS FOR CALLING SHOW TOOLTIP
	private GameObject GetBestNonTextTooltip(Camera cam, Rect box, out Vector2 tooltipPosition, 
	                                            TooltipObject.TooltipDirection preferredDirection, 
	                                         TooltipObject.TooltipObjectType tooltipType, int lines = -1)
	{
		// Non text tooltips are more forgiving of exact screen placement
		List<GameObject> toShowList = new List<GameObject>();
		// Set when no candidate fits on screen, so the chosen tooltip's position is clamped with
		// GetTooltipPositionToFitInScreen instead of taken raw.
		bool outOfScreen = false;
		foreach(var go in tooltipObjects)
		{
			TooltipObject tooltip = go.GetComponent<TooltipObject>();
			// A lines value of -1 disables the line filter; any other value keeps only tooltips
			// whose LineNumber equals it exactly.
			if( lines != -1 && lines != tooltip.LineNumber ) { continue; }
			// If there's any that displays in the screen, TRUE
			if(tooltip.GetTooltipType() == tooltipType && 
			   tooltip.DoesFitInScreen(GetTooltipPosition(box, tooltip.ArrowDirection), cam))
				toShowList.Add(go);
		}
		
		// Nope, just return does not fit in screen
		if(toShowList.Count == 0)
		{
			// Fallback pass: with nothing fitting, every tooltip of the type and line count
			// qualifies, whatever its screen fit.
			foreach(var go in tooltipObjects)
			{
				TooltipObject tooltip = go.GetComponent<TooltipObject>();
				if( lines != -1 && lines != tooltip.LineNumber ) { continue; }
				if(tooltip.GetTooltipType() == tooltipType)
					toShowList.Add(go);
			}
			outOfScreen = true;
		}

		GameObject tooltipObject;
		// The first match in child order wins; unlike the text paths, size is not compared here.
		tooltipObject = toShowList.FirstOrDefault(t => t.GetComponent<TooltipObject>().ArrowDirection == 
		                                           preferredDirection);
		if(tooltipObject != null)
		{
			var to = tooltipObject.GetComponent<TooltipObject>();
			if( outOfScreen )
			{
				tooltipPosition = GetTooltipPositionToFitInScreen(box, to, to.ArrowDirection, cam);
			}
			else
				tooltipPosition = GetTooltipPosition(box, to.ArrowDirection);
			return tooltipObject;
		}
		
		// Otherwise, the first candidate in child order with any other direction is taken.
		tooltipObject = toShowList.FirstOrDefault(t => t.GetComponent<TooltipObject>().ArrowDirection != 
		                                           preferredDirection);
		if(tooltipObject != null)
		{
			var to = tooltipObject.GetComponent<TooltipObject>();
			if( outOfScreen )
			{
				tooltipPosition = GetTooltipPositionToFitInScreen(box, to, to.ArrowDirection, cam);
			}
			else
				tooltipPosition = GetTooltipPosition(box, tooltipObject.GetComponent<TooltipObject>().ArrowDirection);
			return tooltipObject;
		}
		
		// Reached only when no tooltip of this type and line count exists at all, since the
		// fallback pass keeps every one of them.
		tooltipPosition = Vector2.zero;
		return null;
	}

	public GameObject GetBestCityTooltip(Camera cam, Rect box, out Vector2 tooltipPosition, 
	                                     TooltipObject.TooltipDirection preferredDirection)
	{
		return GetBestNonTextTooltip(cam, box, out tooltipPosition, preferredDirection, TooltipObject.TooltipObjectType.City );
	}

	public GameObject GetBestCompartmentTooltip(Camera cam, Rect box, out Vector2 tooltipPosition, 
	                                     TooltipObject.TooltipDirection preferredDirection)
	{
		return GetBestNonTextTooltip(cam, box, out tooltipPosition, preferredDirection, TooltipObject.TooltipObjectType.Compartment );
	}

	public GameObject GetBestCrewTooltip(Camera cam, Rect box, out Vector2 tooltipPosition, 
	                                     TooltipObject.TooltipDirection preferredDirection, int numBonuses)
	{
		// numBonuses acts as the line filter, so only crew tooltips whose LineNumber equals it can
		// be chosen.
		return GetBestNonTextTooltip(cam, box, out tooltipPosition, preferredDirection, TooltipObject.TooltipObjectType.Crew, numBonuses );
	}

	/// <summary>
	/// Gets the best tooltip for objects where space is very limited
	/// </summary>
	public GameObject GetBestTooltip(Camera cam, ref string text, Rect box, out Vector2 tooltipPosition, 
	                                 TooltipObject.TooltipDirection preferredDirection, bool ignoreBorders = false)
	{
		// Text tooltips are more strict of exact screen placement. 
		// If a tooltip does not fit in the screen, show else (it's emergency mode)
		List<GameObject> toShowList = new List<GameObject>();
		foreach(var go in tooltipObjects)
		{
			TooltipObject tooltip = go.GetComponent<TooltipObject>();
			// Only Standard, fixed-size tooltips are considered, and those that don't fit on
			// screen at their edge position are skipped unless ignoreBorders is set.
			if(tooltip.GetTooltipType() != TooltipObject.TooltipObjectType.Standard
			   || tooltip.VariableSize||
			   (!tooltip.DoesFitInScreen(GetTooltipPosition(box, tooltip.ArrowDirection), cam) && !ignoreBorders))
				continue;

			// If the lines are -1, then it's an "autosizing" tooltip, use it, will accommodate text size
			if(tooltip.LineNumber == -1)
			{
				toShowList.Add(go);
				continue;
			}

			// The text is formatted so it doesn't overflow, we can then use it for formatting, the order in this sequence is important
			string aux = TextBoundsHelper.UndoMultilineTransform(text);
			// The wrapping is done on a copy, aux, so the caller's text is untouched until a
			// winner is chosen. A tooltip is kept only if the wrapped copy has exactly LineNumber
			// lines; text that wraps to 3 lines passes a 3-line tooltip but not a 2- or 4-line
			// one.
			aux = TextBoundsHelper.GetTextInBounds(GetTextMesh(tooltip), aux, tooltip.LineWidth, -1, true);

			// If both text is *EXACTLY* the same lenght, use it
			// Problem: Text may be of smaller size than tooltip, making the tooltip excessively big
			if(ExtensionMethods.GetLines(aux) == tooltip.LineNumber)
				toShowList.Add(go);
		}

		// Autosizing tooltips (LineNumber -1) sort ahead of every fixed-line tooltip in the same
		// direction group.
		GameObject tooltipObject = GetLowestLinesSmallestTooltip(toShowList, preferredDirection);
		if(tooltipObject == null) {
			// With no candidate, the text is left as passed in and the position falls back to the
			// box center.
			Debug.LogError("No Visible Tooltip!!! Text: " + text);
			tooltipPosition = box.center;
			return null;
		}
		TooltipObject to = tooltipObject.GetComponent<TooltipObject>();
		// Only now is the ref string rewrapped, and only to the winner's width, so the caller
		// receives text formatted for the tooltip returned.
		text = TextBoundsHelper.UndoMultilineTransform(text);
		text = TextBoundsHelper.GetTextInBounds(GetTextMesh(to), text, to.LineWidth, -1, true);
		// The position is the raw edge point; unlike the non-text path, it is never clamped to the
		// screen.
		tooltipPosition = GetTooltipPosition(box, to.ArrowDirection);
		return tooltipObject;
	}

	public GameObject ShowVariableTooltip(Camera cam, ref string text, Rect box, 
	                                      TooltipObject.TooltipDirection preferredDirection)
	{
		// Those may be a little more flexible
		GameObject tooltipObject = tooltipObjects.FirstOrDefault(t => t.GetComponent<TooltipObject>().VariableSize);
		if(tooltipObject == null)
			return null;

		// Formats the text
		TooltipVariableObject to = tooltipObject.GetComponent<TooltipVariableObject>();
		text = TextBoundsHelper.GetTextInBounds(GetTextMesh(to), text, to.LineWidth, -1, true);
		
		// May return a different position
		TooltipObject.TooltipDirection finalDirection, secondArrowDirection;
		// A false result returns null with nothing shown, but by then the ref text has already
		// been rewrapped.
		if(!to.GetArrowDirectionsForTextHeightAndPosition(text.GetLines(), box.center, preferredDirection, cam, 
		                                                  out finalDirection, out secondArrowDirection))
		{
			return null;
		}
		// The anchor comes from the resolved finalDirection, which may differ from
		// preferredDirection.
		Vector2 tooltipPosition = GetTooltipPosition(box, finalDirection);
		// This is the one path in this class that displays a tooltip itself; the other lookups
		// only return the object and position.
		to.ShowVariableTooltip(text, tooltipPosition, finalDirection, secondArrowDirection, 
		                       TooltipComponent.TooltipAlignment.Left);
		return tooltipObject;
	}

	// SMALLER TOOLTIP
	private GameObject GetSmallestTooltip(List<GameObject> tooltips, TooltipObject.TooltipDirection preferredDirection)
	{
		// Size is ranked by the squared diagonal of the image bounds (width² + height²), not by
		// area.
		var smallests = tooltips
				  .Where(t => t.GetComponent<TooltipObject>().ArrowDirection == preferredDirection)
				  .OrderBy(t => t.GetComponent<TooltipObject>().Image.bounds.size.sqrMagnitude);

		var otherSmallests = tooltips
				  .Where(t => t.GetComponent<TooltipObject>().ArrowDirection != preferredDirection)
				  .OrderBy(t => t.GetComponent<TooltipObject>().Image.bounds.size.sqrMagnitude);
		
		GameObject smallest = smallests.FirstOrDefault();
		GameObject otherSmallest = otherSmallests.FirstOrDefault();
		if(smallest == null)
		{
			return otherSmallest;
		}
		
		if(otherSmallest == null)
		{
			return smallest;
		}
		
		// The comparison here uses width only; for example, if the preferred candidate is 4 wide,
		// another candidate must be under 3 wide to win.
		if(!IgnoreTooltipObjectsSize)
		{
			if(otherSmallest.GetComponent<TooltipObject>().Image.bounds.size.x < 
			   smallest.GetComponent<TooltipObject>().Image.bounds.size.x*0.75f)
			{
				return otherSmallest;
			}
		}
		
		return smallest;
	}

	/// <summary>
	/// The highest priority is number of lines, then preferred direction then smaller value)
	/// </summary>
	private GameObject GetLowestLinesSmallestTooltip(List<GameObject> tooltips, 
	                                                 TooltipObject.TooltipDirection preferredDirection)
	{
		// Within each direction group, candidates are sorted by LineNumber first and squared
		// diagonal second.
		var smallests = tooltips
				  .Where(t => t.GetComponent<TooltipObject>().ArrowDirection == preferredDirection)
				  .OrderBy(t => t.GetComponent<TooltipObject>().LineNumber)
				  .ThenBy(t => t.GetComponent<TooltipObject>().Image.bounds.size.sqrMagnitude);
		
		var otherSmallests = tooltips
				  .Where(t => t.GetComponent<TooltipObject>().ArrowDirection != preferredDirection)
				  .OrderBy(t => t.GetComponent<TooltipObject>().LineNumber)
				  .ThenBy(t => t.GetComponent<TooltipObject>().Image.bounds.size.sqrMagnitude);
		
		GameObject smallest = smallests.FirstOrDefault();
		GameObject otherSmallest = otherSmallests.FirstOrDefault();
		if(smallest == null)
		{
			return otherSmallest;
		}
		
		if(otherSmallest == null)
		{
			return smallest;
		}

		if(!IgnoreTooltipObjectsSize)
		{
			// The other-direction candidate wins only if it is both under 75% of the preferred
			// candidate's width and has no more lines. For example, widths 2.5 against 4 with 2
			// lines against 3 picks the other one.
			if(otherSmallest.GetComponent<TooltipObject>().Image.bounds.size.x < 
			   smallest.GetComponent<TooltipObject>().Image.bounds.size.x*0.75f &&
			   otherSmallest.GetComponent<TooltipObject>().LineNumber <= 
			   smallest.GetComponent<TooltipObject>().LineNumber)
			{
				return otherSmallest;
			}
		}
		
		return smallest;
	}

	/// <summary>
	/// Same filtering as the Rect overload, but the screen-fit test uses the given point for every
	/// candidate. This overload outputs no position and returns null silently when nothing
	/// qualifies.
	/// </summary>
	public GameObject GetBestTooltip(Camera cam, ref string text, Vector2 position, 
	                                 TooltipObject.TooltipDirection preferredDirection, bool ignoreBorders = false)
	{
		// Text tooltips are more strict of exact screen placement. 
		// If a tooltip does not fit in the screen, show else (it's emergency mode)
		List<GameObject> toShowList = new List<GameObject>();
		foreach(var go in tooltipObjects)
		{
			TooltipObject tooltip = go.GetComponent<TooltipObject>();
			if(tooltip.GetTooltipType() != TooltipObject.TooltipObjectType.Standard
			   || tooltip.VariableSize||
			   (!tooltip.DoesFitInScreen(position, cam) && !ignoreBorders))
				continue;
			
			// If the lines are -1, then it's an "autosizing" tooltip, use it, will accommodate text size
			if(tooltip.LineNumber == -1)
			{
				toShowList.Add(go);
				continue;
			}
			
			// The text is formatted so it doesn't overflow, we can then use it for formatting, the order in this sequence is important
			string aux = TextBoundsHelper.UndoMultilineTransform(text);
			aux = TextBoundsHelper.GetTextInBounds(GetTextMesh(tooltip), aux, tooltip.LineWidth, -1, true);
			
			// If both text is *EXACTLY* the same lenght, use it
			// Problem: Text may be of smaller size than tooltip, making the tooltip excessively big
			if(ExtensionMethods.GetLines(aux) == tooltip.LineNumber)
				toShowList.Add(go);
		}

		GameObject tooltipObject = GetLowestLinesSmallestTooltip(toShowList, preferredDirection);
		if(tooltipObject == null)
			return null;
		TooltipObject to = tooltipObject.GetComponent<TooltipObject>();
		text = TextBoundsHelper.UndoMultilineTransform(text);
		text = TextBoundsHelper.GetTextInBounds(GetTextMesh(to), text, to.LineWidth, -1, true);
		return tooltipObject;
	}
}
