using UnityEngine;

public class CombatFloatingTextAnimationEvents : MonoBehaviour {

	public Combat2GUIManager GuiManager;

	private CombatTextGUIComponent FloatingTextComponent;

	/// <summary>
	/// Defining OnAnimatorMove makes the Animator hand root motion to this script, so leaving it
	/// empty keeps the animation from moving the object itself.
	/// </summary>
	void OnAnimatorMove() {
	}
}
