/*
 * Serializable record pairing a nation value with its display name and language.
 */
using UnityEngine;

[System.Serializable]
public class NationDB
{
	public NationType Nation;
	public string NationName;
	public LanguageDB.LanguageType Language;

	public enum NationType
	{
		USA = 0,
		Spain,
		Mexico,
		Iceland,
		Portugal,
		Hawaii,
		Brazil,
		Ecuador,
		UK,
		Indigenous
	}
}
