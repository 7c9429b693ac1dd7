using UnityEngine;

/// <summary>
/// A horizontal bar drawn by a sliced material: SliceFactor (0..1) is the filled part of the bar and
/// ScaleFactor (0..1) its whole width. UpdateMaterial hands both to the renderer's material and
/// scales the bar's width from the size it had at start.
/// </summary>
public class HorizScaleSliceController : MonoBehaviour {

	public float SliceFactor = 1f;
	public float ScaleFactor = 1f;

	private bool baseKnown = false;
	private float baseWidth;

	public void UpdateMaterial() {
		if (!baseKnown) {
			baseWidth = transform.localScale.x;
			baseKnown = true;
		}
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(baseWidth * ScaleFactor, scale.y, scale.z);

		Renderer rend = GetComponent<Renderer>();
		if (rend != null && rend.material != null) {
			rend.material.SetFloat("_SliceFactor", Mathf.Clamp01(SliceFactor));
		}
	}
}
