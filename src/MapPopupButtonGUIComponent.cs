/*
 * Button in the map popup that hands main-action clicks and hovers to its owning
 * MapPopupGUIManager.
 */
using UnityEngine;
using UnityEngine.Events;

public class MapPopupButtonGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public GameObject UISpriteObject;
	public int									UIIndex;
	public MapPopupGUIManager.MapPopupGUIType 	GUIType;

	public override int GetGuiID()
	{
		return (int) GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public override bool OnClick(bool mainAction)
	{
		// Other click kinds are not handled and return false.
		if (mainAction)
		{
			// The cast requires the owning Manager to be a MapPopupGUIManager; any other manager
			// type makes it throw.
			var				popupManager = (MapPopupGUIManager) Manager;
			
			return popupManager.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		var					popupManager = (MapPopupGUIManager) Manager;
		
		return popupManager.OnHover(this);
	}
}
