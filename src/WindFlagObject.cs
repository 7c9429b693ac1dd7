/*
 * Links a wind intensity and sailing status to the GameObject that represents them.
 */
using UnityEngine;

[System.Serializable]
public class WindFlagObject
{ // arrow
	public WindsManager.Intensity Intensity;
	public WindsManager.SailingStatus Status;
	public GameObject Object;
}
