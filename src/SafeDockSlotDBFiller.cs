/*
 * Editor tool driven by context menus. It builds a slot list from child objects that carry
 * SafeDockSlotItem, writes that list into the static database, and checks that each stored slot
 * can be reached by pathfinding. The reachability check reads the stored slots, so the list must
 * be written before it is checked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SafeDockSlotDBFiller : MonoBehaviour
{
    public GameStaticDB gameStaticDB;
    public VisibilityGraphPathfinding Pathfinding;
    public List<SafeDockSlot> Slots;

    [ContextMenu("Get Safe Dock Slots from Child Objects")]
    void GetSafeDockSlots() {
        // The list is rebuilt from scratch in child order, and earlier IDs are discarded.
        Slots = new List<SafeDockSlot>();
        for (int i = 0; i < transform.childCount; i++) {
            Transform child = transform.GetChild(i);
            SafeDockSlotItem slot = child.GetComponent<SafeDockSlotItem>();
            if (slot == null) {
                continue;
            }
            SafeDockSlot dbSlot = new SafeDockSlot();
            // The ID comes from Utils.GetFirstAvailableInt over the IDs given so far in this pass.
            dbSlot.ID = Utils.GetFirstAvailableInt(Slots.Select(s => s.ID).ToArray());
            dbSlot.Position = slot.transform.localPosition;
            if (slot.IsNation) {
                dbSlot.Nations = new[] { slot.Nation };
            }
            else {
                // Slots not tied to a nation get an empty array, not null.
                dbSlot.Nations = new NationDB.NationType[0];
            }
            Slots.Add(dbSlot);
        }
    }

    [ContextMenu("Check pathfinding slots")]
    void CheckSlotsReachability() {
        Pathfinding.Init();
        // A fixed grid cell whose center is the start of every test path.
        GridCell safedockCell = Pathfinding.GraphData.Grid.GetCellAt(15, 6);
        foreach (SafeDockSlot slot in gameStaticDB.SafeDocks.Slots) {
            List<Vector2> path = Pathfinding.GetPath(Pathfinding.GraphData.Grid.GetCellCenter(safedockCell), slot.Position, CityDB.CityID.CustomSafeDock, slot.ID);
            // An empty path counts as unreachable; the error is logged and the loop goes on to the
            // next slot.
            if (path.Count == 0) {
                Debug.LogError("Safe Dock Slot Unreachable " + slot.ID);
            }
        }
    }

    [ContextMenu("Put Quest Marks in DB")]
    void PutSafeDockSlots() {
        // Replaces the whole slot array in the static database.
        gameStaticDB.SafeDocks.Slots = Slots.ToArray();
    }
}
