/*
 * Moves a highlight object onto this object when it is clicked with the Action hotkey, and tells
 * up to two optional line objects to slice themselves.
 */
using System;
using UnityEngine;

public class CrewSelectionTest : MonoBehaviour
{
    public GameObject HighlightObject;
    public GameObject Line1;
    public GameObject Line2;
    
    private void OnClick()
    {
        HighlightObject.transform.position = transform.position;
        // Each line is optional and is skipped when unassigned, but an assigned line must carry a
        // LineLengthController.
        if (Line1 != null)
        {
            LineLengthController line1 = Line1.GetComponent<LineLengthController>();
            line1.Slice();
        }
        if (Line2 != null)
        {
            LineLengthController line2 = Line2.GetComponent<LineLengthController>();
            line2.Slice();
        }
    }

    void Update()
    {
        // Polled every frame, so OnClick runs only on frames where this click check for the Action
        // hotkey returns true.
        if (gameObject.GetClickOnCollider(OptionsDB.HotkeyEvent.Action))
        {
            OnClick();
        }    
    }
}
