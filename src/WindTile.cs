/*
 * Awake hides its GameObject at startup, so it only holds a tile list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindTile : MonoBehaviour
{
	private void Awake()
	{
		base.gameObject.SetActive(false);
	}

	public List<MapTileDB> Tiles;
}
