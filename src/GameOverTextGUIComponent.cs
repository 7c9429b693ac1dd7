/*
 * Text slot on the game-over screen. GetGuiID returns its GUIType so the manager routes updates
 * here, and Change and ChangeColor edit the TextMesh on UITextObject.
 */
using System;
using UnityEngine;
public class GameOverTextGUIComponent : GUIComponent
{
    public GameObject UITextObject;
    public int UIIndex;
    public GameOverGUIManager.GameOverGUIType GUIType;
    public override int GetGuiID()
    {
        return (int)this.GUIType;
    }
    public override int GetGuiIndex()
    {
        return this.UIIndex;
    }


    /// <summary>
    /// When a TextSizeHelper is on this object, the text is fitted through GetTextInBounds first;
    /// otherwise it is set as is.
    /// </summary>
    public void Change(String text)
    {
        var t = this.UITextObject.GetComponent<TextMesh>();
        var b = this.GetComponent<TextSizeHelper>();
        if (b != null)
        {
            t.text = b.GetTextInBounds(text, -1);
        }
        else
        {
            t.text = text;
        }
    }

    public void ChangeColor(Color col)
    {
        var t = this.UITextObject.GetComponent<TextMesh>();
        t.color = col;
    }
}
