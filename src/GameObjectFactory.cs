/*
 * Keeps a pool of inactive copies of the Base prefab, parented under this object, and hands them
 * out instead of instantiating per request. Each pool entry pairs an object with an Allocated
 * flag; CreateObject takes the first free entry and, when none is free, grows the pool and
 * retries. DestroyObject only clears the flag and deactivates the object, so pooled objects are
 * reused rather than destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class AllocatedGameObject
{
    public bool Allocated;
    public GameObject Object;

    public AllocatedGameObject(GameObject o)
    {
        Object = o;
        Allocated = false;
    }
}

public class GameObjectFactory : MonoBehaviour {

    public GameObject Base;
    public int PoolRange;

    private List<AllocatedGameObject> Pool;

	// Use this for initialization
	void Awake () {
        Pool = new List<AllocatedGameObject>();
        Allocate();
	}            

    private void Allocate()
    {
        // Pre-instantiate the entire pool
        for (int i = 0; i < PoolRange; i++)
        {
            GameObject o = Instantiate(Base) as GameObject;
            o.SetActive(false);
            o.transform.parent = this.transform;
            Pool.Add(new AllocatedGameObject(o));
        }
    }

    private void Grow()
    {
        Allocate();
        // Allocate adds PoolRange objects before the doubling: starting at 4, the first growth
        // gives 8 objects and PoolRange 8, the next adds 8 more for 16.
        PoolRange = PoolRange * 2;
    }

    private GameObject AllocateObject()
    {
        // Search unallocated objects
        for (int i = 0; i < Pool.Count; i++)
        {
            if (!Pool[i].Allocated)
            {
                Pool[i].Allocated = true;
                return Pool[i].Object;
            }
        }
        return null;
    }

    public GameObject CreateObject()
    {
        // The returned object is still inactive; with a PoolRange of 0, growth adds nothing and
        // null is returned.
        GameObject allocatedObj = AllocateObject();
        if (allocatedObj == null)
        {
            // Pool is full, we need more room
            Grow();
            allocatedObj = AllocateObject();
        }
        return allocatedObj;        
    }

    public bool DestroyObject(GameObject Obj)
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].Object == Obj)
            {
                Pool[i].Object.SetActive(false);
                Pool[i].Allocated = false;
                return true;
            }
        }
        return false;
    }

    public List<GameObject> GetAllObjects()
    {
        return Pool.Where(o => o.Allocated == true).Select(o => o.Object).ToList();
    }

    public int GetObjectsNum()
    {
        return Pool.Count(o => o.Allocated == true);
    }
}
