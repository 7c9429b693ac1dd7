/*
 * Development tool that changes texture filtering, anisotropic level and mipmap bias for every
 * sprite under this object, through inspector context menu entries or a Ctrl+Shift+F toggle
 * between point and bilinear filtering.
 */
using UnityEngine;

public class ChangeSpriteSettingsEditor : MonoBehaviour {

	//DANGER: Change only for development purpose
	private SpriteRenderer[] allSprites;

	public float MipMapBias;
	public int AnisotropicFilteringLevel;

	public bool isPoint;



	void Awake() {

		// Gathered once, so sprites added under this object later are not affected.
		allSprites = gameObject.GetAllComponentsInChildren<SpriteRenderer>();
		// Reset here, so the toggle always assumes bilinear first, whatever the inspector shows.
		isPoint = false;
	}

	void ChangeFiltering(FilterMode filter) {
		if (allSprites == null) {
			return;
		}

		foreach (SpriteRenderer s in allSprites) {
			if (s.sprite != null) {
				// This sets the texture itself, so any other renderer sharing that texture changes
				// too.
				s.sprite.texture.filterMode = filter;
			}
		}
	}

	[ContextMenu("Change all sprites Anisotropic Level")]
	private void ChangeAnisoLevel() {
		if (allSprites == null) {
			return;
		}
		foreach (SpriteRenderer sr in allSprites) {
			if (sr.sprite != null) {
				sr.sprite.texture.anisoLevel = AnisotropicFilteringLevel;
			}
		}
	}

	[ContextMenu("Change all sprites MipMap Bias")]
	private void ChangeMipMap() {
		if (allSprites == null) {
			return;
		}
		foreach (SpriteRenderer sr in allSprites) {
			if (sr.sprite != null) {
				sr.sprite.texture.mipMapBias = MipMapBias;
			}
		}
	}

	[ContextMenu("Change all sprites filter to bilinear")]
	private void ChangeFilteringToBilinear() {
		ChangeFiltering(FilterMode.Bilinear);
	}

	[ContextMenu("Change all sprites filter to point")]
	private void ChangeFilteringToPoint() {
		ChangeFiltering(FilterMode.Point);
	}

	void Update() {
		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F)) {
			// The first press switches to point filtering, the next one back to bilinear.
			ChangeFiltering(isPoint ? FilterMode.Bilinear : FilterMode.Point);
			isPoint = !isPoint;
		}
	}
}
