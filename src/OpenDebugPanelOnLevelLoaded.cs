/*
 * Shows the scene's DebugControlPanel once, in the first LateUpdate after OnLevelLoaded sets the
 * show flag, then clears the flag.
 */
using UnityEngine;

public class OpenDebugPanelOnLevelLoaded : MonoBehaviour {
    private bool show;

    void OnLevelLoaded()
    {
        show = true;
    }

    void LateUpdate()
    {
        if(show)
        {
            DebugControlPanel panel = FindObjectOfType<DebugControlPanel>();
            panel.ShowPanel();
            show = false;
        }
    }
}
