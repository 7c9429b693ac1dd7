/*
 * Sets the text and color of the TextMesh on its linked object, reporting its type and index as ID
 * and position.
 */
using UnityEngine;

public class ShipTextGUIComponent : GUIComponent
{
    public GameObject UITextObject;
    public int UIIndex;
    public ShipGUIManager.ShipGUIType GUIType;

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
        TextMesh txtmsh = UITextObject.GetComponent<TextMesh>();
        txtmsh.text = text;
        txtmsh.color = color;
    }

    /// <summary>
    /// Keeps the current text and changes only the color.
    /// </summary>
    public void ChangeColor(Color color)
    {
        TextMesh txtmsh = UITextObject.GetComponent<TextMesh>();
        txtmsh.color = color;
    }
}
