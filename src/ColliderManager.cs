/*
 * Picks which 2D colliders count as on top at the mouse, at a point, inside a rectangle or inside
 * a circle. Each query gathers overlapping colliders through Physics2D, then
 * GetHighestPriorityColliders walks MasksPriority in order. It keeps only the first priority level
 * holding colliders that also match the caller's mask, and a level marked BlocksLowerLayers ends
 * the search when it holds a non-matching collider. Mouse queries also check each camera's culling
 * mask. Overlap helpers at the end test an object's box or circle collider against others.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/*
 * Singleton used to obtain all instances of mouse, wether if they are hovering on the screen or clicking on it
 * The mouse position is projected onto the Z = 0; plane.
 */
public class ColliderManager : Singleton<ColliderManager>
{
	/// <summary>
	/// One priority level, edited in the inspector as an entry of MasksPriority. BlocksLowerLayers
	/// lets colliders on this level that the query mask excludes hide everything on later levels.
	/// </summary>
	[System.Serializable]
	public class MaskItem
	{
		public LayerMask    Mask;
		public bool         BlocksLowerLayers;
	}

	/// <summary>
	/// Index 0 is checked first. A collider on no listed layer is never returned by any query, and
	/// an empty list makes every query return nothing.
	/// </summary>
	public List<MaskItem> MasksPriority;

	Vector2 mousePosition;

	protected ColliderManager(){}

	public Vector2 MousePosition { get{ return this.mousePosition;} }

	/// <summary>
	/// Casts the main camera's ray through the mouse and takes the point where it meets the plane
	/// through the origin facing along Z. The Raycast result flag is not checked. Runs per physics
	/// step, so between steps MousePosition keeps the last projection.
	/// </summary>
	void FixedUpdate () {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		Plane vert_panel = new Plane(Vector3.forward, 0);
			float ray_for_y_zero = 0;
			vert_panel.Raycast(ray, out ray_for_y_zero);
			mousePosition = ray.GetPoint(ray_for_y_zero);
	}

	/// <summary>
	/// Returns the colliders of the first level that has any collider also in mask, in input order.
	/// Example with levels [A blocking, B]: a collider on A outside mask sets stopChecking, the
	/// outer loop then ends, and the result is empty. If A also held a matching collider, it is
	/// still added, because stopChecking is read only between levels.
	/// </summary>
	private Collider2D[] GetHighestPriorityColliders(Collider2D[] colliders, LayerMask mask)
	{
		List<Collider2D> checkedColliders = new List<Collider2D>();
		bool stopChecking = false;

		for(int i = 0; i < this.MasksPriority.Count && (checkedColliders.Count == 0 && !stopChecking); i++)
		{
			LayerMask currentMask = this.MasksPriority[i].Mask;

			for(int j = 0; j < colliders.Length; j++)
			{
				if(colliders[j].gameObject.IsInLayerMask(currentMask))
				{
					if( !colliders[j].gameObject.IsInLayerMask(mask))
					{
						if(this.MasksPriority[i].BlocksLowerLayers)
						{
							stopChecking = true;
						}
					}
					else
					{
						checkedColliders.Add(colliders[j]);
					}
				}
			}
		}

		return checkedColliders.ToArray();
	}

	#region GetTopColliders

	//WITH THE MOUSE

	//search with the LayerMask.mask property

	public Collider2D GetTopCollider()
	{
		// The mask-less overloads here and below all pass this same fixed mask.
		return this.GetTopCollider((LayerMask)(65535));
	}
	public Collider2D GetTopCollider(LayerMask mask)
	{
		Collider2D[] checkedColliders = GetHighestPriorityColliders(GetCollidersUnderMouse(), mask);
		// Null when nothing matches; otherwise the first collider of the winning level.
		return checkedColliders.Length != 0 ? checkedColliders[0] : null;
	}
	public Collider2D[] GetTopColliders()
	{
		return this.GetTopColliders((LayerMask)(65535));
	}
	public Collider2D[] GetTopColliders(LayerMask mask)
	{
		return GetHighestPriorityColliders(GetCollidersUnderMouse(), mask);
	}

	// Under the mouse, each camera shows only its own layers: a collider counts where the camera
	// that draws it puts the mouse (the interface camera's components too), the top camera first.
	private Collider2D[] GetCollidersUnderMouse()
	{
		List<Collider2D> colliders = new List<Collider2D>();
		// Highest depth first, so cameras are checked from the top down. The Contains check keeps
		// each collider only once, at its first place in that order.
		foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
		{
			Vector2 point = cam == Camera.main ? this.mousePosition : (Vector2)cam.MouseToWorldPoint();
			foreach (Collider2D col in Physics2D.OverlapPointAll(point))
			{
				if (col.gameObject.IsInLayerMask(cam.cullingMask) && !colliders.Contains(col))
					colliders.Add(col);
			}
		}
		return colliders.ToArray();
	}

	//WITH A CASUAL POINT

