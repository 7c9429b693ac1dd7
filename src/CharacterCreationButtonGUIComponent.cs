/*
 * Character creation button that reports its type and index to the GUIComponent base and passes
 * hover and click handling to the character creation GUI manager.
 */
using UnityEngine;

public class CharacterCreationButtonGUIComponent : GUIComponent {

	public int UIIndex;

	public CharacterCreationGUIManager.CharacterCreationGUIType GUIType;

	public override int GetGuiID() {
		return (int) GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public override bool OnHover() {
		CharacterCreationGUIManager GUIManager = (CharacterCreationGUIManager) Manager;
		return GUIManager.OnHover(this);
	}

	public override bool OnClick(bool mainAction) {
		if (mainAction) {
			CharacterCreationGUIManager GUIManager = (CharacterCreationGUIManager) Manager;
			return GUIManager.OnClick(this);
		}
		// Non-main clicks are not handled, so the button reports false.
		return false;
	}
}
