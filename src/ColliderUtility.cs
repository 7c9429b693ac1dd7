/*
 * Inspector context-menu helper that appends one square path, corners (1,-1) to (3,1), to the
 * assigned PolygonCollider2D. Each use adds another copy.
 */
using UnityEngine;

public class ColliderUtility : MonoBehaviour
{
	public PolygonCollider2D Collider;

	[ContextMenu("Add polygon to PolygonCollider")]
	void AddShape()
	{
		this.Collider.pathCount++;
		Vector2[] points = new Vector2[]
		{
			new Vector2(1,-1),
			new Vector2(3,-1),
			new Vector2(3, 1),
			new Vector2(1, 1)
		};

		this.Collider.SetPath(this.Collider.pathCount-1, points);
	}
}
