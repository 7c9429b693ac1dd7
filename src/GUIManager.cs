using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;


public abstract class GUIManager : MonoBehaviour {

	public float OffsetPositionForDragging = 0.1f; // In world units
	public float OffsetTimeForDragging = 0.25f; // In seconds
	public float OffsetTimeForDoubleClick = 0.5f; // In seconds
	public float TimeToStartClickHold = 0.2f; // In seconds
	public float TimeBetweenClickHolds = 0.1f; // In seconds
	public float ClickDisabledAfterShowTime = 0.3f; // In seconds


	public bool DragObject = true; // If true, when dragging, the gameObject will follow the mouse position

	public enum GUIState { Idle, Clicking, Dragging };
	public GUIState State;

	public LayerMask GUILayer;

	public bool AllowDuplicateComponents; // If a gui has two components with same ID and same index, should we put this manager handle them?

	public List<Camera> Cameras;
	public bool HandleMouseCursor; // The manager, if this is set to true, will change the mouse cursor for drag and recover default cursor
	protected List<TaggedGUIComponent> GUIComponents;

	protected Vector2 mouseScreenPos;
	protected Vector2 mouseScreenOffsetOnDrag;

	// Clicking
	private Vector2 mouseScreenPosOnClick;
	private float timeOnClick;
	private float timeOnLastHold;
	private GameObject PotentialDoubleClickedObject;
	private GameObject FocusedObject;

	// Dragging
	protected GameObject DraggedObject;
	private Camera ClickedObjectCamera;

	// Tooltip
	System.Text.StringBuilder tooltip = new System.Text.StringBuilder(500);
	private TooltipCache tooltipCache;

	// Common information, references to databases
	protected GameDB gameDB;
	protected GameStaticDB gameStaticDB;

	protected abstract void UpdateAllGUIComponents(); // Called when everything in a gui needs to be updated (i.e. when showing the gui for the first time)
	protected abstract void UpdateGUIComponent(TaggedGUIComponent comp); // Called when a gui component has been changed and has to be updated
	protected abstract void Init(); // Call from awake

	// Event that will be called on level loaded
	protected virtual void OnLevelLoaded() {
		gameDB = Singleton<LevelManager>.Instance.gameDB;
		gameStaticDB = Singleton<LevelManager>.Instance.gameStaticDB;
		MouseCursor = FindObjectOfType<CustomMouseCursor>();
	}

	void Awake() {
		GUIComponents = new List<TaggedGUIComponent>();
		tooltipCache = GetComponent<TooltipCache>();
		soundComp = GetComponent<GUISoundComponent>();
		timeClickEnabled = float.MinValue;
	}

	public ButtonInfo[] Buttons {
		get {
			var guis = gameObject.GetAllComponentsInChildren<GUIComponent>();
			var concatenation = guis.Concat(Resources.FindObjectsOfTypeAll<GUIComponent>()).ToArray();
			var l = new List<ButtonInfo>();
			foreach (var gui in concatenation) {
				if (gui.Manager == this) {
					if (gui.HasClick() || gui.HasDrop()) {
						int id = gui.GetGuiID();
						// Buttons are deduplicated by GUI ID, so several components that share an
						// ID are listed once.
						if (l.FirstOrDefault(i => i.Index == id) == null) {
							var btn = new ButtonInfo();
							// This reads a public field named GUIType by reflection, so every
							// listed component type must declare that field.
							btn.ButtonName = gui.GetType().GetField("GUIType").GetValue(gui).ToString();
							btn.Index = id;
							l.Add(btn);
						}
					}
				}
			}
			return l.ToArray();
		}
	}

	[ContextMenu("Print Buttons")]
	protected void PrintButtons() {
		var buttons = Buttons;
		foreach (var b in buttons)
			Debug.Log("Button " + b.ButtonName + " " + b.Index);
	}

	[ContextMenu("Set this manager to all children components")]
	protected void SetThisManagerToChildrenGUIComponents() {
		var menus = gameObject.GetAllComponentsInChildren<GUIComponent>();
		foreach (var menu in menus) {
			menu.Manager = this;
		}
	}

	protected virtual void OnDragOverNothing() { }
	protected virtual void OnHoverNothing() { }

