/*
 * GUI element for a ship compartment, holding its allowed types, current type and slot count and
 * identifying itself by GUIType and UIIndex. GetSlots gathers the slot component of each direct
 * child in hierarchy order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShipCompartmentGUIComponent : GUIComponent {
    public List<ShipsDB.ShipCompartmentType> CompartmentsAllowed;
    public ShipsDB.ShipCompartmentType CurrentCompartment;
    public int Slots;

    public int UIIndex = 0;
    public ShipGUIManager.ShipGUIType GUIType;

    public override int GetGuiID() {
        return (int)GUIType;
    }

    public override int GetGuiIndex() {
        return UIIndex;
    }

    public ShipSlotGUIComponent[] GetSlots() {
        List<ShipSlotGUIComponent> slots = new List<ShipSlotGUIComponent>();
        for (int i = 0; i < transform.childCount; i++) {
            GameObject child = transform.GetChild(i).gameObject;
            // A child without ShipSlotGUIComponent adds a null entry, so the array length always
            // equals the child count.
            slots.Add(child.GetComponent<ShipSlotGUIComponent>());
        }
        return slots.ToArray();
    }
}
