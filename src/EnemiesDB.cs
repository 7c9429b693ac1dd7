/*
 * Holds the sea creatures' data as three serialized arrays: one per category, one per age and one
 * of enemy specs. Enums name the categories, ages, attacks and enemy types. GetAge and GetCategory
 * return the first entry whose key matches, or null when none does.
 */
using System;
using UnityEngine;

/// <summary>
/// The sea creatures' categories (power), ages (level and age factor) and per-category, per-age
/// specs.
/// </summary>
[System.Serializable]
public partial class EnemiesDB
{
	public enum EnemyCategory
	{
		SpermWhale = 0,
		BlueWhale,
		HumpbackWhale,
		GrayWhale,
		SouthernRightWhale,
		BowheadWhale,
		Orca,
		Narwhal,
		Shark
	}

	public enum EnemyAge
	{
		Newborn = 0,
		Baby,
		Young,
		Adult,
		Old,
		Legendary,
		Unique
	}

	public enum EnemyAttack
	{
		None = 0,
		Bite,
		TailSlap,
		Ram,
		Breach
	}

	public enum EnemyType
	{
		Creature = 0,
		SeaCreature,
		Pirate,
		Canoe,
		Misericordia,
		Spedizione
	}

	public EnemyCategoryDB[] Categories;
	public EnemyAgeDB[] Ages;
	public EnemySpecDB[] Enemies;

	public EnemyAgeDB GetAge(EnemyAge age)
	{
		return Array.Find(Ages, a => a.Age == age);
	}

	public EnemyCategoryDB GetCategory(EnemyCategory category)
	{
		return Array.Find(Categories, c => c.Category == category);
	}
}
