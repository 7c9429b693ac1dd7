/*
 * Holds a route as an array of Neighbour steps and walks it with a cursor moved by
 * AdvanceToNextStep. Every step except the last resolves to its tile position. The last resolves
 * to that tile's position plus endPosition, which acts as an offset. An empty route resolves
 * everywhere to startPosition plus endPosition.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavPath
{
    private Vector2 startPosition;
    private Neighbour[] steps;
    private Vector2 endPosition;
    private int curStep;

    public NavPath(Neighbour[] st, Vector2 startP, Vector2 endP)
    {
        curStep = 0;
        steps = st;
        startPosition = startP;
        endPosition = endP;
    }

    public Vector2 GetLastDestination()
    {
        return GetDestination(steps.Length - 1);
    }

    public Vector2 GetDestination()
    {
        return GetDestination(curStep);
    }

    public Vector2 GetDestination(int index)
    {
        if (steps.Length == 0) return startPosition+endPosition;

        // Any index outside 0 to Length-2 falls through to the offset end point, including
        // negatives and the last step. Example: with three steps, index 1 gives tile 1's position,
        // and index 2 gives tile 2's position plus endPosition.
        if (index >= 0 && index < steps.Length - 1)
        {
            return steps[index].node.tile.transform.position;
        }     

        return endPosition + (Vector2)steps[steps.Length-1].node.tile.transform.position;
    }

	/// <summary>
	/// Returns the position of the middle of the end tile of this route
	/// </summary>
	/// <returns>End position of this route</returns>
	public Vector2 GetEndPosition()
	{
		if (steps.Length == 0) return startPosition+endPosition;
		return GetDestination(steps.Length - 1);
	}

    public GameObject GetDestinationTile()
    {
        if (steps.Length == 0) return null;
        return steps[steps.Length - 1].node.tile;
    }

    public List<Vector2> GetPath()
    {
        List<Vector2> path = new List<Vector2>();
        for (int i = 0; i < steps.Length; i++)
        {
            path.Add(GetDestination(i));
        }
        return path;
    }

    public int GetStepsCount()
    {
        // An empty route still reports one step.
        return Mathf.Max(1, steps.Length);
    }

    public void AdvanceToNextStep()
    {
        curStep++;
    }

    public bool IsLastStep()
    {
        // With no steps the bound is -1, so an empty route always counts as being on its last
        // step.
        return (curStep >= steps.Length - 1);
    }

    public float GetPathLength(Vector2 startPos)
    {
        Vector2 curPos = startPos;
        float length = 0;
        // Sums segment lengths from startPos through the remaining steps, starting at the cursor
        // rather than at step 0.
        for (int i = curStep; i < steps.Length; i++)
        {
            length += Vector2.Distance(curPos, GetDestination(i));
            curPos = GetDestination(i);
        }
        return length;
    }

    public float GetDistanceToDestination(Vector2 startPos)
    {
        return Vector2.Distance(startPos, GetDestination(steps.Length - 1));
    }
}
