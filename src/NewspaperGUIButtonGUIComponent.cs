/*
 * Clickable newspaper element with a sprite background and a text label. Its GUIType and UIIndex
 * are returned as its GUI ID and index. Clicks and hovers are forwarded to the owning
 * NewspaperGUIManager, which restyles the element through ChangeBack, Change and ChangeColor.
 */
using UnityEngine;

public class NewspaperGUIButtonGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UITextObject;

	public int UIIndex;
	public NewspaperGUIManager.NewspaperGUIType GUIType;

	public override int GetGuiID() 
	{
		return (int) GUIType;
	}

	public override int GetGuiIndex() 
	{
		return UIIndex;
	}

	public override bool OnClick(bool mainAction)
	{
		// Only the main action is forwarded; any other click reports false.
		if(mainAction)
		{
			NewspaperGUIManager manager = (NewspaperGUIManager)Manager;
			return manager.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		NewspaperGUIManager manager = (NewspaperGUIManager)Manager;
		return manager.OnHover(this);
	}

	public void ChangeBack(Sprite sprite)
	{
		SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
		sr.sprite = sprite;
	}

	public void Change(string text)
	{
		TextMesh t = UITextObject.GetComponent<TextMesh>();
		t.text = text;
	}

	public void ChangeColor(Color color)
	{
		TextMesh t = UITextObject.GetComponent<TextMesh>();
		t.color = color;
	}
}
