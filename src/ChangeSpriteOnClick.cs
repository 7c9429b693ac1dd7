/*
 * Cycles a clickable object through a list of sprites, advancing one step on each action click
 * while the simulation event manager allows pausing.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class ChangeSpriteOnClick : MonoBehaviour {

	public List<Sprite> Sprites = null;
	private int current = 0;
	private SpriteRenderer spriteRend;
	SimulationEventManager EventManager;

	void Awake() {
		EventManager = (SimulationEventManager)FindObjectOfType(typeof(SimulationEventManager));
	}

	void Start() {
		// Load first sprite after game starts
		spriteRend = GetComponent<SpriteRenderer>();
		// Shows the first sprite at start, so Sprites must hold at least one entry.
		spriteRend.sprite = Sprites[current];
	}

	void OnClick() {
		// Wraps to the start: with three sprites, index 2 goes back to 0.
		if (current == Sprites.Count - 1)
		{
			current = 0;
		}
		else
		{
			current++;
		}
		// Assign new sprite
		spriteRend.sprite = Sprites[current];
	}

	void Update() {
		if (gameObject.GetClickOnCollider(OptionsDB.HotkeyEvent.Action) && EventManager.CanPause()) {
			OnClick();
		}
	}
}
