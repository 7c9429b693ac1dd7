/*
 * A clickable game-speed control in the navigation GUI. It reports its GUI type and index as IDs
 * and forwards main-action clicks and hovers to the owning NavigationGUIManager, which can swap
 * its sprite and text colour. Manager must be a NavigationGUIManager, or the casts throw.
 */
using UnityEngine;

public class NavigationGameSpeedGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UITextObject;
	public int UIIndex;
	public NavigationGUIManager.NavigationGUIType GUIType;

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
		if (mainAction)
		{
			NavigationGUIManager gm = (NavigationGUIManager) Manager;
			return gm.OnClick(this);
		}
		return false;
	}

	public override bool OnHover()
	{
		NavigationGUIManager gm = (NavigationGUIManager) Manager;
		return gm.OnHover(this);
	}

	public void ChangeSprite(Sprite sprite)
	{
		SpriteRenderer sr = UISpriteObject.GetComponent<SpriteRenderer>();
		sr.sprite = sprite;
	}

	public void ChangeTextColor(Color color)
	{
		TextMesh tm = UITextObject.GetComponent<TextMesh>();
		tm.color = color;
	}
}
