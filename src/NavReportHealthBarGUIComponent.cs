/*
 * Health bar slot for the nav report: it reports its type as GUI ID and UIIndex as slot. SetHealth
 * re-enables the bar and pushes the fill (HpRatio) and scale (HpMaxRatio) into
 * HorizScaleSliceController before rebuilding the material.
 */
using UnityEngine;

public class NavReportHealthBarGUIComponent : GUIComponent
{
	public GameObject UIHealthBarObject;
	
	public int UIIndex;

	public NavReportGUIManager.NavReportGUIType GUIType;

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
		UIHealthBarObject.SetActive(true);
		var scaler = UIHealthBarObject.GetComponent<HorizScaleSliceController>();
		scaler.SliceFactor = HpRatio;
		scaler.ScaleFactor = HpMaxRatio;
		scaler.UpdateMaterial();
	}

	public void Deactivate()
	{
		UIHealthBarObject.SetActive(false);
	}
}
