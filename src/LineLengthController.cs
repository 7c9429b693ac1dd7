/*
 * Trims a line sprite through the _SliceFactorV material property. The value is the visible
 * fraction of the line, from 0 to 1. Slice first calls Orient to set the rotation and the y-scale
 * sign. It then takes the fraction either from LineLength or from where ObjectBound lies along the
 * line.
 */
using UnityEngine;

public class LineLengthController : MonoBehaviour {

	public enum LineOrientation {
		HorizontalRight,
		HorizontalLeft,
		VerticalUp,
		VerticalDown
	}
	public LineOrientation Orientation;

	public bool UseObjectAsBoundary;
	public float LineLength;
	public GameObject ObjectBound;

	void Orient() {
		var scale = transform.localScale;
		var rotation = Quaternion.Euler(0,0,0);

		switch(Orientation) {
			case LineOrientation.HorizontalRight:
				rotation = Quaternion.Euler(0,0,90);
				// Horizontal lines are the vertical sprite turned 90 degrees. The sign of the y
				// scale picks the direction, and the x and z scale are kept.
				scale.y = -1;
				break;
			case LineOrientation.HorizontalLeft:
				rotation = Quaternion.Euler(0,0,90);
				scale.y = 1;
				break;
			case LineOrientation.VerticalDown:
				rotation = Quaternion.Euler(0,0,0);
				scale.y = -1;
				break;
			case LineOrientation.VerticalUp:
				rotation = Quaternion.Euler(0,0,0);
				scale.y = 1;
				break;
		}

		transform.rotation = rotation;
		transform.localScale = scale;

	}

	public void Slice() {
		Orient();

		float referencePoint = 0;
		if(UseObjectAsBoundary) {
			
			if(ObjectBound == null) {
				// A missing bound shows the full line.
				GetComponent<Renderer>().material.SetFloat("_SliceFactorV", 1.0f);
				return;
			}

			if(Orientation == LineOrientation.HorizontalLeft || Orientation == LineOrientation.HorizontalRight) {
				referencePoint = ObjectBound.transform.position.x;
			} else {
				referencePoint = ObjectBound.transform.position.y;
			}
		}
		
		var sprite = GetComponent<SpriteRenderer>().sprite;
		// Unscaled sprite height, which is the line's length along its own axis.
		var spriteLength = sprite.bounds.size.y;

		var finalVal = 0f;

		if(UseObjectAsBoundary) {
			if(Orientation == LineOrientation.HorizontalLeft || Orientation == LineOrientation.HorizontalRight) {
				var lineMin = transform.position.x - (spriteLength/2);
				// Fraction from the line's lower end to the bound. With length 4, the line at y=0
				// and the bound at y=1, lineMin is -2 and (1+2)/4 gives 0.75.
				finalVal = Mathf.Clamp01((referencePoint - lineMin) / spriteLength);
			} else {
				var lineMin = transform.position.y - (spriteLength/2);
				finalVal = Mathf.Clamp01((referencePoint - lineMin) / spriteLength);
			}

			if(Orientation == LineOrientation.VerticalDown || Orientation == LineOrientation.HorizontalLeft) {
				// Down and left lines grow from the other end, so 0.75 becomes 0.25.
				finalVal = 1 - finalVal;
			}
		} else {
			// For example, LineLength 3 on a sprite of length 4 gives 0.75. Longer values are
			// clamped to 1.
			finalVal = Mathf.Clamp01(LineLength / spriteLength);
		}

		GetComponent<Renderer>().material.SetFloat("_SliceFactorV", finalVal);
	}
}
