/*
 * Awake hides its own GameObject at startup, so this object only carries its public route fields.
 */
using UnityEngine;

public class WhaleMigrationComponent : MonoBehaviour
{
	private void Awake()
	{
		base.gameObject.SetActive(false);
	}

	public int IDMatingModifier;

	public int IDFeedingModifier;

	public int RouteOrder;

	public WhaleRouteInfo.RoutePieceSize Size;
}
