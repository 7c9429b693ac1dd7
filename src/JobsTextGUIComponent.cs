/*
 * A jobs UI text element, identified by GUIType and UIIndex, that writes into the TextMesh on
 * UITextObject. If a TextMeshExtra is also attached, the text is fitted with TextBoundsHelper to
 * its lineWidth before it is shown.
 */
using UnityEngine;

public class JobsTextGUIComponent : GUIComponent 
{
    public GameObject UITextObject;
    public int UIIndex;
    public JobsGUIManager.JobsGUIType GUIType;
	
    public override int GetGuiID()
    {
        return (int)GUIType;
    }
	
    public override int GetGuiIndex()
    {
        return UIIndex;
    }
	
    public void Change(string text, Color color)
    {
        var textMesh = UITextObject.GetComponent<TextMesh>();
		
        // Goes through the text-only overload so that bounds fitting still applies, then sets the
        // color.
        Change(text);
        textMesh.color = color;
    }

    public void Change(string text)
    {
        var textMesh = UITextObject.GetComponent<TextMesh>();
        var textMeshExtra = UITextObject.GetComponent<TextMeshExtra>();
		
        if(textMeshExtra != null)
        {
            textMesh.text = TextBoundsHelper.GetTextInBounds(textMesh, text, textMeshExtra.lineWidth);
        }
        else
        {
            textMesh.text = text;
        }
    }
}
