/*
 * Wraps a sprite object for the crew GUI: it reports its GUI type and slot index, swaps the
 * sprite, and sets boolean shader flags as 1 or 0 floats.
 */
using UnityEngine;

public class CrewSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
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
	
	public void Change(Sprite sprite)
	{
		var rend = UISpriteObject.GetComponent<SpriteRenderer>();
		rend.sprite = sprite;
	}
	
	public void ChangeBoolProperty(string property, bool value)
	{
		var rend = UISpriteObject.GetComponent<Renderer>();
		// Materials without the named property are left unchanged, so a flag can be sent to any
		// renderer.
		if (rend.material.HasProperty(property))
			rend.material.SetFloat(property, value ? 1f : 0f);
	}
}
