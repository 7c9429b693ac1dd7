/*
 * Test harness that stamps a mask texture into a 4096x2048 Alpha8 explored texture at this
 * object's position, with several alternative routines timed through context-menu items. The
 * routines use per-pixel GetPixel, cached Color arrays, Color32 alpha OR, raw byte upload, a
 * coroutine spread over frames, and an array-only variant using Position. Awake builds the
 * textures, the cache arrays and a FogOfWarProcessor, and must run before any routine. The cached
 * routines share coords, size and CacheExplored, so each call accumulates onto the previous ones.
 * Update moves the sailing mask on the map material and feeds the processor the position every
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class ShipFogOfWarTest : MonoBehaviour {

	public MeshRenderer MapRenderer;

	public Vector2 MapSize;

	public float Scale;

	public Texture2D Mask;

	private Texture2D ExploredArea;
	private Texture2D ExploredArea2;

	private Color[] CacheMask;
	private Color32[] CacheMask32;

	private Color32[] CacheExplored32;
	private Color[] CacheExplored;

	private Color[] exploredSubTex;

	private byte[] CacheMaskRaw;
	private byte[] CacheExploredRaw;

	private bool finished;

	private Vector2 Position;

	private int maskWidth;
	private int maskHeight;


	private int[] coords;
	private int[] size;

	FogOfWarProcessor processor;


	private Vector2 GetFogOfWarOffset(Vector2 position){
		float u = position.x / MapSize.x + 0.5f;
		float v = position.y / MapSize.y + 0.5f;

		float x = Mathf.Lerp(0.5f, -(1f / Scale) + 0.5f, u);
        float y = Mathf.Lerp(0.5f, -(1f / Scale) + 0.5f, v);

        return new Vector2(x, y);
    }


    void Awake(){
    	// init explored area texture
		this.ExploredArea = new Texture2D(4096, 2048, TextureFormat.Alpha8, false);
		this.ExploredArea2 = new Texture2D(4096, 2048, TextureFormat.Alpha8, false);

		// Both explored textures start fully transparent.
		Color[] colors = new Color[4096 * 2048];
		Utils.FillArray(ref colors, new Color(0,0,0,0));
		this.ExploredArea.SetPixels(colors);
		this.ExploredArea.Apply();
		this.ExploredArea2.SetPixels(colors);
		this.ExploredArea2.Apply();


		// use the height, instead of alpha
		this.CacheMask = Mask.GetPixels();
		// The mask's brightness, not its own alpha, decides how much is explored.
		for(int i=0; i<CacheMask.Length; i++){
			CacheMask[i].a = CacheMask[i].grayscale;
		}

		// The 32-bit copy takes red as alpha; it has the same length as CacheMask because both
		// come from Mask.
		this.CacheMask32 = Mask.GetPixels32();
		for(int i=0; i<CacheMask.Length; i++){
			CacheMask32[i].a = CacheMask32[i].r;
		}

		this.CacheExplored32 = ExploredArea.GetPixels32();
		this.CacheExplored = ExploredArea.GetPixels();
		this.exploredSubTex = new Color[CacheMask.Length];

		// Byte arrays of alpha for the raw upload path, one byte per pixel as Alpha8 stores it.
		this.CacheMaskRaw = CacheMask32.Select(c => c.a).ToArray();
		this.CacheExploredRaw = CacheExplored.Select(c => (byte)c.a).ToArray();

		this.finished = true;

		this.maskWidth = Mask.width;
		this.maskHeight = Mask.height;

		this.coords = new int[2];
		this.size = new int[2];

		this.processor = new FogOfWarProcessor();
		// No saved mask is passed here.
		this.processor.Init(null);

		this.MapRenderer.material.SetTexture("_MaskExplored", processor.OutputTexture);
    }

    /// <summary>
    /// Maps explored texel (i,j) to mask coordinates relative to the position, scaled by Scale and
    /// clamped to the mask's edges; a texel at the position's own u,v lands on x=y=0.5, the mask
    /// pixel (2048,1024). The brighter of mask and explored colour is kept, so the area never
    /// darkens.
    /// </summary>
    private Color GetMaskTransformedPixel(Vector2 position, float scale, int i, int j){
    	float u = position.x / MapSize.x + 0.5f;
		float v = position.y / MapSize.y + 0.5f;

		float fragU = i / 4096.0f;
		float fragV = j / 2048.0f;

		float x = Mathf.Clamp01( (fragU - u) / Scale + 0.5f );
        float y = Mathf.Clamp01( (fragV - v) / Scale + 0.5f );

		Color maskColor = Mask.GetPixel(Mathf.RoundToInt(x * 4096), Mathf.RoundToInt(y * 2048));
		Color exploredColor = ExploredArea.GetPixel(i,j);

		if(maskColor.grayscale > exploredColor.grayscale){
			return maskColor;
		}else{
			return exploredColor;
		}
    }

    /// <summary>
    /// Finds the rectangle of the explored texture covered by the mask centred on the position,
    /// clipped to the texture. E.g. maskWidth 512 and u 0.02: offsetX 82, minX -174, origin 0,
    /// width 512-174=338. The variable x trims the overhang past the high edge the same way.
    /// </summary>
    private void GetCoordsForMask(Vector2 position, out int[] baseCoords, out int[] size){
    	float u = position.x / MapSize.x + 0.5f;
		float v = position.y / MapSize.y + 0.5f;

		int offsetX = Mathf.RoundToInt(u * 4096);
		int offsetY = Mathf.RoundToInt(v * 2048);

		int minX = offsetX - Mathf.RoundToInt(maskWidth * 0.5f); //x min of the rectangle in the explored texture
		int minY = offsetY - Mathf.RoundToInt(maskHeight * 0.5f); //y min of the rectangle in the explored texture

		// Negative when the rectangle starts past the texture's low edge; adding it below
		// shortens the size by that overhang.
		int lowOverhangX = Mathf.Min(0, minX);
		int lowOverhangY = Mathf.Min(0, minY);

		int minOriginX = Mathf.Max(0,minX);
		int minOriginY = Mathf.Max(0,minY);

		baseCoords = new int[]{minOriginX, minOriginY};

		int x = Mathf.Max(0, minX + maskWidth - 4096);
		int y = Mathf.Max(0, minY + maskHeight - 2048);

		size = new int[]{maskWidth + lowOverhangX - x, maskHeight + lowOverhangY - y};
    }

	private void UpdateExploredAreaTexture(){

		for(int i=0; i<4096; i++){
			for(int j=0; j<2048; j++){
				Color maskColor = GetMaskTransformedPixel(transform.position, Scale, i,j);
				ExploredArea.SetPixel(i, j, maskColor);
			}
		}

		ExploredArea.Apply();
	}

	[ContextMenu("Update Explored Mask")]
	private void UpdateExploredAreaTexture2(){
		float start = Time.realtimeSinceStartup;

		GetCoordsForMask(transform.position, out coords, out size);

		// Copying first takes the colour channels from the mask; only alpha is merged below.
		Array.Copy(CacheMask, exploredSubTex, CacheMask.Length);

		// Mask pixel i goes to column i%size[0] and row i/size[0] of the rectangle, then into the
		// 4096-wide explored array.
		for(int i=0; i<exploredSubTex.Length; i++){
			int x = coords[0] + i % size[0];
			int y = coords[1] + i / size[0];
			int index = x + y * 4096;
			// Keeping the maximum makes explored alpha only grow, and writing it back to the cache
			// lets later calls build on it.
			exploredSubTex[i].a = Mathf.Max(CacheMask[i].a, CacheExplored[index].a);
			CacheExplored[index].a = exploredSubTex[i].a;
		}

		float end1 = Time.realtimeSinceStartup;
		float milis = (end1 - start) * 1000;
		Debug.Log("change cache time: " + milis.ToString("#0.00"));
		
		// Uploads only the covered rectangle; Apply(false) skips mipmap regeneration.
		ExploredArea.SetPixels(coords[0], coords[1], size[0], size[1], exploredSubTex);

		float end2 = Time.realtimeSinceStartup;
		milis = (end2 - end1) * 1000;
		Debug.Log("set pixels time: " + milis.ToString("#0.00"));

		ExploredArea.Apply(false);

		float end3 = Time.realtimeSinceStartup;
		milis = (end3 - end2) * 1000;
		Debug.Log("apply texture time: " + milis.ToString("#0.00"));
	}

	[ContextMenu("Update Explored Mask 32")]
	private void UpdateExploredAreaTexture32(){
		float start = Time.realtimeSinceStartup;

		int[] coords, size;

		GetCoordsForMask(transform.position, out coords, out size);

		for(int i=0; i<size[0] * size[1]; i++){
			int x = coords[0] + i % size[0];
			int y = coords[1] + i / size[0];
			int index = x + y * 4096;
			// OR never clears a bit, so explored coverage only grows.
			CacheExplored32[index].a |= CacheMask32[i].a;
		}
		// Here the whole texture is uploaded, not just the rectangle.
		ExploredArea.SetPixels32(CacheExplored32);
		ExploredArea.Apply(false);

		
		float end3 = Time.realtimeSinceStartup;
		float milis = (end3 - start) * 1000;
		Debug.Log("apply texture time: " + milis.ToString("#0.00"));
	}

	[ContextMenu("Update Explored Mask Raw")]
	private void UpdateExploredAreaTextureRaw(){
		int[] coords, size;

		GetCoordsForMask(transform.position, out coords, out size);

		for(int i=0; i<CacheMaskRaw.Length; i++){
			int x = coords[0] + i % size[0];
			int y = coords[1] + i / size[0];
			int index = x + y * 4096;
			CacheExploredRaw[index] |= CacheMaskRaw[i];
		}
		// Loads the 4096*2048 alpha bytes straight into the Alpha8 texture.
		ExploredArea.LoadRawTextureData(CacheExploredRaw);
		ExploredArea.Apply(false);
	}

	/// <summary>
	/// Touches only arrays, no texture calls, and works from Position instead of the transform.
	/// </summary>
	private void UpdateExploredAreaTextureMultiThread(){
		this.finished = false;

		GetCoordsForMask(Position, out coords, out size);

		Array.Copy(CacheMask, exploredSubTex, CacheMask.Length);

		for(int i=0; i<exploredSubTex.Length; i++){
			int x = coords[0] + i % size[0];
			int y = coords[1] + i / size[0];
			int index = x + y * 4096;
			exploredSubTex[i].a = Mathf.Max(CacheMask[i].a, CacheExplored[index].a);
			CacheExplored[index].a = exploredSubTex[i].a;
		}

		this.finished = true;
	}

	/// <summary>
	/// Spreads the merge, SetPixels and Apply over separate frames; finished is false until Apply
	/// has run.
	/// </summary>
	private IEnumerator UpdateExploredAreaTextureCoroutine(){
		this.finished = false;
		GetCoordsForMask(transform.position, out coords, out size);

		Array.Copy(CacheMask, exploredSubTex, CacheMask.Length);

		yield return null;

		for(int i=0; i<exploredSubTex.Length; i++){
			int x = coords[0] + i % size[0];
			int y = coords[1] + i / size[0];
			int index = x + y * 4096;
			exploredSubTex[i].a = Mathf.Max(CacheMask[i].a, CacheExplored[index].a);
			CacheExplored[index].a = exploredSubTex[i].a;
		}

		yield return null;

		ExploredArea.SetPixels(coords[0], coords[1], size[0], size[1], exploredSubTex);

		yield return null;

		ExploredArea.Apply(false);
		this.finished = true;

		yield return null;
	}

	void Update(){
		this.finished = !this.finished;

		Position += Vector2.zero;

		Vector2 offset = GetFogOfWarOffset(transform.position);

		// Tiles the sailing mask at 1/Scale and shifts it so it follows this object.
		MapRenderer.material.SetTextureScale("_MaskSailing", new Vector2(1f/Scale, 1f/Scale));
		MapRenderer.material.SetTextureOffset("_MaskSailing", offset);

		processor.UpdateFogOfWar(transform.position, Scale);
	}
}
