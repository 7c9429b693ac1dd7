/*
 * Passes main-action clicks and hovers on to the owning NavigationGUIManager, which decides the
 * result, and lets that manager swap the button's sprite.
 */
using UnityEngine;

/// <summary>
/// The calendar's help button: a click pauses and opens the map's tutorial popup.
/// </summary>
public class NavigationCalendarHelpGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public NavigationGUIManager.NavigationGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			// The cast throws if Manager is not a NavigationGUIManager.
			NavigationGUIManager gm = (NavigationGUIManager)Manager;
			return gm.OnClick(this);
		}
		// Secondary clicks are left unhandled.
		return false;
	}

	public override bool OnHover()
	{
		NavigationGUIManager gm = (NavigationGUIManager)Manager;
		return gm.OnHover(this);
	}

	public void Change(Sprite sprite)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}
}