	// Returns the duration since clicking on the current component
	// Returns 0 if no component is beeing clicked at the moment
	protected float GetClickHoldDuration() {
		if (State != GUIState.Clicking)
			return 0;
		var t = Time.realtimeSinceStartup - timeOnClick;
		return t;
	}

	// Call this function to notify this manager a gui component has changed and needs to be updated
	public void SetComponentsDirty(int ID) {
		foreach (var comp in GUIComponents) {
			if (comp.ID == ID)
				comp.component.SetDirty(true);
		}
	}

	public void SetComponentsDirty(Enum ID) {
		SetComponentsDirty(Convert.ToInt32(ID));
	}

	// Call this function to notify this manager all gui components should be updated after next OnGUI
	public void SetAllComponentsDirty() {
		allGUIDirty = true;
	}

	// Call this function to notify this manager all gui components should be updated after next OnGUI. This function should be preferred over SetAllComponentsDirty, only if the first one doesn't work.
	protected void SetAllComponentsDirtyNextFrame() {
		StartCoroutine(SetAllComponentsDirtyNextFrameCoroutine());
	}

	private IEnumerator SetAllComponentsDirtyNextFrameCoroutine() {
		// Waiting for the end of the frame sets the flag after this frame's Update has already
		// cleared it, so the refresh happens on the next Update.
		yield return new WaitForEndOfFrame();
		SetAllComponentsDirty();
	}

	bool allGUIDirty = false;

	// Returns a string containing the tooltip related to that ID and filled with the parameters
	public string GetFilledTooltip(int ID, params string[] parameters) {
		tooltip.Length = 0;
		// The tooltip text is a composite format string, so {0}, {1} and so on are filled from
		// parameters. A placeholder beyond the length of parameters throws FormatException.
		tooltip.AppendFormat(GetTooltip(ID), parameters);
		return tooltip.ToString();
	}

	// Try to get the GameObject corresponding to the GUIComponent that is pointed
	private GameObject GetPointedUIComponent(out Camera camera) {
		foreach (var cam in Cameras) {
			Vector3 worldPos = cam.MouseToWorldPoint();
			GameObject[] objects = gameObject.FindObjectsInPositionWithComponent<GUIComponent>(worldPos, GUILayer);

			GameObject obj = null;
			int prevID = int.MaxValue;
			int prevIndex = int.MaxValue;

			foreach (GameObject o in objects) {
				GUIComponent comp2 = o.GetComponent<GUIComponent>();
				if (comp2.Manager.gameObject == gameObject) {
					// When components overlap, the one with the lowest GUI ID wins, and ties go to
					// the lowest index. A result is independent of child order.
					if (comp2.GetGuiID() < prevID || (comp2.GetGuiID() == prevID && comp2.GetGuiIndex() < prevIndex)) {
						obj = o;
						prevID = comp2.GetGuiID();
						prevIndex = comp2.GetGuiIndex();
					}
				}
			}

			// Cameras are checked in list order, and the first camera that hits a component wins.
			if (obj != null) {
				camera = cam;
				return obj;
			}
		}
		camera = null;
		return null;
	}

