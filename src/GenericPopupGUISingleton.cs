/*
 * Holds the shared button sprites and text colors that GenericPopupGUIManager switches between for
 * hovered and idle buttons.
 */
using UnityEngine;

public class GenericPopupGUISingleton : Singleton<GenericPopupGUISingleton>
{
	public Sprite ButtonInactive;
	public Sprite ButtonActive;
	public Color ButtonTextColorInactive;
	public Color ButtonTextColorActive;

	protected GenericPopupGUISingleton() {}
}
