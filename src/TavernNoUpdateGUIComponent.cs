/*
 * A tavern GUI element that only reports GUIType and UIIndex as its ID and index, with no click or
 * hover handling.
 */
using UnityEngine;

public class TavernNoUpdateGUIComponent : GUIComponent {	
	public int UIIndex;
	public TavernGUIManager.TavernGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
}
