/*
 * Toggles the simulation's pause when this object's collider gets the action hotkey click, but
 * only while the event manager says pausing is allowed.
 */
using System;
using UnityEngine;

public class PauseOnClick : MonoBehaviour {
    private bool paused;

    private SimulationEventManager EventManager;

    void OnClick() {
        EventManager.SetPause(!paused);
        paused = !paused;
    }

    void Awake() {
        EventManager = (SimulationEventManager) FindObjectOfType(typeof (SimulationEventManager));
    }

    void Update()
    {
        if (gameObject.GetClickOnCollider(OptionsDB.HotkeyEvent.Action) && EventManager.CanPause())
        {
            OnClick();
        }
    }
}
