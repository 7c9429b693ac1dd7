/*
 * Ties one sprite object to a character creation GUI type and index, which a manager uses to find
 * it, then swaps its SpriteRenderer image.
 */
#region

using UnityEngine;

#endregion

public class CharacterCreationSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public CharacterCreationGUIManager.CharacterCreationGUIType GUIType;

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
		var sr = UISpriteObject.GetComponent<SpriteRenderer>();

		sr.sprite = sprite;
	}
}
