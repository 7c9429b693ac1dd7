/*
 * Ship GUI button that passes clicks, hovers and drags to its manager cast to ShipGUIManager. Its
 * GUI ID is the integer value of GUIType, and its index is UIIndex.
 */
using UnityEngine;

public class ShipButtonGUIComponent : GUIComponent {
    public int UIIndex = 0;
    public ShipGUIManager.ShipGUIType GUIType;

    public override int GetGuiID() {
        return (int)GUIType;
    }

    public override int GetGuiIndex() {
        return UIIndex;
    }

    public override bool OnClick(bool mainAction) {
        if (mainAction) {
            // The cast throws if Manager is not a ShipGUIManager.
            ShipGUIManager manager = (ShipGUIManager)Manager;
            return manager.OnClick(this);
        }
        // Non-main clicks are not handled and report false.
        return false;
    }

    public override bool OnHover() {
        ShipGUIManager manager = (ShipGUIManager)Manager;
        return manager.OnHover(this);
    }

    public override bool OnDragStart() {
        ShipGUIManager manager = (ShipGUIManager)Manager;
        return manager.OnDragStart(this);
    }

    public override void OnDragCancelled() {
        ShipGUIManager manager = (ShipGUIManager)Manager;
        manager.OnDragCancelled(this);
    }

    public override void OnDragSuccessful() {
        ShipGUIManager manager = (ShipGUIManager)Manager;
        manager.OnDragSuccessful(this);
    }
}
