/*
 * Base for the on-screen command icons of a combat entity. It projects a main-camera world
 * position into the UI camera, draws the icon's line through a LineRenderer, and shows or hides
 * the icon together with its collider. Init uses the entity's active and current commands to
 * choose between hiding the icon, parking it at its parent as an unchosen option, or placing it on
 * the command's target. The last world position and direction are stored so each Scroll event can
 * project the icon again.
 */
using UnityEngine;


public abstract class CommandIconGUIComponent : GUIComponent {
	public GameObject UILines;
	public GameObject UISpriteCommand;
	public CombatEntityGUIComponent EntityComponent;
	public int UIIndex;
	public CombatGUIManager.CombatGUIType GUIType;

	private CombatEventManager combatEventManager;
	private Vector3 lastPos;
	private Vector3 lastDir;

	abstract public void SetCommandActive (bool active);
	abstract public CombatManager.Command GetCommand ();

	protected override void OnEnable (){

		base.OnEnable();

		// The owning manager must be a CombatGUIManager, and the event manager is read from its
		// object.
		CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;

		combatEventManager = combatGUIManager.GetComponent<CombatEventManager>();

		combatEventManager.RegisterTo(OnScroll, (int)CombatEventManager.CombatEvent.Scroll);

	}

	protected override void OnDisable(){
		
		combatEventManager.UnregisterTo(OnScroll, (int)CombatEventManager.CombatEvent.Scroll);

		base.OnDisable();
	}

	public override int GetGuiID() {
		return ((int)GUIType);
	}

	public override int GetGuiIndex() {
		return UIIndex;
	}

	void OnScroll()
    {
        CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;

        transform.position = Utils.TransformPositionToCamera(lastPos, combatGUIManager.CombatMainCamera, combatGUIManager.CombatUICamera);
        transform.right = lastDir;
    }

    public void Move(Vector3 newPos, Vector3 newDir){
		CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;

		transform.position = Utils.TransformPositionToCamera(newPos, combatGUIManager.CombatMainCamera, combatGUIManager.CombatUICamera);
		transform.right = newDir;

		transform.localScale = Vector3.one;

		// Stores the world position rather than the projected one, because OnScroll projects it
		// again with the current cameras.
		lastPos = newPos;
		lastDir = newDir;
	}

	public void SetLinePositions (Vector3[] Positions) {
		LineRenderer lineRenderer= UILines.GetComponent<LineRenderer>();

		lineRenderer.SetVertexCount(Positions.Length);

		for (int i = 0; i < Positions.Length; i++) {
			lineRenderer.SetPosition(i,Positions[i]);
		}
	}

	public void Hide() {
		UILines.SetActive(false);
		UISpriteCommand.SetActive(false);
		GetComponent<Collider2D>().enabled = false;

	}

	public void Show() {
		UILines.SetActive(true); 
		UISpriteCommand.SetActive(true);
		GetComponent<Collider2D>().enabled = true;
	}



	virtual public void Init(){
		CombatGUIManager combatGUIManager = (CombatGUIManager)Manager;

		CombatEntity entity = EntityComponent.entity;

		if (entity == null) {
			Hide(); 
			return;
		}

		// The entity has not picked this command. The icon hides if another command is already
		// active, or if the manager's open commands belong to some other entity. Otherwise it
		// shows at its parent as a choice.
		if (EntityComponent.ActiveCommand != GetCommand()) {
			if (EntityComponent.ActiveCommand != CombatManager.Command.NoCommand) {
				Hide();
				return;
			}
			if (combatGUIManager.ActiveCommands != EntityComponent)
            {
                Hide();
				EntityComponent.ResetCommandsPos();
				return;
			}

            Show();
			Move(transform.parent.position, Vector3.right);
			SetLinePositions (new Vector3[] { Utils.TransformPositionToCamera(transform.position, combatGUIManager.CombatUICamera, combatGUIManager.CombatMainCamera), entity.transform.position});
			return;

		}

		CombatCommand command = EntityComponent.entity.CurrentCommand;

		// When the current command matches, the icon sits on the command's target. Commands that
		// return no line positions get a straight line back to the entity.
		if (command != null && command.GetCommand() == GetCommand ()) {
			Vector3 newPos = command.GetTarget ();
			Vector3[] linePositions = command.GetLinePositions();

			Show ();
			Move(newPos,Vector3.right);
			if (linePositions == null) {
				linePositions = new Vector3[] { Utils.TransformPositionToCamera(transform.position, combatGUIManager.CombatUICamera, combatGUIManager.CombatMainCamera), entity.transform.position};
			}

			SetLinePositions(linePositions);
		}



	}
}
