/*
 * After each end-of-map-scroll event, copies this object's world position to every listed object,
 * but only if it has moved since the last copy. The event manager is found in Awake, which runs
 * before OnEnable registers the handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class PropagatePositionOnEndScroll : MonoBehaviour {

    public List<GameObject> objects;

    UIEventManager uiEventManager;

    Vector3 prevPosition;
    
    private void Awake()
    {
        uiEventManager = (UIEventManager)FindObjectOfType(typeof(UIEventManager));
        prevPosition = transform.position;
    }

    private void OnEnable()
    {
        uiEventManager.RegisterTo(OnEndScroll, (int)UIEventManager.UIEvent.EndMapScroll);
    }

    private void OnDisable()
    {
        uiEventManager.UnregisterTo(OnEndScroll, (int)UIEventManager.UIEvent.EndMapScroll);
    }

    void OnEndScroll()
    {
        // Unity's Vector3 equality is approximate, so very small moves count as no change.
        if (transform.position == prevPosition)
            return;

        foreach (var o in objects)
        {
            o.transform.position = transform.position;
            // prevPosition is refreshed only inside the loop, so with an empty list it stays at
            // the position recorded in Awake.
            prevPosition = transform.position;
        }
    }
}
