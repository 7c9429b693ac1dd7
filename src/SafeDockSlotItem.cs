/*
 * Marks a child object as a safe dock slot, optionally tied to one nation, for
 * SafeDockSlotDBFiller to read.
 */
using UnityEngine;


public class SafeDockSlotItem : MonoBehaviour {
    public bool IsNation;
    public NationDB.NationType Nation;
}
