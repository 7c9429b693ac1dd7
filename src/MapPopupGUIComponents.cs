/*
 * Two popup components: one swaps the sprite of a SpriteRenderer, and the other sets the text and
 * colour of a TextMesh. Each reports its popup type as an int ID and its slot index, so the popup
 * manager can route and redraw it. Every change looks the renderer up again with GetComponent on
 * the child object.
 */
using UnityEngine;

public class MapPopupSpriteGUIComponent : GUIComponent
{
	public GameObject UISpriteObject;
	public int UIIndex;
	public MapPopupGUIManager.MapPopupGUIType GUIType;
	
	public override int GetGuiID()
	{
		return (int) GUIType;
	}
	
	public override int GetGuiIndex()
	{
		return UIIndex;
	}
	
	public void Change(Sprite image)
	{
		SpriteRenderer render = UISpriteObject.GetComponent<SpriteRenderer>();
		render.sprite = image;
	}
}

public class MapPopupTextGUIComponent : GUIComponent
{
	public GameObject UITextObject;
	public int UIIndex;
	public MapPopupGUIManager.MapPopupGUIType GUIType;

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
		TextMesh textmesh = UITextObject.GetComponent<TextMesh>();
		textmesh.text = text;
	}
	
	public void ChangeColor(Color color)
	{
		TextMesh textmesh = UITextObject.GetComponent<TextMesh>();
		textmesh.color = color;
	}
}
