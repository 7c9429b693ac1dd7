/*
 * Reports a ship GUI element's ID as its GUIType value and its index as UIIndex.
 */
using UnityEngine;

public class ShipGUIComponent : GUIComponent {
    public ShipsDB.ShipType ShipType;
	public int UIIndex;
    public ShipGUIManager.ShipGUIType GUIType;
    public override int GetGuiID()
    {
        return (int)GUIType;
    }
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
}
