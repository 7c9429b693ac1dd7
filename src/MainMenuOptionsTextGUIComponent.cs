/*
 * Wraps a TextMesh child of the main menu options screen as a GUI component, keyed by GUIType and
 * UIIndex, and sets its text and colour, fitting the text to a line width when one is given.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuOptionsTextGUIComponent : GUIComponent
{
	public GameObject							UITextObject;
	public int									UIIndex;
	public MainMenuOptionsGUIManager.MainMenuOptionsGUIType GUIType;

	public override int GetGuiID()
	{
		return (int) GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Change(string text)
	{
		TextMesh				textMesh = UITextObject.GetComponent<TextMesh>();

		// Passes the mesh's current colour so only the text changes.
		Change(text, textMesh.color);
	}

	public void Change(string text, Color col) 
	{
		TextMesh				textMesh = UITextObject.GetComponent<TextMesh>();
		TextMeshExtra			textMeshExtra = UITextObject.GetComponent<TextMeshExtra>();

		// TextMeshExtra is optional; when present, its lineWidth is passed to TextBoundsHelper so
		// the text is fitted to that width instead of being set raw.
		if (textMeshExtra != null)
		{
			textMesh.text = TextBoundsHelper.GetTextInBounds(textMesh, text, textMeshExtra.lineWidth);
		}
		else
		{
			textMesh.text = text;
		}
		textMesh.color = col;
	}     

	public void ChangeColor(Color col) 
	{
		TextMesh				textMesh = UITextObject.GetComponent<TextMesh>();

		textMesh.color = col;
	}     
}
