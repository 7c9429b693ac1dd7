/*
 * Skills-screen element that reports its GUIType as ID and UIIndex as index, and swaps the sprite
 * on UISpriteObject's SpriteRenderer.
 */
using UnityEngine;

public class SkillsSpriteGUIComponent : GUIComponent
{
		public GameObject UISpriteObject;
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

		public void Change(Sprite sprite)
		{
				var render = UISpriteObject.GetComponent<SpriteRenderer>();
				render.sprite = sprite;
		}

}
