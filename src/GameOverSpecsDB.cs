using System;
using UnityEngine;

/// <summary>
/// The ways the game ends, the captain's titles on the game over screen and the thresholds that
/// pick a title.
/// </summary>
[System.Serializable]
public class GameOverSpecsDB
{
	public enum GameOverCondition
	{
		CaptainDies = 0,
		CaptainDiesOldAge,
		VIPDies,
		KilledByCreatures,
		KilledByPirates,
		KilledByCanoes,
		KilledBySharks,
		Imprisoned,
		EndDemo
	}

	public enum GameOverCaptainTitleType
	{
		Default = 0,
		Great,
		Coward,
		Banker,
		Unready,
		Hunter,
		Navigator,
		Professor,
		Carpenter
	}

	public GameOverType[] GameOverTypes;
	public GameOverCaptainTitle[] CaptainTitles;
	public int GreatLevelThreshold;
	public int GreatPrestigeThreshold;
	public int CowardLevelThreshold;
	public int CowardPrestigeThreshold;
	public int BankerMoneyThreshold;
	public int UnreadyLevelThreshold;
	public int HunterLevelThreshold;
	public int NavigatorLevelThreshold;
	public int ProfessorLevelThreshold;
	public int CarpenterLevelThreshold;
}
