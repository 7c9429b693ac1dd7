/*
 * Draws a stretchable arrow from this object's position to a movable point. Setting either end
 * calls AlignArrow. AlignArrow rotates the pivot toward the point, clamps the point's distance
 * into MinLength..MaxLength, and rescales the body through its HorizScaleSliceController. With
 * AttachPointToMouse set, the end follows the mouse every LateUpdate.
 */
using UnityEngine;

public class ArrowGUIController : MonoBehaviour {

	public float MinLength, MaxLength;
	public bool AttachPointToMouse;

	public GameObject ArrowBase , ArrowPoint , ArrowPointBase , ArrowBody , ArrowPivot;
	public Vector2 ArrowBaseDir;
	public float ArrowBaseLength;

	public Camera TargetCamera;

    HorizScaleSliceController BodyScaler;


    void Awake()
    {
        BodyScaler = ArrowBody.GetComponent<HorizScaleSliceController>();
    }

	public void SetArrowStart(Vector3 position)
	{
		// The point's world position is saved and written back after moving the root, so only the
		// start of the arrow moves.
		var p = ArrowPoint.transform.position;
		transform.position = position;
		ArrowPoint.transform.position = p;

		AlignArrow();
	}

	public void SetArrowEnd(Vector3 position)
	{
		ArrowPoint.transform.position = position;

		AlignArrow();
	}

	void AlignArrow()
	{


		var p = ArrowPoint.transform.position;

		float length = Vector2.Distance(p, transform.position);
		Vector2 point2point = (p - transform.position) / length;

		// clamped to prevent scale factor from going over limits
		var clipLength = Mathf.Clamp(length, MinLength, MaxLength);

		float angle = ExtensionMethods.AngleCCW(ArrowBaseDir, point2point);

		ArrowPivot.transform.localEulerAngles = new Vector3(0,0,angle);

		ArrowPoint.transform.position = transform.position + (Vector3)point2point * clipLength;


        float effectiveLength = Vector2.Distance(ArrowPointBase.transform.position, transform.position);

        // Body fill is the root-to-point-base distance over ArrowBaseLength, capped at 1: a
        // distance of 1 with ArrowBaseLength 2 gives a SliceFactor of 0.5.
        float factor = Mathf.Clamp01(effectiveLength/ArrowBaseLength);

		BodyScaler.SliceFactor = factor;
		BodyScaler.UpdateMaterial();
	}

	void LateUpdate()
	{
		if( AttachPointToMouse )
		{
			SetArrowEnd(TargetCamera.MouseToWorldPoint());
		}
    }
}
