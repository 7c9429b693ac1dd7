using UnityEngine.Events;

/// <summary>
/// The actions of one popup type's two buttons, set in the scene (GenericPopupOnClickHandler's
/// methods among them).
/// </summary>
[System.Serializable]
public class GenericPopup {
	public GenericPopupManager.PopupType Type;
	public UnityEvent Button1;
	public UnityEvent Button2;
}
