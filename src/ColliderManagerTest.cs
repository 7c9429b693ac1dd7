/*
 * Each frame copies all top colliders under the mouse into an inspector-visible array.
 */
using UnityEngine;

public class ColliderManagerTest : MonoBehaviour
{
	public Collider2D[] TopColliders;

	void Update()
	{
		this.TopColliders = Singleton<ColliderManager>.Instance.GetTopColliders();
	}
}
