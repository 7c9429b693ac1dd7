using System;
using UnityEngine;

/// <summary>
/// A title given to the captain on the game over screen.
/// </summary>
[System.Serializable]
public class GameOverCaptainTitle
{
	public GameOverSpecsDB.GameOverCaptainTitleType Type;
	public string Title;
}
