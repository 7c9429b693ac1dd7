/*
 * Main menu counterpart of the options text component, keyed by MainMenuGUIType, setting TextMesh
 * text and colour with optional width fitting.
 */
using UnityEngine;
using UnityEngine.Events;

public class MainMenuTextGUIComponent : GUIComponent
{
	public GameObject					UITextObject;
	public int							UIIndex;
	public MainMenuGUIManager.MainMenuGUIType GUIType;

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

		// Reuses the current colour, so callers can change only the text.
		Change(text, textMesh.color);
	}

	public void Change(string text, Color col) 
	{
		TextMesh				textMesh = UITextObject.GetComponent<TextMesh>();
		TextMeshExtra			textMeshExtra = UITextObject.GetComponent<TextMeshExtra>();

		// Only objects carrying TextMeshExtra get their text fitted to lineWidth; all others show
		// the string unchanged.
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
