/*
 * Serializable record that binds a city, month, year and slot to an event callback with integer
 * parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class FixedQuest {
    public CityDB.CityID City;
    public int Month;
    public int Year;
    public int Slot;
    public UnityEngine.Events.UnityEvent Callback;
    public List<int> Parameters;
}
