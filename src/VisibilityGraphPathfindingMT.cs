using UnityEngine;
using System.Collections.Generic;

// Multithreaded version of VisibilityGraphPathfinding, does not implement destroy/reset - this class should be reinsantiated every time you need
// a new query. The pathfinding instance (reference to VisibilityGraphPathfinding) on the other hand may remain in an object for a longer period.
public class VisibilityGraphPathfindingMT : MultithreadedJob
{
    // reference to singlethreaded path instance. Will create a seperate pathfinding instance exactly like this one to work with, allowing parallel multithreading
    public VisibilityGraphPathfinding Pathfinding;

    // save pathfinding query before thread was queued (inside CalculatePath)
    bool isStartCity;
    Vector2 start;
    CityDB.CityID startCity;
    int startCityID;
    bool isEndCity;
    Vector2 end;
    CityDB.CityID endCity;
    int endCityID;
    bool forcePathOnEnd;

    public List<Vector2> Path;

    public VisibilityGraphPathfindingMT(VisibilityGraphPathfinding pf)
    {
        this.Path = new List<Vector2>();
        // Queries run through pf's single instance and its lastPath, so jobs sharing one pf share
        // that state.
        Pathfinding = pf;
    }

    // runs all necessary pathfinding answer checks on the current pathfinding instance
    protected override void ThreadFunction()
    {
        // Picks the GetPath overload according to which endpoints are cities.
        if (isStartCity)
        {
            if (isEndCity)
            {
                // Path becomes a reference to pf's list, not a copy.
                this.Path = Pathfinding.GetPath(start, startCity, startCityID, end, endCity, endCityID);
            }
            else
            {
                this.Path = Pathfinding.GetPath(start, startCity, startCityID, end, forcePathOnEnd);
            }
        }
        else
        {
            if (isEndCity)
            {
                this.Path = Pathfinding.GetPath(start, end, endCity, endCityID);
            }
            else
            {
                this.Path = Pathfinding.GetPath(start, end, forcePathOnEnd);
            }
        }
    }

    public bool CalculatePath(Vector2 startPos, Vector2 endPos, bool forceOnEnd)
    {

        // Starts only when the previous job is done. Otherwise it returns false and leaves the
        // stored query unchanged.
        if (IsDone)
        {
            this.isStartCity = false;
            this.start = startPos;
            this.isEndCity = false;
            this.end = endPos;
            this.forcePathOnEnd = forceOnEnd;

            StartJob();
            return true;
        }

        return false;
    }

    public bool CalculatePath(Vector2 startPos, CityDB.CityID cityStart, int startCityIndex, Vector2 endPos, bool forceOnEnd)
    {
        if (IsDone)
        {
            this.isStartCity = true;
            this.start = startPos;
            this.startCity = cityStart;
            this.startCityID = startCityIndex;
            this.isEndCity = false;
            this.end = endPos;
            this.forcePathOnEnd = forceOnEnd;

            StartJob();
            return true;
        }

        return false;
    }

    /// <summary>
    /// forcePathOnEnd is not set here, because the end-city overloads never read it.
    /// </summary>
    public bool CalculatePath(Vector2 startPos, Vector2 endPos, CityDB.CityID cityEnd, int endCityIndex)
    {
        if (IsDone)
        {
            this.isStartCity = false;
            this.start = startPos;
            this.isEndCity = true;
            this.end = endPos;
            this.endCity = cityEnd;
            this.endCityID = endCityIndex;

            StartJob();
            return true;
        }

        return false;
    }


    public bool CalculatePath(Vector2 startPos, CityDB.CityID cityStart, int startCityIndex, Vector2 endPos, CityDB.CityID cityEnd, int endCityIndex)
    {
        if (IsDone)
        {
            this.isStartCity = true;
            this.start = startPos;
            this.startCity = cityStart;
            this.startCityID = startCityIndex;
            this.isEndCity = true;
            this.end = endPos;
            this.endCity = cityEnd;
            this.endCityID = endCityIndex;

            StartJob();
            return true;
        }

        return false;
    }
}
