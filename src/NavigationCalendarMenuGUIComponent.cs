/*
 * Acts as a calendar button that passes main-action clicks and every hover to its Manager, cast to
 * NavigationGUIManager, and returns that manager's answer. Other clicks are ignored and give
 * false. GUIType is its GUI id and UIIndex its index, and two setters change its sprite and text
 * colour.
 */
using UnityEngine;

/// <summary>
/// The calendar's menu button: a click pauses and opens the main menu.
/// </summary>
public class NavigationCalendarMenuGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UITextObject;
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
			NavigationGUIManager gm = (NavigationGUIManager)Manager;
			return gm.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		NavigationGUIManager gm = (NavigationGUIManager)Manager;
		return gm.OnHover(this);
	}

	public void ChangeSprite(Sprite sprite)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public void ChangeTextColor(Color color)
	{
		UITextObject.GetComponent<TextMesh>().color = color;
	}
}
