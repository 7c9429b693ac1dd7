/*
 * Drives one TextMesh on the character creation screen: a manager finds it by GUI type and index,
 * then sets its text and colour, with wrapping to a width when a TextMeshExtra is present, and the
 * component hands key events back to that manager.
 */
#region

using UnityEngine;

#endregion

public class CharacterCreationTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public CharacterCreationGUIManager.CharacterCreationGUIType GUIType;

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
		var textMesh = UITextObject.GetComponent<TextMesh>();

		// Passing the mesh's current colour means only the text changes.
		Change(text, textMesh.color);
	}

	public void Change(string text, Color col)
	{
		var textMesh = UITextObject.GetComponent<TextMesh>();
		var textMeshExtra = UITextObject.GetComponent<TextMeshExtra>();

		// If meshextra is existant, then we need to constrict any line overruns
		if (textMeshExtra != null)
		{
			// The TextMeshExtra lineWidth sets the limit for the text's lines.
			textMesh.text = TextBoundsHelper.GetTextInBounds(textMesh, text, textMeshExtra.lineWidth);
		}
		else
			textMesh.text = text;
		textMesh.color = col;
	}

	public void ChangeColor(Color col)
	{
		var textMesh = UITextObject.GetComponent<TextMesh>();

		textMesh.color = col;
	}

	private void OnKeyStroke()
	{
		// The cast throws unless the assigned Manager is a CharacterCreationGUIManager.
		var manager = (CharacterCreationGUIManager) Manager;
		manager.OnKeyStroke();
	}

	private void OnSpecialKeyStroke()
	{
		var manager = (CharacterCreationGUIManager) Manager;
		manager.OnSpecialKeyStroke();
	}
}
