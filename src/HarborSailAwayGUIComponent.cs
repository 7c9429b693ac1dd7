using UnityEngine;

/// <summary>
/// The harbour's sail-away button: swaps its sprite between active, inactive and disabled looks
/// (the overlay shows while blinking). Clicks and hovers go to the TavernGUIManager.
/// </summary>
public class HarborSailAwayGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public GameObject UIOverlayObject;
	public Sprite Active;
	public Sprite Inactive;
	public Sprite Disabled;

	public int UIIndex;
	public TavernGUIManager.TavernGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
			return ((TavernGUIManager)Manager).OnClick(this);
		return false;
	}

	public override bool OnHover()
	{
		return ((TavernGUIManager)Manager).OnHover(this);
	}

	public void Activate()
	{
		SetLook(Active, false);
	}

	public void Deactivate(bool blinking)
	{
		SetLook(Inactive, blinking);
	}

	public void Disable()
	{
		SetLook(Disabled, false);
	}

	void SetLook(Sprite sprite, bool blinking)
	{
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
		if (UIOverlayObject != null)
			UIOverlayObject.SetActive(blinking);
	}
}
