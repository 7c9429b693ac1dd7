using System;
using UnityEngine;

/// <summary>
/// The unique objects a captain or crew member can own, with their names and descriptions.
/// </summary>
[System.Serializable]
public partial class ObjectsDB
{
	/// <summary>
	/// NoObject and None are two names of the empty value.
	/// </summary>
	public enum ObjectType
	{
		NoObject = 0,
		None = 0,
		AhabDoubloon,
		BassCompendium,
		CookCompass,
		GardinerRevolver,
		GardinerSpyglass,
		HaidaOars,
		HaidaSculpture,
		KahekiliSpear,
		KnightDiary,
		RachelBlueprint,
		RachelCookbook,
		RavenMedallion,
		RavenSpear,
		WascoNecklace
	}

	public ObjectSpec[] Specs;
}
