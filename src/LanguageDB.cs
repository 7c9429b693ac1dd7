using System;
using UnityEngine;

/// <summary>
/// A language spoken by the nations, with the crew names drawn for it.
/// </summary>
[System.Serializable]
public class LanguageDB
{
	public enum LanguageType
	{
		English = 0,
		Spanish,
		Portuguese,
		Icelandic,
		Hawaiian,
		Indigenous
	}

	public LanguageType Language;
	public string LanguageName;
	public string[] Names;
}
