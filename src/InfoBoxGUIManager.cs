using UnityEngine;

/// <summary>
/// The main menu's info box: a panel with a close button. It is hidden when the intro video
/// starts; closing it hides its objects.
/// </summary>
public class InfoBoxGUIManager : GUIManager {

	public enum InfoBoxGUIType {
		CloseButton
	}

	public GameObject[] GUIObjects;

	bool closeHighlight;

	public override void ShowGUI() {
		foreach(GameObject o in GUIObjects) {
			o.SetActive(true);
		}
		Init();
		base.ShowGUI();
	}

	public override void HideGUI() {
		foreach(GameObject o in GUIObjects) {
			o.SetActive(false);
		}
		base.HideGUI();
	}

	public bool OnHover(InfoBoxButtonGUIComponent guiComp) {
		closeHighlight = guiComp.GUIType == InfoBoxGUIType.CloseButton;
		return closeHighlight;
	}

	public bool OnClick(InfoBoxButtonGUIComponent guiComp) {
		if(guiComp.GUIType != InfoBoxGUIType.CloseButton) {
			return false;
		}
		HideGUI();
		return true;
	}

	protected override void OnHoverNothing() {
		closeHighlight = false;
	}

	protected override void UpdateGUIComponent(TaggedGUIComponent comp) {
	}

	protected override void UpdateAllGUIComponents() {
	}

	protected override void Init() {
		closeHighlight = false;
		SetAllComponentsDirty();
	}
}
