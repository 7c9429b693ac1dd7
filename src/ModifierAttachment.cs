/*
 * Holds the small types behind map modifiers and a background job that may spawn a new weather
 * modifier. ModifierAttachment drives one child object of a modifier's visual, either a sprite or
 * a text label. It keeps a shown flag that CheckVisibility combines each frame with the modifier's
 * own visibility. ModifierOnShip records a modifier type the ship is in, when it entered and its
 * ID, and WeatherModifier pairs a weather modifier with the map tiles it covers.
 * CheckWeatherModifiersMT copies the manager's weather list, rolls a spawn chance on a worker
 * thread and leaves any new modifier in NewModifier for the manager to add to the game database
 * and scene.
 */
using System;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// One pin or label slot on a modifier object. Its shown state is kept apart from the GameObject's
/// active state.
/// </summary>
[Serializable]
public class ModifierAttachment
{
	public GameObject AttachmentObject;
	/// <summary>
	/// Set by ShowSprite and ShowText and cleared by HideAttachment. It changes nothing on screen
	/// by itself; CheckVisibility applies it.
	/// </summary>
	private Boolean IsShown;

	public void SetRotation(float rot)
	{
		// Only the Z angle is set, so any X or Y tilt becomes zero. The manager passes the negated
		// route rotation, so a pin on a rotated route piece ends up with no net world rotation.
		AttachmentObject.transform.localEulerAngles = new Vector3(0, 0, rot);
	}

	public void ShowSprite(Sprite image, Vector3 offset)
	{
		// Expects a SpriteRenderer on AttachmentObject.
		AttachmentObject.GetComponent<SpriteRenderer>().sprite = image;
		AttachmentObject.transform.localPosition = offset;

		IsShown = true;
	}

	public void ShowText(String text, Vector3 offset)
	{
		// TEXT MESH EXTRA

		TextMeshExtra tme = AttachmentObject.GetComponent<TextMeshExtra>();
		TextMesh tm = AttachmentObject.GetComponent<TextMesh>();

		// When a TextMeshExtra is present, the text is wrapped to its lineWidth before assignment;
		// otherwise it is set as given. A TextMesh is needed in both cases.
		if (tme != null)
		{
			tm.text = TextBoundsHelper.GetTextInBounds(tm, text, tme.lineWidth);
		}
		else
		{
			tm.text = text;
		}
		
		AttachmentObject.transform.localPosition = offset;

		// The text is only displayed after the next CheckVisibility call activates the object.
		IsShown = true;
	}

	public void SetZOrder(int zOrder)
	{
		Renderer r = AttachmentObject.GetComponent<Renderer>();
		// This is the draw order within the sorting layer. The manager puts attachments one above
		// their modifier's icon.
		r.sortingOrder = zOrder;
	}

	public void HideAttachment()
	{
		// The object is not deactivated here. It disappears on the next CheckVisibility, which
		// NavigationModifierComponent calls every frame.
		IsShown = false;
	}

	public void CheckVisibility(Boolean modifierVisible)
	{
		// Active only if the modifier is visible and this slot has been shown. For example, a
		// hidden route pin stays inactive even while its route is visible.
		AttachmentObject.SetActive(modifierVisible && IsShown);
	}

	public Boolean IsUsed()
	{
		// SetAlpha uses this to skip slots that have never been shown or have been hidden.
		return IsShown;
	}
}

/// <summary>
/// Entry in the manager's daily list of modifier types the ship is inside. GetDaysOnModifier
/// measures from StartTime.
/// </summary>
[Serializable]
public class ModifierOnShip
{
	public ModifierInfo.ModifierType Type;
	public int ID;
	public TimeStamp StartTime;

	public ModifierOnShip(ModifierInfo.ModifierType t, TimeStamp s, int id)
	{
        Type = t;
        StartTime = s;
        ID = id;
    }
}

/// <summary>
/// TilesTaken holds the sea tiles within 1.5 times the class BaseSize of the modifier's tile. New
/// weather avoids spawning on these tiles.
/// </summary>
public class WeatherModifier
{
	public Modifier Modifier;
	public List<MapTileDB> TilesTaken;
}

/// <summary>
/// The fields are set by CheckForNewWeatherModifiers before the thread starts, and the manager
/// reads them after WaitFor.
/// </summary>
public class CheckWeatherModifiersMT : MultithreadedJob
{
	public List<WeatherModifier> WeatherModifiers;
	public StatsManager Stats;
	public NavigationModifiersManager Manager;
	public MapTileDB ShipTile;
	/// <summary>
	/// Assigned only when the spawn roll succeeds. The manager adds it to the database and scene if
	/// it is not null.
	/// </summary>
	public Modifier NewModifier;

