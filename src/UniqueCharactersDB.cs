using System;
using UnityEngine;

/// <summary>
/// The unique characters (named crew, chiefs, legendary creatures) that quests and events bring.
/// </summary>
[System.Serializable]
public class UniqueCharactersDB
{
	public enum CharacterID
	{
		MobyDick = 0,
		Ellwood,
		ChiefKoyah
	}

	public UniqueCharacter[] Characters;
}
