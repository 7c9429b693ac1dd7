/*
 * Text element of the bug report dialog: the manager sets its string and color, and its key-stroke
 * methods forward to the manager, which updates the editable description.
 */
using UnityEngine;

public class BugReportTextGUIComponent : GUIComponent 
{
	public GameObject UITextObject;
	public int UIIndex = 0;
	public BugReportGUIManager.BugReportGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int)GUIType;
	}
	
	public override int GetGuiIndex()
	{	
		return UIIndex;
	}
	
	/// <summary>
	/// Fits the text only when UITextObject has a TextMeshExtra: a TextSizeHelper on this
	/// component's own object takes priority, otherwise TextBoundsHelper wraps to tme.lineWidth;
	/// without TextMeshExtra the text is set unchanged.
	/// </summary>
	public void Change(string text) 
	{
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		TextMeshExtra tme = UITextObject.GetComponent<TextMeshExtra>();
		
		TextSizeHelper tsh = this.GetComponent<TextSizeHelper>();
		if (null != (Object) tme) {
			if (null != (Object) tsh) {
				textMesh.text = tsh.GetTextInBounds(text, -1);
			} else {
				textMesh.text = TextBoundsHelper.GetTextInBounds(textMesh, text, tme.lineWidth);
			}
		} else {
			textMesh.text = text;
		}
    }

	public void ChangeColor(Color col)
	{
		TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
		textMesh.color = col;
	}

	void OnKeyStroke() {
		BugReportGUIManager manager = (BugReportGUIManager)Manager;
		manager.OnKeyStroke();
	}

	void OnSpecialKeyStroke() {
		BugReportGUIManager manager = (BugReportGUIManager)Manager;
		manager.OnSpecialKeyStroke();
	}

}
