/*
 * Main menu counterpart of the options sprite component: IDs come from
 * MainMenuGUIManager.MainMenuGUIType, and it swaps or tints the child's sprite.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuSpriteGUIComponent : GUIComponent
{
	public GameObject							UISpriteObject;
	public int									UIIndex;
	public MainMenuGUIManager.MainMenuGUIType	GUIType;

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
		// Fetched per call; UISpriteObject must have a SpriteRenderer.
		SpriteRenderer			spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();

		spriteRenderer.sprite = sprite;
	}     

	public void ChangeColor(Color col) 
	{
		SpriteRenderer			spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();

		spriteRenderer.color = col;
	}     
}
