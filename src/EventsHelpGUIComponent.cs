/*
 * A help button sprite for the event dialog. GetGuiID returns its GUIType as an int so that
 * EventsGUIManager's help case routes it. Hover is forwarded to the manager, and clicks are
 * forwarded only for the main action.
 */
using UnityEngine;

public class EventsHelpGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;

	public int UIIndex;

	public EventsGUIManager.EventsGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public override bool OnHover()
	{
		EventsGUIManager eventsGUIManager = (EventsGUIManager)Manager;
		return eventsGUIManager.OnHover(this);
	}

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			EventsGUIManager eventsGUIManager = (EventsGUIManager)Manager;
			return eventsGUIManager.OnClick(this);
		}
		return false;
	}

	public void Change(Sprite image)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = image;
	}
}
