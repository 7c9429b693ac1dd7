/*
 * Lets a tutorial manager find this text element by its tutorial GUI type and index, and set the
 * text or color of the TextMesh on the linked object.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

public class TutorialTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex=0;
	public TutorialGUIManager.TutorialGUIType GUIType;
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
    	// When set, the string shown is the one returned by the TextSizeHelper on the Manager
    	// object, not the raw text.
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
