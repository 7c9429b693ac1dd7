/*
 * Swaps the sprite or toggles shader flags on one captain UI sprite, identified to the
 * GUIComponent base by its type and index.
 */
using UnityEngine;

public class CaptainSpriteGUIComponent : GUIComponent {

	public GameObject UISpriteObject;
	public int UIIndex;

	public CaptainGUIManager.CaptainGUIType GUIType;

	public override int GetGuiID() {
		return (int) GUIType;
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	public void Change(Sprite sprite) {
		SpriteRenderer spriteRenderer = UISpriteObject.GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = sprite;
	}

	public void ChangeBoolProperty(string property, bool value) {
		Renderer renderer = UISpriteObject.GetComponent<Renderer>();
		// Materials that lack the property are skipped silently instead of receiving a value they
		// don't use.
		if (renderer.material.HasProperty(property)) {
			// Shaders have no bool properties, so true is written as 1.0 and false as 0.0.
			renderer.material.SetFloat(property, value ? 1.0f : 0.0f);
		}
	}
}
