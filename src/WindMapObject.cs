using System.Linq;
using UnityEngine;

/// <summary>
/// The arrow of a prevailing wind on the map: it stands at the middle of the wind's tiles and
/// points where the wind blows today.
/// </summary>
public class WindMapObject : MonoBehaviour
{
	public GameObject Blink;

	public int IDWind;

	public void Init(int idWind)
	{
		IDWind = idWind;

		GameStaticDB gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
		GridMap grid = Singleton<DBUtils>.Instance.GraphData.Grid;
		WindSpec spec = gameStaticDB.Winds.Specs.First(s => s.ID == idWind);
		if (spec.AffectedTiles.Length > 0)
		{
			Vector2 sum = Vector2.zero;
			foreach (WindSpec.Tile tile in spec.AffectedTiles)
			{
				sum += grid.GetCellCenter(grid.GetCellAt(tile.Y, tile.X));
			}
			transform.localPosition = sum / spec.AffectedTiles.Length;
		}
		UpdateDirection();
	}

	void Update()
	{
		UpdateDirection();
	}

	void UpdateDirection()
	{
		Wind wind = Singleton<LevelManager>.Instance.gameDB.Winds.Winds.FirstOrDefault(w => w.IDWind == IDWind);
		if (wind != null)
		{
			transform.rotation = Quaternion.Euler(0f, 0f, WindsManager.DirectionAngles[(int)wind.Direction]);
		}
	}
}
