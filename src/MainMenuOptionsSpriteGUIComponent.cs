/*
 * Wraps a sprite child of the main menu options screen as a GUI component, reporting its GUIType
 * as ID and UIIndex as index, and swaps that child's sprite or tint.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuOptionsSpriteGUIComponent : GUIComponent
{
	public GameObject							UISpriteObject;
	public int									UIIndex;
	public MainMenuOptionsGUIManager.MainMenuOptionsGUIType GUIType;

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
		// The SpriteRenderer is looked up on every call, so UISpriteObject must carry one or this
		// line fails.
		SpriteRenderer			spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();

		spriteRenderer.sprite = sprite;
	}     

	public void ChangeColor(Color col) 
	{
		SpriteRenderer			spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();

		spriteRenderer.color = col;
	}     
}
