using System;
using UnityEngine;

/// <summary>
/// A creature of one category and age: health, two attacks, and the meat and blubber it yields.
/// </summary>
[System.Serializable]
public class EnemySpecDB
{
	public EnemiesDB.EnemyCategory Category;
	public EnemiesDB.EnemyAge Age;
	public int HP;
	public EnemiesDB.EnemyAttack Attack1;
	public int AttackDamage1;
	public EnemiesDB.EnemyAttack Attack2;
	public int AttackDamage2;
	public int Meat;
	public int Blubber;
}
