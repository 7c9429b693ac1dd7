/*
 * Shows the pirate tooltip only while PirateBehaviour reports the ship's sprite as rendered.
 */
using UnityEngine;
using UnityEngine.UI;

public class PirateTooltipComponent : TooltipComponent
{
    private PirateBehaviour pirate;

    void Awake() {
        pirate = GetComponent<PirateBehaviour>();
    }

    public override bool CanShowTooltip() {
        return pirate.IsVisible;
    }
}
