using System;
using UnityEngine;

/// <summary>
/// The description of one way the game ends.
/// </summary>
[System.Serializable]
public class GameOverType
{
	public GameOverSpecsDB.GameOverCondition Type;
	public string Description;
}