	protected override void ThreadFunction()
	{
		CheckNewModifiers();
	}

	private void CheckNewModifiers()
	{
		// Exceptions on the worker thread are logged here instead of escaping the job.
		try
		{
			ModifierClass weatherClass = Singleton<LevelManager>.Instance.gameStaticDB.Modifiers.GetClassSpec(ModifierClass.ModifierClassType.WeatherCondition);
			ModifierParam dailyAppearance = weatherClass.GetParameter(ModifierParamSpec.ModifierParamType.DailyAppearanceBaseChance);
			ModifierParam appearanceBonus = weatherClass.GetParameter(ModifierParamSpec.ModifierParamType.AppearanceChanceBonusPerModifier);

			// With no base-chance parameter, no weather spawns.
			if (dailyAppearance != null)
			{
				// The chance in percent rises with the number of existing weather modifiers. For
				// example, a base of 10, a bonus of 5 and 2 storms give 10 + 2*5 = 20, so rolls 0
				// to 19 out of 0 to 99 spawn one.
				int chance = (int)dailyAppearance.Parameters[0] + Manager.GetModifiersCount(weatherClass.Class) * (int)appearanceBonus.Parameters[0];
				// This code runs on the worker thread, so it uses System.Random instead of the
				// UnityEngine.Random used by the main-thread spawn paths.
				System.Random randomNumberGen = new System.Random();
				int randomNumber = randomNumberGen.Next(0, 100);

				if (randomNumber < chance)
				{
					NewModifier = new Modifier();
					// The new ID is the first integer not taken by any modifier now in the
					// database.
					NewModifier.ID = Utils.GetFirstAvailableInt(Singleton<LevelManager>.Instance.gameDB.Modifiers.Modifiers.Slinq().Select(m => m.ID).ToList().ToArray());
					NewModifier.Type = Singleton<LevelManager>.Instance.gameStaticDB.Modifiers.GetSysRandomModifierType(weatherClass.Class).Type;

					ModifierParam maxTileDist = weatherClass.GetParameter(ModifierParamSpec.ModifierParamType.MaxTileDistance);

					int distInTiles = (int)maxTileDist.Parameters[0];
					// Picks a random sea tile within distInTiles of the ship that no weather
					// covers, or any sea tile if none qualifies.
					MapTileDB tilePos = Manager.GetAvailableMapTileForWeatherCondition(ShipTile, distInTiles);

					// Converts the chosen tile to the world-space centre of its grid cell.
					NewModifier.Position = Manager.GraphData.Grid.GetCellCenter(Manager.GraphData.Grid.GetCellFromMapTile(tilePos));
					NewModifier.Direction = Vector2.zero;
					NewModifier.Visible = true;
					// Starts not fog-visible. CreateModifierObject later sets this to true if the
					// class has no LeastVisibleLevel parameter.
					NewModifier.FogOfWarVisible = false;
					NewModifier.FogOfWarSpotted = false;

					WeatherModifier wm = new WeatherModifier();
					wm.Modifier = NewModifier;

					// For example, a BaseSize of 2 gives a covered radius of 3 tiles.
					float maxDistTilesTaken = weatherClass.BaseSize * 1.5f;

					wm.TilesTaken = Manager.AllMapCells.Slinq().Where(t => tilePos.IsLessDistantThan(t, maxDistTilesTaken)).ToList();

					// Added to this job's own copy of the list, which the manager adopts once the
					// job finishes.
					WeatherModifiers.Add(wm);
					Stats.AddModifierStat(ModifierEventStat.ModifierEventType.Spawn, NewModifier);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Error creating new weather modifier: " + e.GetType().ToString() + " " + e.Message + " " + e.StackTrace);
		}
	}

	public bool CheckForNewWeatherModifiers(NavigationModifiersManager manager, List<WeatherModifier> weatherMods, StatsManager stats, MapTileDB shipTile)
	{
		// The job starts only while IsDone is true. Otherwise no field is set and false is
		// returned.
		if (IsDone)
		{
			Manager = manager;
			// ToList builds a separate list, so the worker thread appends to its own list and not
			// to the one the main thread reads.
			WeatherModifiers = weatherMods.Slinq().ToList();
			Stats = stats;
			ShipTile = shipTile;
			StartJob();
			return true;
		}
		else
		{
			return false;
		}
	}
}
