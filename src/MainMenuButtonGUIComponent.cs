/*
 * A main-menu button that reports its MainMenuGUIType as its ID and UIIndex as its index. Hover
 * and main-action clicks go to its MainMenuGUIManager; other clicks return false.
 */
using UnityEngine;

public class MainMenuButtonGUIComponent : GUIComponent
{
	public int UIIndex;

	public MainMenuGUIManager.MainMenuGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public override bool OnHover()
	{
		MainMenuGUIManager mainMenuGUIManager = (MainMenuGUIManager)Manager;
		return mainMenuGUIManager.OnHover(this);
	}

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			MainMenuGUIManager mainMenuGUIManager = (MainMenuGUIManager)Manager;
			return mainMenuGUIManager.OnClick(this);
		}
		return false;
	}
}