	// Try to get the GameObject corresponding to the GUIComponent that is dragged hover. Returns the object with a component GUIComponent closest from the dragged object
	private GameObject[] GetDraggedOverObjects() {
		foreach (var cam in Cameras) {
			Vector2 draggedWorldPos = cam.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag);
			BoxCollider2D draggedCollider = DraggedObject.GetComponent<BoxCollider2D>();

			// The y half size is negated, so minPos is the top-left corner and maxPos is the
			// bottom-right corner of the dragged collider's box.
			Vector2 delta = new Vector2(draggedCollider.size.x * 0.5f, -draggedCollider.size.y * 0.5f);
			Vector2 minPos = draggedWorldPos + draggedCollider.offset - delta;
			Vector2 maxPos = draggedWorldPos + draggedCollider.offset + delta;

			var objects = gameObject.FindObjectsInRectangleWithComponent<GUIComponent>(minPos, maxPos, GUILayer);
			// Targets are sorted nearest first, and the dragged object is removed so it cannot be
			// dropped onto itself.
			var sortedObjects = objects.OrderBy(o => Vector2.Distance(o.transform.position, draggedCollider.transform.position)).ToList();
			sortedObjects.Remove(DraggedObject);

			if (sortedObjects.Count != 0)
				return sortedObjects.ToArray();
		}
		return new GameObject[0];
	}

	// Called when the user clicks on the comp
	private void NotifyClickSound(GUIComponent guiComp) {
		if (soundComp != null)
			soundComp.PlayClickSound(guiComp.GetGuiID(), guiComp.GetGuiIndex());
	}

	// Called when the user hovers the comp
	private void NotifyHoverSound(GUIComponent guiComp) {
		if (soundComp != null)
			soundComp.PlayHoverSound(guiComp.GetGuiID(), guiComp.GetGuiIndex());
	}

	// Called when the user drags and drops the comp
	private void NotifyDropSound(GUIComponent guiComp) {
		if (soundComp != null)
			soundComp.PlayDropSound(guiComp.GetGuiID(), guiComp.GetGuiIndex());
	}

	// Returns the string of the tooltip related to ID
	protected string GetTooltip(int ID) {
		if (tooltipCache != null)
			return tooltipCache.GetTooltip(ID);
		return gameStaticDB.Tooltips.GetTooltip(ID);
	}

	// Add a component to the list of all components linked to this gui
	public void RegisterGUIComponent(GUIComponent comp, int id, int index) {
		var newComp = new TaggedGUIComponent(comp, id, index);

		foreach (var c in GUIComponents) {
			// A component is never added twice. Unless AllowDuplicateComponents is set, a second
			// component with the same ID and index is also rejected.
			if (c.component == comp || (!AllowDuplicateComponents && c.ID == id && c.index == index))
				return;
		}

		GUIComponents.Add(newComp);
	}

	public void UnregisterGUIComponent(GUIComponent comp) {
		TaggedGUIComponent remove = null;
		foreach (var c in GUIComponents) {
			if (c.component == comp) {
				remove = c;
				break;
			}
		}
		if (remove != null) {
			GUIComponents.Remove(remove);
		}
	}

	// Get all components linked to this gui that have the parameter ID
	public List<TaggedGUIComponent> GetGUIComponentsByID(int ID, bool sortByIndex = false) {
		var components = new List<TaggedGUIComponent>();
		foreach (var comp in GUIComponents)
			if (comp.ID == ID)
				components.Add(comp);

		if (sortByIndex)
			return components.OrderBy<TaggedGUIComponent, int>(c => (int)c.index).ToList();

		return components;
	}

	// Get all components linked to this gui that have the parameter ID and index
	public TaggedGUIComponent GetGUIComponentByIDandIndex(int ID, int index = 0) {
		foreach (var comp in GUIComponents)
			if (comp.ID == ID && comp.index == index)
				return comp;
		return null;
	}

	public TaggedGUIComponent GetTaggedGUIComponent(GUIComponent comp) {
		foreach (var c in GUIComponents) {
			if (c.component == comp)
				return c;
		}

		return null;
	}

	public void TriggerAnimation(GUIComponent component, int triggerHash, float delay) {
		Animator anim = GetComponent<Animator>();
		if (anim != null) {
			StartCoroutine(TriggerAnimationInternal(anim, triggerHash, delay));
		}
	}

	// Set an object to be the dragged object (see top of the class to see what it is)
	public void SetDraggedObject(GameObject obj) {
		DraggedObject = obj;
	}

	protected IEnumerator TriggerAnimationInternal(Animator anim, int triggerHash, float delay) {
		yield return new WaitForSeconds(delay);
		anim.SetTrigger(triggerHash);
	}

	protected GUISoundComponent soundComp;
	private GameObject prevPointedObj;
	private float timeClickEnabled;
	private void Update() {
		mouseScreenPos = Input.mousePosition;

		KeyCode button;
		bool clicked = GetMouseClicked(out button);

		// Only left clicks and right clicks start a click. Holding, dragging and dropping read
		// only the left button, so a right click on a button leaves Clicking on the frame it is
		// released.
		if (State == GUIState.Idle) {	// Idle
			GameObject obj = GetPointedUIComponent(out ClickedObjectCamera);
			if (obj != null && clicked) {
				GUIComponent comp = obj.GetComponent<GUIComponent>();

				// A second click on the same object within OffsetTimeForDoubleClick of the first
				// is a double click. It does not enter Clicking, and resetting timeOnClick keeps a
				// third click from counting as another double click.
				if (Time.realtimeSinceStartup < timeOnClick + OffsetTimeForDoubleClick && obj == PotentialDoubleClickedObject && comp.HasDoubleClick()) {
					comp.OnDoubleClick(button == KeyCode.Mouse0);
					PotentialDoubleClickedObject = null;
					timeOnClick = 0;
				} else if (Time.realtimeSinceStartup >= timeClickEnabled) {
					bool res = comp.OnClick(button == KeyCode.Mouse0);
					if (res)
						NotifyClickSound(comp);
					State = GUIState.Clicking;
					FocusedObject = obj;
					mouseScreenPosOnClick = mouseScreenPos;
					timeOnClick = Time.realtimeSinceStartup;
					timeOnLastHold = timeOnClick;
				}
			}
			if (obj != null && !clicked) {
				GUIComponent comp = obj.GetComponent<GUIComponent>();
				bool res = comp.OnHover();
				if (res) {
					// The hover sound plays only when the pointer moves onto a new object, even
					// though OnHover runs every frame.
					if (prevPointedObj != obj)
						NotifyHoverSound(comp);
				}
				if (HandleMouseCursor) {
					if (comp.CanDrag()) {
						MouseCursor.SetCursor(CustomMouseCursor.CursorType.Draggable, false);
						IsHandlingCursor = true;
					} else if (IsHandlingCursor) {
						MouseCursor.SetCursor(CustomMouseCursor.CursorType.Normal, false);
						IsHandlingCursor = false;
					}
				}
			} else if (obj == null) {
				OnHoverNothing();
				if (HandleMouseCursor && IsHandlingCursor) {
					MouseCursor.SetCursor(CustomMouseCursor.CursorType.Normal, false);
					IsHandlingCursor = false;
				}
			}
			prevPointedObj = obj;
		} else if (State == GUIState.Clicking) {
			KeyCode btn;
			bool held = GetMouseHeld(out btn);

			Camera cam;
			GameObject obj = GetPointedUIComponent(out cam);

			// FocusedObject is always set while in Clicking or Dragging, because only the Idle
			// branch enters Clicking and it sets FocusedObject at the same time.
			GUIComponent comp = FocusedObject.GetComponent<GUIComponent>();

			bool needDrag = false;
			if (!comp.HasDrag()) {
				if (held) {
					bool repeat = false;
					float currTime = Time.realtimeSinceStartup;

					// Logic to hold button and repeat action
					if (timeOnClick == timeOnLastHold && currTime > timeOnLastHold + TimeToStartClickHold)
						repeat = true;
					else if (timeOnClick != timeOnLastHold && currTime > timeOnLastHold + TimeBetweenClickHolds)
						repeat = true;
					if (repeat) {
						comp.OnClickHold(btn == KeyCode.Mouse0);
						timeOnLastHold = Time.realtimeSinceStartup;
					}
					// Clicking but hover another gui component
					if (obj != FocusedObject) {
						State = GUIState.Idle;
						FocusedObject = null;
					}
				} else {
					comp.OnClickConfirmed(Input.GetMouseButtonUp(0));
					State = GUIState.Idle;
					PotentialDoubleClickedObject = FocusedObject;
					FocusedObject = null;
				}
			} else {
				if (obj != null && obj == FocusedObject && held) {
					// A drag starts after OffsetTimeForDragging or after the mouse moves past
					// OffsetPositionForDragging, whichever comes first. The distance is compared
					// squared against screen pixels, even though the field is described in world
					// units.
					if (Time.realtimeSinceStartup - timeOnClick > OffsetTimeForDragging
				    || (mouseScreenPos - mouseScreenPosOnClick).sqrMagnitude > OffsetPositionForDragging * OffsetPositionForDragging) {
						needDrag = true;
					}
				} else if (obj != FocusedObject && held) {
					needDrag = true;
				} else {
					State = GUIState.Idle;
					PotentialDoubleClickedObject = FocusedObject;
					FocusedObject = null;
				}

				if (needDrag) {
					// OnDragStart may call SetDraggedObject. The offset keeps the object's grab
					// point under the mouse instead of snapping its centre to the cursor.
					if (comp.OnDragStart()) {
						State = GUIState.Dragging;
						if (DraggedObject != null) {
							Vector2 objectMouseScreenPos = ClickedObjectCamera.WorldToScreenPoint(comp.gameObject.transform.position);
							mouseScreenOffsetOnDrag = objectMouseScreenPos - mouseScreenPosOnClick;
							if (DragObject)
								DraggedObject.transform.position = ClickedObjectCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag);
						}
						if (HandleMouseCursor)
							MouseCursor.SetCursor(CustomMouseCursor.CursorType.Dragging, false);
					}
				}
			}
		} else if (State == GUIState.Dragging) {
			if (DraggedObject != null && DragObject) {
				DraggedObject.transform.position = ClickedObjectCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag);
			}

			KeyCode btn;
			bool held = GetMouseHeld(out btn);

			GameObject[] objects = GetDraggedOverObjects();

			if (held) {
				// Dragging
				bool valid = false;
				// Only the nearest target that accepts the drag gets OnDragOver. The loop stops at
				// the first one that returns true.
				for (int i = 0; i < objects.Length && !valid; ++i) {
					GUIComponent comp = objects[i].GetComponent<GUIComponent>();
					if (comp.OnDragOver())
						valid = true;
				}
				if (!valid) {
					OnDragOverNothing();
				}
			} else {
				// Dropping
				GUIComponent draggedObject = FocusedObject.GetComponent<GUIComponent>();
				bool valid = false;

				// Only the first target that accepts the drop gets OnDrop. If every target
				// refuses, the dragged component gets OnDragCancelled.
				for (int i = 0; i < objects.Length && !valid; ++i) {
					GUIComponent comp = objects[i].GetComponent<GUIComponent>();
					if (comp.OnDrop()) {
						draggedObject.OnDragSuccessful();
						valid = true;
						NotifyDropSound(comp);
					}
				}
				if (!valid) {
					draggedObject.OnDragCancelled();
				}
				State = GUIState.Idle;
				FocusedObject = null;
				DraggedObject = null;
				if (HandleMouseCursor) {
					MouseCursor.SetCursor(CustomMouseCursor.CursorType.Normal, false);
					IsHandlingCursor = false;
				}
			}
		}

		// Dirty components are updated after input is handled, so changes made by this frame's
		// clicks show in the same frame. allGUIDirty forces every component to update once and is
		// then cleared.
		for (int i = 0; i < GUIComponents.Count; ++i) {
			if (allGUIDirty || GUIComponents[i].component.IsDirty()) {
				UpdateGUIComponent(GUIComponents[i]);
				GUIComponents[i].component.SetDirty(false);
			}
		}
		allGUIDirty = false;
	}
	CustomMouseCursor MouseCursor;
	bool IsHandlingCursor;

	public virtual void ShowGUI() {
		SetTimeClick();
		if (soundComp != null)
			soundComp.PlayOpenSound();
	}
	public virtual void HideGUI() {
		if (soundComp != null)
			soundComp.PlayCloseSound();
	}

	protected void SetTimeClick() {
		timeClickEnabled = Time.realtimeSinceStartup + ClickDisabledAfterShowTime;
	}

	private bool GetMouseClicked(out KeyCode button) {
		if (Input.GetMouseButtonDown(0)) {
			button = KeyCode.Mouse0;
			return true;
		}
		if (Input.GetMouseButtonDown(1)) {
			button = KeyCode.Mouse1;
			return true;
		}
		// KeyCode.A is only a filler for the out parameter when nothing is pressed. Callers check
		// the returned bool first.
		button = KeyCode.A;
		return false;
	}

	private bool GetMouseHeld(out KeyCode button) {
		if (Input.GetMouseButton(0)) {
			button = KeyCode.Mouse0;
			return true;
		}
		button = KeyCode.A;
		return false;
	}
}
