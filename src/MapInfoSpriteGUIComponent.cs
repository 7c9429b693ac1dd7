/*
 * Sprite part of the map info panel, keyed by MapInfoGUIType and UIIndex, used both for
 * backgrounds and for warning icons.
 */
using UnityEngine;
using UnityEngine.Events;

public class MapInfoSpriteGUIComponent : GUIComponent
{
	public GameObject							UISpriteObject;
	public int									UIIndex;
	public MapInfoGUIManager.MapInfoGUIType 	GUIType;

	public override int GetGuiID()
	{
		return (int) GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(Sprite sprite) 
	{
		SpriteRenderer			spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();

		// A null sprite leaves the renderer showing nothing, which is how the icon is cleared.
		spriteRenderer.sprite = sprite;
	}     
}
