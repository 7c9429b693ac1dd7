using UnityEngine;

/// <summary>
/// A vertical bar drawn by a sliced material: SliceFactor (0..1) is the filled part of the bar and
/// ScaleFactor (0..1) its whole height. UpdateMaterial hands both to the renderer's material and
/// scales the bar's height from the size it had at start.
/// </summary>
public class VertScaleSliceController : MonoBehaviour {

	public float SliceFactor = 1f;
	public float ScaleFactor = 1f;

	private bool baseKnown = false;
	private float baseHeight;

	public void UpdateMaterial() {
		if (!baseKnown) {
			baseHeight = transform.localScale.y;
			baseKnown = true;
		}
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x, baseHeight * ScaleFactor, scale.z);

		Renderer rend = GetComponent<Renderer>();
		if (rend != null && rend.material != null) {
			rend.material.SetFloat("_SliceFactor", Mathf.Clamp01(SliceFactor));
		}
	}
}
