using System;
using UnityEngine;

/// <summary>
/// The titles and images of one gameplay news category.
/// </summary>
[System.Serializable]
public class GameplayNews
{
	public int ID;
	public NewsDB.NewsCategory Category;
	public string[] Titles = new string[0];
	public Sprite[] Images = new Sprite[0];
}
