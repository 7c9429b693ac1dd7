/*
 * A trait scroll slot in the tavern that shows an icon and routes hovers and main-action clicks to
 * TavernGUIManager. IsCaptain chooses between the captain handlers and the crew handlers, and the
 * crew handlers also receive the ForHire flag.
 */
using UnityEngine;

public class TavernTraitScrollGUIComponent : GUIComponent {
	public GameObject UISpriteObject;

	public bool IsCaptain;
	public bool ForHire;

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

    public void Fill(Sprite icon)
    {
        UISpriteObject.GetComponent<SpriteRenderer>().sprite = icon;
    }

    public override bool OnHover()
    {
		TavernGUIManager manager = (TavernGUIManager)Manager;
		// IsCaptain takes precedence, so a captain slot never passes ForHire, even when it is set.
		if (IsCaptain)
        	return manager.OnCaptainTraitScrollHover(this);
		else
        	return manager.OnCrewTraitScrollHover(this, ForHire);
    }

    public override bool OnClick(bool mainAction)
    {
        if (mainAction)
        {
			TavernGUIManager manager = (TavernGUIManager)Manager;
			if (IsCaptain)
            	return manager.OnCaptainTraitScrollClick(this);
			else 
            	return manager.OnCrewTraitScrollClick(this, ForHire);
        }
        // A secondary action is reported as unhandled without reaching either handler.
        return false;
    }
}
