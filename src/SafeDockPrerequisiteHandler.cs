/*
 * Evaluates safe dock prerequisites configured in the inspector through UnityEvent callbacks. Each
 * callback is wired to one of this handler's public methods, which writes its answer into
 * out_Prerequisite or out_Amount. The query methods reset the field, invoke the callback and read
 * the field back at once. An ID with no configured entry counts as satisfied and as having no
 * amount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SafeDockPrerequisite {
    /// <summary>
    /// Matched against the requested ID; if entries share an ID, the first one wins.
    /// </summary>
    public int ID;
    public UnityEngine.Events.UnityEvent PrerequisiteCallback;
    public UnityEngine.Events.UnityEvent AmountCallback;
}

public class SafeDockPrerequisiteHandler : MonoBehaviour
{
    public List<SafeDockPrerequisite> Prerequisites;

    GameDB gameDB;
    GameStaticDB gameStaticDB;

    private void OnLevelLoaded() {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
    }

    /// <summary>
    /// Scratch fields written by the callbacks and read right after Invoke.
    /// </summary>
    bool out_Prerequisite;
    int out_Amount;
    public bool IsPrerequisiteSatisfied(int ID) {
        SafeDockPrerequisite prerequisite = Prerequisites.FirstOrDefault(p => p.ID == ID);

        if (prerequisite == null) {
            return true;
        }
        else {
            // Reset to false, so a callback that writes nothing counts as unmet.
            out_Prerequisite = false;
            prerequisite.PrerequisiteCallback.Invoke();
            return out_Prerequisite;
        }
    }

    public bool GetPrerequisiteAmount(int ID, out int amount) {
        // int.MaxValue means no amount. For example, FakeAmount yields 10 and true, while NoAmount
        // or an unwired callback yields int.MaxValue and false.
        amount = int.MaxValue;

        SafeDockPrerequisite prerequisite = Prerequisites.FirstOrDefault(p => p.ID == ID);
        if (prerequisite == null) return false;

        out_Amount = int.MaxValue;
        prerequisite.AmountCallback.Invoke();

        amount = out_Amount;
        return amount != int.MaxValue;
    }

    public void FakePrereq() {
        out_Prerequisite = true;
    }

    public void FakeAmount() {
        out_Amount = 10;
    }

    public void NoAmount() {
        out_Amount = int.MaxValue;
    }

    public void SafeDockSkill_Prerequisite() {
        out_Prerequisite = Singleton<DBUtils>.Instance.IsSkillActive(SkillsDB.SkillLevelType.SafeDocking);
    }

    public void Wood_Prerequisite() {
        // Met when the ship's wood is at least the cost that PayForSafeDock deducts.
        out_Prerequisite = gameDB.Ship.Wood >= gameStaticDB.SafeDocks.SafeDockWoodCost;
    }

    public void Wood_Amount() {
        out_Amount = gameStaticDB.SafeDocks.SafeDockWoodCost;
    }

    public void SafeDockSquare_Prerequisite() {
        // Met when some safe dock slot is found as the closest one.
        out_Prerequisite = Singleton<DBUtils>.Instance.GetClosestSafeDockSlot() != null;
    }

    public void FreeSafeDock_Prerequisite() {
        // Met when the closest occupied-slot lookup finds nothing.
        out_Prerequisite = Singleton<DBUtils>.Instance.GetClosestSafeDockSlotOccupied() == null;
    }
}
