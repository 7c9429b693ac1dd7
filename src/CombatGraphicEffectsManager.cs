/*
 * Spawns animated effect objects from a GameObjectFactory on the same GameObject and reports
 * whether the factory still holds any.
 */
using UnityEngine;

public class CombatGraphicEffectsManager : MonoBehaviour {
	
	private GameObjectFactory GraphicsFactory;

	// Use this for initialization
	void Awake () {
		GraphicsFactory = GetComponent< GameObjectFactory >();
	}

	/// <summary>
	/// Each call takes a new object from the factory, activates it, places it and fires the
	/// trigger. The Animator has to be on the object's root.
	/// </summary>
	public void CreateEffect( Vector2 position, string animTrigger ) {
		var clone = GraphicsFactory.CreateObject();
		clone.SetActive( true );
		clone.transform.position = position;
		Animator cloneAnimator = clone.GetComponent< Animator >();
		cloneAnimator.SetTrigger( animTrigger );
	}

	/// <summary>
	/// True while the factory's object count is above zero.
	/// </summary>
	public bool AreGraphicsAnimating() {
		return GraphicsFactory.GetObjectsNum() > 0;
	}
}
