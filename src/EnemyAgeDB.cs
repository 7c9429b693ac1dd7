using System;
using UnityEngine;

/// <summary>
/// A creature age: its level (EL) and age factor (EA).
/// </summary>
[System.Serializable]
public class EnemyAgeDB
{
	public EnemiesDB.EnemyAge Age;
	public int EL;
	public float EA;
}
