/*
 * Each frame, this pins point PointIndex of Line to TransformPoint, or to this object when
 * TransformPoint is unset.
 */
using UnityEngine;

public class LinePointController : MonoBehaviour {

	public LineRenderer Line;
	public int PointIndex;

	public GameObject TransformPoint;

	void Update () {
		if(Line != null) {
			var point = TransformPoint == null ? transform.position : TransformPoint.transform.position;
			Line.SetPosition(PointIndex, point);
		}
	}
}
