/*
 * Holds a prevailing wind type and direction for an area, and its object deactivates itself on
 * Awake.
 */
using UnityEngine;

public class WindsPrevailingArea : MonoBehaviour {

    public WindsManager.PrevailingWindType Prevailing;
    public WindsManager.Direction Direction;

	// Use this for initialization
	void Awake () {
        // Deactivating in Awake stops Start and Update from ever running on this component.
        gameObject.SetActive(false);

	}
	
}
