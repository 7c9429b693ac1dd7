/*
 * Skills-screen element, identified by its GUIType and UIIndex, that sets the text and colour of
 * the TextMesh on UITextObject.
 */
using UnityEngine;

public class SkillsTextGUIComponent : GUIComponent
{
		public GameObject UITextObject;
		public int UIIndex;
		public SkillsGUIManager.SkillsGUIType GUIType;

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
			TextMesh tm = UITextObject.GetComponent<TextMesh>();
			// Passes the current colour back in, so only the text changes.
			Change(text, tm.color);
		}

		public void Change(string text, Color col)
		{
			var tm = UITextObject.GetComponent<TextMesh>();
			var extra = UITextObject.GetComponent<TextMeshExtra>();
			// When a TextMeshExtra is attached, the text goes through TextBoundsHelper to fit its
			// lineWidth.
			if (extra != null)
			{
				tm.text = TextBoundsHelper.GetTextInBounds(tm, text, extra.lineWidth);
			}
			else
			{
				tm.text = text;
			}
			tm.color = col;
		}

		public void ChangeColor(Color col)
		{
			var tm = UITextObject.GetComponent<TextMesh>();
			tm.color = col;
		}

}
