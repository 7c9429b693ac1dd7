/*
 * A tavern button of type Fire or Hire that forwards main-action clicks and all hovers to the
 * owning TavernGUIManager. It has setters for its background, label, and prestige-bonus text and
 * icon.
 */
using UnityEngine;

public class TavernFireHireButtonGUIComponent : GUIComponent
{
	public ButtonType buttonType;
	public GameObject UISpriteObject;
	public GameObject UITextObject;
	public GameObject UIPrestigeBonusObject;
	public GameObject UIPrestigeIconObject;

	public int UIIndex;

	public TavernGUIManager.TavernGUIType GUIType;

	public enum ButtonType
	{
		Fire,
		Hire,
	}

	/// <summary>
	/// Only the main action reaches the manager; any other click returns false.
	/// </summary>
	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			TavernGUIManager manager = (TavernGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		TavernGUIManager manager = (TavernGUIManager)Manager;
		return manager.OnHover(this);
	}

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}


	public void ChangeBack(Sprite sprite)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public void ChangeText(string text)
	{
		UITextObject.GetComponent<TextMesh>().text = text;
	}

	public void ChangeTextColor(Color color)
	{
		UITextObject.GetComponent<TextMesh>().color = color;
	}

	/// <summary>
	/// Shows the icon again, because RemovePrestigeBonus hides it.
	/// </summary>
	public void ChangePrestigeBonus(string text, Color textCoolor, Sprite icon)
	{
		UIPrestigeBonusObject.GetComponent<TextMesh>().text = text;
		UIPrestigeBonusObject.GetComponent<TextMesh>().color = textCoolor;
		UIPrestigeIconObject.SetActive(true);
		UIPrestigeIconObject.GetComponent<SpriteRenderer>().sprite = icon;
	}

	/// <summary>
	/// Clears the bonus text and hides the icon; the text color is left unchanged.
	/// </summary>
	public void RemovePrestigeBonus()
	{
		UIPrestigeBonusObject.GetComponent<TextMesh>().text = string.Empty;
		UIPrestigeIconObject.SetActive(false);
	}
}
