/*
 * GUI watch button that reports GUIType as its GUI ID and UIIndex as its index. It forwards
 * main-action clicks to CombatUIGUIManager and shows either the play or the pause sprite.
 */
using UnityEngine;

public class CombatCalendarWatchGUIComponent : GUIComponent
{
	public GameObject UISpriteWatch;
	public Sprite PlaySprite;
	public Sprite PauseSprite;
	public int UIIndex;
	public CombatUIGUIManager.CombatUIGUIType GUIType;
	
	override public int GetGuiID()
	{
		return (int)GUIType;
	}
	
	override public int GetGuiIndex()
	{
		return UIIndex;
	}

	override public bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			CombatUIGUIManager manager = (CombatUIGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	public void SetSprite(bool play)
	{
		SpriteRenderer renderer = UISpriteWatch.GetComponent<SpriteRenderer>();
		if (play)
		{
			renderer.sprite = PlaySprite;
		}
		else
		{
			renderer.sprite = PauseSprite;
		}
	}
}
