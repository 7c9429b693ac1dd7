using UnityEngine;

/// <summary>
/// A sprite of the shipwright screen; ID and index identify it to ShipwrightGUIManager. The overlay
/// object is optional and shown only while blinking.
/// </summary>
public class ShipwrightSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UIOverlayObject;
	public int UIIndex;
	public ShipwrightGUIManager.ShipwrightGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(Sprite sprite, bool blinking)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
		if (UIOverlayObject != null)
			UIOverlayObject.SetActive(blinking);
	}
}
