/*
 * Tavern confirm-popup element, identified by GUIType and UIIndex, whose ChangeText sets the text
 * of its TextMesh.
 */
using UnityEngine;

public class TavernConfirmPopupGUIComponent : GUIComponent
{
		public GameObject UITextObject;
		public int UIIndex;
		public TavernGUIManager.TavernGUIType GUIType;

		public override int GetGuiID ()
		{
				return (int)GUIType;
		}

		public override int GetGuiIndex ()
		{
				return UIIndex;
		}

        public void ChangeText(string text)
        {
            var tm = UITextObject.GetComponent<TextMesh>();
            var extra = UITextObject.GetComponent<TextMeshExtra>();
            // With a TextMeshExtra attached, the text is passed through TextBoundsHelper to fit
            // lineWidth; the colour is left unchanged.
            if (extra != null)
            {
                tm.text = TextBoundsHelper.GetTextInBounds(tm, text, extra.lineWidth);
            }
            else
            {
                tm.text = text;
            }
        }
}
