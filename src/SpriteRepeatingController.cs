/*
 * Stretches the sprite along x to a given world length and hands the resulting x scale to the
 * material's _TileU float.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRepeatingController : MonoBehaviour 
{
	SpriteRenderer render;

	void Awake () 
	{
		render = GetComponent<SpriteRenderer>();
	}
	
	public void UpdateLength (float spriteXLength) 
	{
		var origSpriteWidth = render.sprite.bounds.size.x;
		var newScale = transform.localScale;
		// Scale is the requested length over the sprite's own width: a sprite 2 units wide asked
		// for 5 gets x scale 2.5, which UpdateUVs then passes to _TileU.
		newScale.x = spriteXLength/origSpriteWidth;
		transform.localScale = newScale;
		
		UpdateUVs();
	}

	void UpdateUVs () 
	{
		Material material = render.material;
		material.SetFloat("_TileU", transform.localScale.x);
	}
}
