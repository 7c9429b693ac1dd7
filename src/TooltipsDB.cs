using System;
using UnityEngine;

/// <summary>
/// The tooltip texts, each found by the hash of its key.
/// </summary>
[System.Serializable]
public class TooltipsDB
{
	public TooltipString[] Strings;

	/// <summary>
	/// The text whose key hashes to id (callers keep "KEY".GetHashCode()), or an empty string.
	/// </summary>
	public string GetTooltip(int id)
	{
		for (int i = 0; i < Strings.Length; i++)
		{
			if (Strings[i].ID == id)
				return Strings[i].Text;
		}
		return string.Empty;
	}

	public string GetTooltip(string key)
	{
		return GetTooltip(key.GetHashCode());
	}
}
