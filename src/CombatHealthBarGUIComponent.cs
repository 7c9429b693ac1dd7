/*
 * Health bar widget that the GUI manager identifies by GUIType and UIIndex, and that passes HP
 * ratios to a slice controller.
 */
using UnityEngine;

public class CombatHealthBarGUIComponent : GUIComponent {
	
	public GameObject UIHealthBarObject;
	public int UIIndex;
	public Combat2GUIManager.CombatGUIType GUIType;
	
	public override int GetGuiID() {
		return (int)GUIType;
	}
	public override int GetGuiIndex() {
		return UIIndex;
	}
	
	/// <summary>
	/// HpRatio goes to SliceFactor and HpMaxRatio to ScaleFactor, and UpdateMaterial is then called
	/// to apply both.
	/// </summary>
	public void SetHealth( float HpRatio, float HpMaxRatio ) {
		VertScaleSliceController controller = UIHealthBarObject.GetComponent< VertScaleSliceController >();
		controller.SliceFactor = HpRatio;
		controller.ScaleFactor = HpMaxRatio;
		controller.UpdateMaterial();
	}

	public void ChangeColor( Color color ) {
		// The search includes inactive children, and only the first SpriteRenderer found is
		// recolored.
		SpriteRenderer renderer = GetComponentInChildren< SpriteRenderer >(true);
		renderer.color = color;
	}
}
