/*
 * Sets the title row of an event popup: the description text and a category sprite. When a
 * TextMeshExtra sits on the text object, the text is fitted through the TextSizeHelper on Manager,
 * so Manager must carry one in that case.
 */
using UnityEngine;

/// <summary>
/// Title for event popups
/// </summary>
public class EventTitleGUIComponent : GUIComponent
{
	public GameObject UITextDescription; // TextMesh
	public GameObject UISpriteCategory; // SpriteRenderer
	public int NumberOptions;

	public int UIIndex;
	public EventsGUIManager.EventsGUIType GUIType;

	public override int GetGuiID()
	{
		return (int)GUIType;
	}

	public override int GetGuiIndex()
	{
		return UIIndex;
	}

	public void Fill(string desc, Sprite category)
	{
		TextMesh textMesh = UITextDescription.GetComponent<TextMesh>();
		TextMeshExtra textExtra = UITextDescription.GetComponent<TextMeshExtra>();
		if(textExtra != null) {
			TextSizeHelper helper = Manager.GetComponent<TextSizeHelper>();
			textMesh.text = helper.GetTextInBounds(desc, -1);
		} else {
			textMesh.text = desc;
		}
		SpriteRenderer sprite = UISpriteCategory.GetComponent<SpriteRenderer>();
		sprite.sprite = category;
	}
}
