/*
 * Keeps a path as points: index 0 is the current position, index 1 the next waypoint and the last
 * the end, and advancing drops the first point.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class ShipSubPath
{
    public List<Vector2> SubPath;

    public ShipSubPath()
    {
        SubPath = new List<Vector2>();
    }

    public ShipSubPath(List<Vector2> path)
    {
        SubPath = path;
    }

    public Vector2 GetEndPosition()
    {
        return SubPath[SubPath.Count - 1];
    }
    
    public Vector2 GetDestination()
    {
        return SubPath[1];
    }

    public bool IsLastStep()
    {
        return SubPath.Count <= 2;
    }

    public void AdvanceToNextStep()
    {
        SubPath.RemoveAt(0);
    }

    /// <summary>
    /// Counts segments, so three points give two steps, and IsLastStep turns true once two or fewer
    /// points remain.
    /// </summary>
    public int GetStepsCount()
    {
        return SubPath.Count - 1;
    }

    public float GetLength()
    {
        float length = 0;

        for (int i = 1; i < SubPath.Count; ++i)
        {
            length += Vector2.Distance(SubPath[i], SubPath[i - 1]);
        }

        return length;
    }

    /// <summary>
    /// Replaces the final point, which matches the index 1 that GetDestination returns only when
    /// exactly two points remain.
    /// </summary>
    public void SetDestination(Vector2 dest)
    {
        SubPath[SubPath.Count - 1] = dest;
    }
}
