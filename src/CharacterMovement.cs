/*
 * Moves the object across interior tiles by physics. A click picks the top InteriorTile collider,
 * a path from currentTile is computed, and each frame the Rigidbody2D velocity points at the next
 * tile until the object is within epsilon of it, then the path index advances until the path ends
 * and velocity is zeroed.
 */
#region

using UnityEngine;

#endregion

public class CharacterMovement : MonoBehaviour
{
	private GameObject currentTile;
	private int curPathIndex = -1;
	/// <summary>
	/// Compared squared, so 0.05 becomes 0.0025 against sqrMagnitude, avoiding a square root.
	/// </summary>
	private float epsilon = 0.05f;

	private GameObject nextTile;

	private Neighbour[] currentPath;

	private PathfindingInterior pathfinder;

	public float speed = 2;

	// Use this for initialization
	private void Start()
	{
		// Update relies on this lookup of an object named "Pathfinder" finishing first.
		pathfinder = GameObject.Find("Pathfinder").GetComponent<PathfindingInterior>();
	}

	public void SetCurrentTile(GameObject tile)
	{
		// currentTile is set only here; Update reads it as the path start.
		currentTile = tile;
	}

	// Update is called once per frame
	private void Update()
	{
		if (Input.GetButtonDown("Fire1"))
		{
			var hit = Singleton<ColliderManager>.Instance.GetTopCollider(1 << LayerMask.NameToLayer("InteriorTile")) as BoxCollider2D;

			if (hit != null)
			{
				var cur = hit.gameObject;

				curPathIndex = 0;

				// Clicking the current tile leaves no path, so the object re-centres on that tile,
				// then stops.
				if (currentTile == cur)
				{
					currentPath = null;
					nextTile = cur;
				}
				else
				{
					pathfinder.CalculatePath(currentTile, cur, out currentPath);
					nextTile = currentPath[curPathIndex].node.tile;
				}
				// Find the path		
			}
		}


		if (nextTile != null)
		{
			if ((nextTile.transform.position - transform.position).sqrMagnitude < epsilon*epsilon)
			{
				curPathIndex++;
				if (currentPath == null || curPathIndex >= currentPath.Length)
				{
					nextTile = null;
					GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				}
				else
				{
					nextTile = currentPath[curPathIndex].node.tile;
				}
			}
			else
			{
				var dir = (Vector2) (nextTile.transform.position - transform.position);
				dir.Normalize();
				// Normalising makes the velocity magnitude equal speed, so speed 2 moves 2 units
				// per second whatever the distance.
				GetComponent<Rigidbody2D>().velocity = dir*speed;
			}
		}
	}
}
