/*
 * Tags an area marker object and holds its news postfix.
 */
using UnityEngine;

public class NonWhalingAreaItem : MonoBehaviour {
	public string NewsPostfix;
}
