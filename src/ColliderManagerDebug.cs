/*
 * Copies ColliderManager's top collider and mouse position into inspector fields every frame. The
 * ColliderManager must sit on the same GameObject, since Awake looks it up there.
 */
using UnityEngine;

public class ColliderManagerDebug : MonoBehaviour
{
	public GameObject TopObject;
	public Vector3     MousePosition;

	private ColliderManager colliderManager;

	void Awake()
	{
		this.colliderManager = GetComponent<ColliderManager>();
	}

	void Update()
	{
		Collider2D collider = this.colliderManager.GetTopCollider();
		if(collider != null)
		{
			this.TopObject = collider.gameObject;
		}
		else
		{
			this.TopObject = null;
		}

		this.MousePosition = this.colliderManager.MousePosition;
	}
}
