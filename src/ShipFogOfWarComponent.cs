/*
 * Drives the ship's fog of war. On level load it hands the saved explored mask to the scene's
 * FogOfWarProcessor and binds the processor's output texture to the map material. After the first
 * frame it places the sailing mask and starts an explored update. While the simulation runs,
 * Update keeps feeding a busy processor, and once it is idle starts a new update only when the
 * ship has entered another grid cell. The explored mask is written back into gameDB before
 * unloading and saving, and Update relies on OnLevelLoaded having set processor.
 */
using UnityEngine;
using System.Collections;

public class ShipFogOfWarComponent : MonoBehaviour {
	public float MaskWorldSize;
	public Vector2 MapSize;
	public SimulationEventManager EventManager;
	public MeshRenderer MapRenderer;
	public MeshRenderer WaterRenderer;
	public VisibilityGraphData GraphData;

	FogOfWarProcessor processor;
	GameDB gameDB;
	ShipNavigation ship;
	GridCell lastProcessedCell;

	void Awake(){
		ship = GetComponent<ShipNavigation>();
	}

	void OnLevelLoaded(){
		gameDB = Singleton<LevelManager>.Instance.gameDB;
		
		this.processor = FindObjectOfType<FogOfWarProcessor>();
		this.processor.Init(gameDB.FogOfWar.ExploredMask);
		MapRenderer.material.SetTexture("_FW_MaskExplored", processor.OutputTexture);

		StartCoroutine(DoFirstUpdate());
	}

	private IEnumerator DoFirstUpdate(){
		// wait until the first frame to get the right ship cell
		yield return new WaitForEndOfFrame();
		lastProcessedCell = ship.CurrentCell;
		UpdateSailingMask();
		UpdateExploredMask();
	}

	void OnLevelUnloaded(){
		processor.SetOutputAlphaArray(ref gameDB.FogOfWar.ExploredMask);
	}

	void OnBeforeGameSaving(){
		processor.SetOutputAlphaArray(ref gameDB.FogOfWar.ExploredMask);
	}
	
	/// <summary>
	/// u and v run 0..1 across the map; the offset slides from 0.5 at u=0 to 0.5-1/scale at u=1,
	/// e.g. scale 2 at the map centre gives 0.25.
	/// </summary>
	private Vector2 GetFogOfWarOffset(Vector2 position, float scale){
		float u = position.x / MapSize.x + 0.5f;
		float v = position.y / MapSize.y + 0.5f;

		float x = Mathf.Lerp(0.5f, -(1f / scale) + 0.5f, u);
        float y = Mathf.Lerp(0.5f, -(1f / scale) + 0.5f, v);

        return new Vector2(x, y);
    }

	/// <summary>
	/// Ratio of fog radius to the world size the mask covers.
	/// </summary>
	private float GetScale(){
		return Singleton<DBUtils>.Instance.GetFogOfWarRadius() / MaskWorldSize;
	}

	private void UpdateSailingMask(){
		float scale = GetScale();
		// Uses lastProcessedCell rather than the current cell, so the sailing mask stays on the
		// cell the processor is working on.
		Vector2 offset = GetFogOfWarOffset(GraphData.Grid.GetCellCenter(lastProcessedCell), scale);

		WaterRenderer.material.SetTextureScale("_FW_MaskSailing", new Vector2(1f/scale, 1f/scale));
		WaterRenderer.material.SetTextureOffset("_FW_MaskSailing", offset);	
	}

	private void UpdateExploredMask(){
		float scale = GetScale();
		processor.UpdateFogOfWar(GraphData.Grid.GetCellCenter(ship.CurrentCell), scale);
	}

	void Update(){
		if(!EventManager.IsRunning())
			return;
		
		// While the processor is busy it is fed every frame, and the sailing mask moves only when
		// changes are pending.
		if( !processor.IsIdle() && lastProcessedCell != null ){

			if(processor.HasToApplyTextureChanges())
				UpdateSailingMask();
			
			UpdateExploredMask();

		}

		// A null cell or an unchanged cell starts no new update.
		if( processor.IsIdle() && ship.CurrentCell != lastProcessedCell && ship.CurrentCell != null ){
			lastProcessedCell = ship.CurrentCell;
			UpdateExploredMask();
		}
	}
}
