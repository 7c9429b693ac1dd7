/*
 * Serializable pairing of one ship resource type with a list of scene objects.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ResourceChangeEffectTexts{
	public ShipDB.ResourceType Resource;
	public List<GameObject> Objects;
}
