/*
 * Lets a popup manager find this text element by its popup GUI type and index, and set the text or
 * color of the TextMesh on the linked object.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

public class TutorialPopupTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex=0;
	public TutorialPopupGUIManager.TutorialPopupGUIType GUIType;
	public bool FitInBounds=false;
	
    public override int GetGuiID()
    {
		return (int)GUIType;
    }

    public override int GetGuiIndex()
    {
        return UIIndex;
    }

    public void Change(string text)
    {
    	// Change text
    	TextMesh textMesh = UITextObject.GetComponent<TextMesh>(); // textMesh
    	// When set, the helper on the Manager object rewrites the text before display, so that
    	// object must carry a TextSizeHelper.
    	if(FitInBounds)
    	{
    		TextSizeHelper helper = Manager.GetComponent<TextSizeHelper>();
    		textMesh.text = helper.GetTextInBounds(text);
    	}
    	else
    	{
    		textMesh.text = text;
    	}
    }
    
    public void ChangeColor(Color color)
    {
    	// Change text color
    	TextMesh textMesh = UITextObject.GetComponent<TextMesh>(); // textMesh
    	textMesh.color = color;
    }
}