	//search with the LayerMask.mask property
	public Collider2D GetTopCollider(Vector2 position)
	{
		return this.GetTopCollider(position, (LayerMask)(65535));
	}
	public Collider2D GetTopCollider(Vector2 position, LayerMask mask)
	{
		// No camera culling filter is applied here, so any collider at the world point takes part.
		Collider2D[] colliders = Physics2D.OverlapPointAll(position);

		Collider2D[] checkedColliders = GetHighestPriorityColliders(colliders, mask);
		if(checkedColliders != null && checkedColliders.Length != 0)
		{
			return checkedColliders[0];
		}

		return null;
	}
	public Collider2D[] GetTopColliders(Vector2 position)
	{
		return this.GetTopColliders(position, (LayerMask)(65535));
	}

	public Collider2D[] GetTopColliders(Vector2 position, LayerMask mask)
	{
		Collider2D[] colliders = Physics2D.OverlapPointAll(position);
		return GetHighestPriorityColliders(colliders, mask);
	}
	#endregion

	#region GetTopAreaCollider

	//search with the LayerMask.mask property
	public Collider2D GetTopCollider(Vector2 pointA, Vector2 pointB)
	{
		return this.GetTopCollider(pointA, pointB, (LayerMask)(65535));
	}
	public Collider2D GetTopCollider(Vector2 pointA, Vector2 pointB, LayerMask mask)
	{
		Collider2D[] colliders = Physics2D.OverlapAreaAll(pointA, pointB);

		Collider2D[] checkedColliders = GetHighestPriorityColliders(colliders, mask);
		if(checkedColliders != null && checkedColliders.Length != 0)
		{
			return checkedColliders[0];
		}

		return null;
	}
	public Collider2D[] GetTopColliders(Vector2 pointA, Vector2 pointB)
	{
		return this.GetTopColliders(pointA, pointB, (LayerMask)(65535));
	}
	public Collider2D[] GetTopColliders(Vector2 pointA, Vector2 pointB, LayerMask mask)
	{
		Collider2D[] colliders = Physics2D.OverlapAreaAll(pointA, pointB);
		return GetHighestPriorityColliders(colliders, mask);
	}
	#endregion

	#region GetTopCircleCollider

	//search with the LayerMask.mask property
	public Collider2D GetTopCollider(Vector2 center, float radius)
	{
		return this.GetTopCollider(center, radius, (LayerMask)(65535));
	}
	public Collider2D GetTopCollider(Vector2 center, float radius, LayerMask mask)
	{
		Collider2D[] colliders = Physics2D.OverlapCircleAll(center, radius);

		Collider2D[] checkedColliders = GetHighestPriorityColliders(colliders, mask);
		if(checkedColliders != null && checkedColliders.Length != 0)
		{
			return checkedColliders[0];
		}

		return null;
	}
	public Collider2D[] GetTopColliders(Vector2 center, float radius)
	{
		return this.GetTopColliders(center, radius, (LayerMask)(65535));
	}
	public Collider2D[] GetTopColliders(Vector2 center, float radius, LayerMask mask)
	{
		Collider2D[] colliders = Physics2D.OverlapCircleAll(center, radius);
		return GetHighestPriorityColliders(colliders, mask);
	}
	#endregion

#region Collider Overlaps
	/// <summary>
	/// Uses only the first Collider2D on obj1, at obj1's current transform position. Shapes other
	/// than box or circle give false.
	/// </summary>
	public bool OverlapObjects(GameObject obj1, GameObject obj2)
	{
		BoxCollider2D box_collider = obj1.GetComponent<Collider2D>() as BoxCollider2D;
		if(box_collider != null)
		{
			return box_collider.OverlapCollider (obj1.transform.position, obj2.GetComponent<Collider2D> ());
		}
		else
		{
			CircleCollider2D circle = obj1.GetComponent<Collider2D>() as CircleCollider2D;
			if(circle != null)
			{
				return circle.OverlapCollider (obj1.transform.position, obj2.GetComponent<Collider2D> ());
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// For shapes other than box or circle, this returns null rather than an empty array, so
	/// callers must check for null.
	/// </summary>
	public Collider2D[] OverlapObjects(GameObject obj, LayerMask mask)
	{
		BoxCollider2D box_collider = obj.GetComponent<Collider2D>() as BoxCollider2D;
		if(box_collider != null)
		{
			return box_collider.OverlapColliders (obj.transform.position, mask);
		}
		else
		{
			CircleCollider2D circle = obj.GetComponent<Collider2D>() as CircleCollider2D;
			if(circle != null)
			{
				return circle.OverlapColliders (obj.transform.position, mask);
			}
			else
			{
				return null;
			}
		}
	}
	/// <summary>
	/// Same shape handling as above, including null for other collider types.
	/// </summary>
	public Collider2D[] OverlapObjectSameLayer(GameObject obj)
	{
		BoxCollider2D box_collider = obj.GetComponent<Collider2D>() as BoxCollider2D;
		if(box_collider != null)
		{
			return box_collider.OverlapCollidersSameLayer (obj.transform.position);
		}
		else
		{
			CircleCollider2D circle = obj.GetComponent<Collider2D>() as CircleCollider2D;
			if(circle != null)
			{
				return circle.OverlapCollidersSameLayer (obj.transform.position);
			}
			else
			{
				return null;
			}
		}
	}
	#endregion
}
