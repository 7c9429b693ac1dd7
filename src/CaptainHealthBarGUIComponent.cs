/*
 * Drives one captain health bar, reporting its type and index to the GUIComponent base and passing
 * health ratios to the bar's slice controller.
 */
using UnityEngine;

public class CaptainHealthBarGUIComponent : GUIComponent {

	public GameObject UIHealthBarObject;
	public int UIIndex;

	public CaptainGUIManager.CaptainGUIType GUIType;

	public override int GetGuiID() {
		return (int) GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public void SetHealth(float HpRatio, float HpMaxRatio) {
		HorizScaleSliceController SliceController = UIHealthBarObject.GetComponent<HorizScaleSliceController>();
		SliceController.SliceFactor = HpRatio;
		SliceController.ScaleFactor = HpMaxRatio;
		// Both factors are set before the refresh, so the material is rebuilt once with the
		// current and maximum ratios together.
		SliceController.UpdateMaterial();
	}
}
