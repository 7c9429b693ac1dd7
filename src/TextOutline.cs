using UnityEngine;

/// <summary>
/// Outlined text: the object's TextMesh holds the text and its child TextMeshes are the outline
/// copies drawn behind it. Changing the text changes every copy; the text colour goes to the
/// object's TextMesh and the outline colour to the copies.
/// </summary>
public class TextOutline : MonoBehaviour {

	public void Change(string text) {
		foreach (TextMesh mesh in GetComponentsInChildren<TextMesh>(true)) {
			mesh.text = text;
		}
	}

	public void Change(string text, Color color, Color outlineColor) {
		Change(text);
		ChangeColor(color);
		ChangeOutlineColor(outlineColor);
	}

	public void ChangeColor(Color color) {
		TextMesh mesh = GetComponent<TextMesh>();
		if (mesh != null) {
			mesh.color = color;
		}
	}

	public void ChangeOutlineColor(Color color) {
		TextMesh own = GetComponent<TextMesh>();
		foreach (TextMesh mesh in GetComponentsInChildren<TextMesh>(true)) {
			if (mesh != own) {
				mesh.color = color;
			}
		}
	}
}
