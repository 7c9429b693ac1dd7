/*
 * Keeps a whale's harpoon attachment points in an available list and a reserved list. Reserving
 * moves the available point nearest the throw start into the reserved list; when none are
 * available, the first reserved point is returned and shared. Releasing returns false for a point
 * that isn't reserved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HarpoonTargetController : MonoBehaviour
{
    public List<GameObject> TargetsAvailable;
    public List<GameObject> TargetsReserved;

    public GameObject ReserveHarpoonTarget(Vector2 pos)
    {
        GameObject go = null;
        float minDistance = float.MaxValue;
        foreach (GameObject target in TargetsAvailable)
        {
            float dis = Vector2.Distance(pos, target.transform.position);
            if (dis < minDistance)
            {
                minDistance = dis;
                go = target;
            }
        }

        if (go == null)
            return TargetsReserved[0];

        TargetsAvailable.Remove(go);
        TargetsReserved.Add(go);

        return go;
    }

    public bool ReleaseHarpoonTarget(GameObject o)
    {
        if (!TargetsReserved.Contains(o))
            return false;

        TargetsAvailable.Add(o);
        TargetsReserved.Remove(o);

        return true;
    }

}
