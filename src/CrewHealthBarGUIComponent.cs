/*
 * Drives a health bar object, reporting its GUI type as its ID and its slot index, and passing
 * current and maximum health ratios to a slice controller.
 */
using UnityEngine;

public class CrewHealthBarGUIComponent : GUIComponent
{
	public GameObject UIHealthBarObject;
	public int UIIndex;
	public CrewGUIManager.CrewGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int) GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
	
	public void SetHealth(float HpRatio, float HpMaxRatio)
	{
		// Both ratios are set before UpdateMaterial, so the material is refreshed once with both
		// new values.
		var health = UIHealthBarObject.GetComponent<HorizScaleSliceController>();
		health.SliceFactor = HpRatio;
		health.ScaleFactor = HpMaxRatio;
		health.UpdateMaterial();
	}
}
