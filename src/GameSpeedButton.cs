/*
 * Serializable pairing of a UI index with a seconds-per-day value.
 */
using UnityEngine;

[System.Serializable]
public class GameSpeedButton
{
	public int UIIndex;
	public int SecondsPerDay;
}
