/*
 * Reads keyboard input each frame and forwards it by SendMessage to the registered objects.
 * Handlers read LastKey or LastSpecialKey back from this component. Register and Unregister only
 * queue their changes, and LateUpdate applies them. This keeps RegisteredObjects from changing
 * while Update loops over it.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyboardInputManager : MonoBehaviour {

	[HideInInspector]
	public char LastKey;

	[HideInInspector]
	public KeyCode LastSpecialKey;
	public List<KeyCode> SpecialKeys;
	public float SpecialKeysPause;

	List<GameObject> RegisteredObjects;
	float timeLastSpecialKeyPressed;

	List<GameObject> MarkedForAddition;
	List<GameObject> MarkedForDeletion;

	void Awake () {
		RegisteredObjects = new List<GameObject>();
		MarkedForAddition = new List<GameObject>();
		MarkedForDeletion = new List<GameObject>();
		timeLastSpecialKeyPressed = 0;
	}
	
	public void Register(GameObject obj) {
		// Only the applied list is checked, so two calls in the same frame queue the object twice.
		if(!RegisteredObjects.Contains(obj)) {
			MarkedForAddition.Add(obj);
		}
	}

	public void Unregister(GameObject obj) {
		MarkedForDeletion.Add(obj);
	}

	public bool IsRegistered(GameObject obj) {
		return RegisteredObjects.Contains(obj);
	}

	/// <summary>
	/// Any registered listener counts as typing.
	/// </summary>
	public bool IsUserTyping() {
		return RegisteredObjects.Count > 0;
	}

	void Update () {
		if(Input.inputString.Length > 0) {
			// Only the first character typed this frame is delivered.
			LastKey = Input.inputString[0];

			foreach(GameObject o in RegisteredObjects) {
				o.SendMessage("OnKeyStroke");
			}
		}

		// Special keys fire at most once per SpecialKeysPause seconds. With a pause of 0.2 and a
		// press at t=1.0, the next press is accepted only after t=1.2. The first held key in list
		// order wins.
		if(Time.time > timeLastSpecialKeyPressed + SpecialKeysPause) {
			foreach(KeyCode key in SpecialKeys) {
				if(Input.GetKey(key)) {
					LastSpecialKey = key;
					timeLastSpecialKeyPressed = Time.time;
					foreach(GameObject o in RegisteredObjects) {
						o.SendMessage("OnSpecialKeyStroke");
					}
					break;
				}
			}
		}

	}

	void LateUpdate () {
		// Deletions run before additions. So an unregistered object that registers again in the
		// same frame ends up registered.
		MarkedForDeletion.ForEach(o => RegisteredObjects.Remove(o));
		MarkedForAddition.ForEach(o => RegisteredObjects.Add(o));
		MarkedForAddition.Clear();
		MarkedForDeletion.Clear();
	}
}
