/*
 * A close button on the secondary event popup that passes hover and main clicks to
 * EventsGUIManager and lets the manager swap its sprite, overlay and text color.
 */
using UnityEngine;

public class EventPopup2CloseButtonGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UITextObject;
	public GameObject UIOverlayObject;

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
		EventsGUIManager manager = (EventsGUIManager)Manager;
		return manager.OnHover(this);
	}

	public override bool OnClick(bool mainAction)
	{
		if (mainAction) {
			EventsGUIManager manager = (EventsGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	/// <summary>
	/// The overlay is optional; when present, it is shown exactly while blinking is true.
	/// </summary>
	public void Change(Sprite image, bool blinking)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = image;
		if (UIOverlayObject != null) {
			UIOverlayObject.SetActive(blinking);
		}
	}

	public void ChangeTextColor(Color color)
	{
		UITextObject.GetComponent<TextMesh>().color = color;
	}
}
