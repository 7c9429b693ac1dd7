using System;
using UnityEngine;

/// <summary>
/// The newspaper's stories: historical ones by issue, gameplay ones by category (titles and
/// images), the order in which gameplay categories claim a slot, and each issue's image.
/// </summary>
[System.Serializable]
public class NewsDB
{
	/// <summary>
	/// Historical categories come first, up to Factoid (DBUtils.IsHistoricalNews relies on it).
	/// </summary>
	public enum NewsCategory
	{
		Main = 0,
		Secondary,
		Factoid,
		NewPirate,
		DefeatedPirate,
		CapturedPirate,
		GenericPirate,
		WhalingStations
	}

	public HistoricalNews[] HistoryNews;
	public GameplayNews[] GameplayNews;
	public NewsCategory[] CategoryOrder;
	public ImageHistoricalNews[] NewsImages;
}
