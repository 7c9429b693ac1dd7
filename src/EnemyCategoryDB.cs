using System;
using UnityEngine;

/// <summary>
/// A creature category: its name and its power factor (EP).
/// </summary>
[System.Serializable]
public class EnemyCategoryDB
{
	public EnemiesDB.EnemyCategory Category;
	public string Name;
	public int EP;
}
