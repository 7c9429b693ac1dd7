/*
 * Newspaper text element whose GUIType and UIIndex are returned as its GUI ID and index; Change
 * sets its displayed text.
 */
using UnityEngine;

public class NewspaperGUITextGUIComponent : GUIComponent
{
	public GameObject UITextObject;

	public int UIIndex;
	public NewspaperGUIManager.NewspaperGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(string text, bool centerIf1Line=false)
	{
		TextMesh t = UITextObject.GetComponent<TextMesh>();
		var textExtra = UITextObject.GetComponent<TextMeshExtra>();

		// With a TextMeshExtra present, the text is first fitted to its lineWidth. Without one,
		// the text is assigned as given and alignment is left unchanged.
		if (textExtra != null)
		{
			t.text = TextBoundsHelper.GetTextInBounds(t, text, textExtra.lineWidth);
			if (centerIf1Line && t.text.GetLines() == 1)
			{
				t.alignment = TextAlignment.Center;
				t.anchor = TextAnchor.UpperCenter;
				// Centering also moves the object to half the line width, for example x = 2 for a
				// lineWidth of 4, so the upper-centre anchor sits mid-line; the left case resets x
				// to 0.
				t.transform.localPosition = new Vector3(textExtra.lineWidth * .5f, t.transform.localPosition.y, t.transform.localPosition.z);
			}
			else
			{
				t.alignment = TextAlignment.Left;
				t.anchor = TextAnchor.UpperLeft;
				t.transform.localPosition = new Vector3(0, t.transform.localPosition.y, t.transform.localPosition.z);
			}
		}
		else
		{
			t.text = text;
		}
	}
}
