/*
 * Keeps a TextMesh line width and, when selected in the editor, draws two green vertical lines
 * marking that width, aligned to the anchor.
 */
using UnityEngine;

[RequireComponent (typeof(TextMesh))]
public class TextMeshExtra : MonoBehaviour {

	[HideInInspector]
	public float lineWidth;
	[HideInInspector]
	public bool useLineWidth = false;

	/*
	 * Debug
	 */

	void OnDrawGizmosSelected () {
		var textMesh = GetComponent<TextMesh> ();
		if (textMesh == null)
			return;

		// Lines span one unit above and below the position.
		float tempHeight = 2f;
		var up = transform.up * tempHeight * 0.5f;
		var down = -transform.up * tempHeight * 0.5f;
		var left = -transform.right * lineWidth * 0.5f;
		var right = transform.right * lineWidth * 0.5f;
		var floatingVector = transform.position;
		// Left anchors shift the span right by half the width, so lineWidth 4 puts lines at 0 and
		// 4 along the right axis; centre anchors stay centred.
		if (textMesh.anchor == TextAnchor.LowerLeft ||
		    textMesh.anchor == TextAnchor.MiddleLeft ||
		    textMesh.anchor == TextAnchor.UpperLeft) {
			floatingVector += right;
		} else if (textMesh.anchor == TextAnchor.UpperRight ||
		           textMesh.anchor == TextAnchor.MiddleRight ||
		           textMesh.anchor == TextAnchor.LowerRight) {
			floatingVector += left;
		}

		Gizmos.color = Color.green;
		Gizmos.DrawLine (floatingVector + left + up, floatingVector + left + down);
		Gizmos.DrawLine (floatingVector + right + up, floatingVector + right + down);
	}
}
