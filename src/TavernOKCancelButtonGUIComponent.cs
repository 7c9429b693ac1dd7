/*
 * A confirm or cancel button for the tavern screens. Main-action clicks and hovers go to
 * TavernGUIManager, which receives the component itself, so buttonType travels with the call.
 * ChangeBack restyles the background sprite and ChangeTextColor restyles the label color.
 */
using UnityEngine;

public class TavernOKCancelButtonGUIComponent : GUIComponent {
	
	public ButtonType buttonType;
	public enum ButtonType
	{
		Confirm,
		Cancel
	}

	public GameObject UISpriteObject;
    public GameObject UITextObject;

	public int UIIndex;
	public TavernGUIManager.TavernGUIType GUIType;	
	
	public override bool OnClick(bool mainAction)
	{
		if (mainAction)
		{
			TavernGUIManager manager = (TavernGUIManager)Manager;
			return manager.OnClick(this);
		}
		// A secondary action is ignored and reported as unhandled, so the manager never sees it.
		return false;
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
		// This needs a SpriteRenderer on UISpriteObject; without one, the assignment throws.
		UISpriteObject.GetComponent<SpriteRenderer>().sprite = sprite;
	}

    public void ChangeTextColor(Color color)
    {
        UITextObject.GetComponent<TextMesh>().color = color;
    }
    
    public override bool OnHover()
    {
        TavernGUIManager manager = (TavernGUIManager)Manager;
        return manager.OnHover(this);
    }
}
