/*
 * Connects a combat GUI text element to Combat2GUIManager, exposing its GUI type and index as IDs
 * and forwarding hover, main-action clicks and animation ends. Text and color changes go to a
 * TextOutline if present, otherwise to the TextMesh.
 */
using UnityEngine;

public class CombatTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;

	public int UIIndex;
	
	public Combat2GUIManager.CombatGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)(GUIType);
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public override bool OnHover()
	{
		// Manager must be a Combat2GUIManager or the cast throws.
		Combat2GUIManager manager = (Combat2GUIManager)(Manager);
		return manager.OnHover(this);
	}

	public override bool OnClick( bool mainAction )
	{
		if(mainAction)
		{
			Combat2GUIManager manager = (Combat2GUIManager)(Manager);
			return manager.OnClick(this);
		}
		// Secondary actions are ignored and report false.
		return false;
	}

	public void Change( string text )
	{
		TextOutline textOutline = UITextObject.GetComponent<TextOutline>();
		if(textOutline != null)
		{
			textOutline.Change(text);
		}
		else
		{
			TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
			TextMeshExtra extra = UITextObject.GetComponent<TextMeshExtra>();
			if(extra != null)
			{
				// With TextMeshExtra present, the text is fitted to its lineWidth by
				// TextBoundsHelper before assignment.
				textMesh.text = TextBoundsHelper.GetTextInBounds(textMesh, text, extra.lineWidth);
			}
			else
			{
				textMesh.text = text;
			}
		}
	}

	public void ChangeColor(Color color)
	{
		TextOutline textOutline = UITextObject.GetComponent<TextOutline>();
		if(textOutline != null)
		{
			textOutline.ChangeColor(color);
		}
		else
		{
			TextMesh textMesh = UITextObject.GetComponent<TextMesh>();
			textMesh.color = color;
		}
	}

	public void ChangeOutlineColor(Color color)
	{
		// Plain TextMesh has no outline, so without TextOutline this call does nothing.
		TextOutline textOutline = UITextObject.GetComponent<TextOutline>();
		if(textOutline != null)
		{
			textOutline.ChangeOutlineColor(color);
		}
	}
	
	public void OnAnimationEnd()
	{
		Combat2GUIManager manager = (Combat2GUIManager) (Manager);
		manager.OnAnimationEnd(this);
	}
}
