/*
 * Drives the combat scene's command icons and entity widgets on top of a GUIManager base that
 * keeps tagged components by integer ID and can mark them dirty by ID. It listens to the
 * CombatEventManager: CombatReady dirties every component, Pause clears the selected entity, shows
 * and dirties the command icons, and Play hides them. Clicks and drags on icons are checked
 * against the CombatManager (CanPlay, CanMove, CanChangeTargetEntity) before an entity's command
 * is activated, retargeted or cancelled. DraggingComponent holds the dragged icon from a
 * successful OnDragStart until its success or cancel callback, and most state changes end with
 * InitCommands so the icons are refreshed from the new command state.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * The manager of all the GUI elements to drag in the scene combat
 * The positions are handled in local positions
 */
public class CombatGUIManager : GUIManager
{

    /// <summary>
    /// Entity widget whose commands are currently selected. OnClick on an entity toggles it,
    /// OnClickConfirmed sets it when an assigned command is taken back, and OnPause clears it.
    /// </summary>
    public CombatEntityGUIComponent ActiveCommands;
    public Camera CombatMainCamera;
    public Camera CombatUICamera;
    /// <summary>
    /// Looked up in Start and used only by the click and drag handlers, which therefore expect
    /// Start to have run.
    /// </summary>
    CombatManager combatManager;
    /// <summary>
    /// Found in OnEnable and reused by OnDisable, so both subscribe and unsubscribe on the same
    /// event manager.
    /// </summary>
    private CombatEventManager combatEventManager;
    /// <summary>
    /// Icon being dragged. The OnDragOver and OnDrop handlers read it without a null check, so they
    /// expect a drag started by an OnDragStart to be in progress.
    /// </summary>
    private CommandIconGUIComponent DraggingComponent;

    /// <summary>
    /// Values serve as the integer IDs of tagged components, so reordering them changes every ID.
    /// The first thirteen are command icons and the last five are entity widgets.
    /// UpdateGUIComponent, GetAllCommandsGUIComponent and InitCommands each repeat that split by
    /// hand, so a new value has to be added to each of them.
    /// </summary>
    public enum CombatGUIType
    {
       MoveCommand
       , HarpoonCommand
       , QuickturnCommand
       , HarpoonRopeCommand
       , CutRopeCommand
       , HealCommand
       , AbandonWhaleboatCommand
       , SwimCommand
       , GetOnBoardCommand
       , RightWhaleboatCommand
       , AmphibiousAttackCommand
       , ShootCommand
       , EscapeCommand
       , ManOverBoard
       , Whaleboat
       , Ship
       , Whale
       , ManOnBoard
    }

    void OnEnable()
    {
        // FindObjectOfType returns null when the scene has no CombatEventManager, and the
        // registrations below would then throw.
        combatEventManager = Object.FindObjectOfType<CombatEventManager>();

        combatEventManager.RegisterTo(new EventManager.EventDelegate(OnPlay), (int)CombatEventManager.CombatEvent.Play);
        combatEventManager.RegisterTo(new EventManager.EventDelegate(OnPause), (int)CombatEventManager.CombatEvent.Pause);
        combatEventManager.RegisterTo(new EventManager.EventDelegate(OnCombatReady), (int)CombatEventManager.CombatEvent.CombatReady);

    }

    void OnDisable()
    {
        // Removes the same three handlers that OnEnable added, in reverse order.
        combatEventManager.UnregisterTo(new EventManager.EventDelegate(OnCombatReady), (int)CombatEventManager.CombatEvent.CombatReady);
        combatEventManager.UnregisterTo(new EventManager.EventDelegate(OnPause), (int)CombatEventManager.CombatEvent.Pause);
        combatEventManager.UnregisterTo(new EventManager.EventDelegate(OnPlay), (int)CombatEventManager.CombatEvent.Play);
    }

    void Start()
    {
        combatManager = FindObjectOfType<CombatManager>();

      
    }

    /// <summary>
    /// Runs once the combat is ready and dirties every entity widget and command icon through Init.
    /// </summary>
    private void OnCombatReady()
    {
        Init();
    }

    protected override void UpdateAllGUIComponents()
    {

    }

    protected override void UpdateGUIComponent(TaggedGUIComponent comp)
    {
        // Command icon IDs re-initialize the icon, and entity IDs re-initialize the widget for the
        // turn. An ID outside both groups is ignored.
        if (comp.ID == (int) CombatGUIType.MoveCommand
            || comp.ID == (int)CombatGUIType.HarpoonCommand
            || comp.ID == (int)CombatGUIType.QuickturnCommand
            || comp.ID == (int)CombatGUIType.HarpoonRopeCommand
            || comp.ID == (int)CombatGUIType.CutRopeCommand
            || comp.ID == (int)CombatGUIType.HealCommand
            || comp.ID == (int)CombatGUIType.AbandonWhaleboatCommand
            || comp.ID == (int)CombatGUIType.SwimCommand 
            || comp.ID == (int)CombatGUIType.GetOnBoardCommand 
            || comp.ID == (int)CombatGUIType.RightWhaleboatCommand 
            || comp.ID == (int)CombatGUIType.AmphibiousAttackCommand 
            || comp.ID == (int)CombatGUIType.ShootCommand 
            || comp.ID == (int)CombatGUIType.EscapeCommand)
        {
            UpdateCommand(comp);
            return;
        }
        else if (comp.ID == (int)CombatGUIType.Whale 
            || comp.ID == (int)CombatGUIType.ManOverBoard 
            || comp.ID == (int)CombatGUIType.Ship 
            || comp.ID == (int)CombatGUIType.Whaleboat
            || comp.ID == (int)CombatGUIType.ManOnBoard)
        {
            UpdateEntity(comp);
            return;
        }
    }

    private void UpdateCommand(TaggedGUIComponent comp)
    {
        // The cast expects every component tagged with a command ID to be a
        // CommandIconGUIComponent. Any other type throws InvalidCastException.
        CommandIconGUIComponent entity = (CommandIconGUIComponent)comp.component;

        entity.Init();
    }

    private void UpdateEntity(TaggedGUIComponent comp)
    {
        CombatEntityGUIComponent entity = (CombatEntityGUIComponent)comp.component;

        entity.InitTurn();
    }

    /// <summary>
    /// Collects the components for all thirteen command IDs into one list. It starts from the
    /// MoveCommand result and appends the other IDs in enum order.
    /// </summary>
    private List<TaggedGUIComponent> GetAllCommandsGUIComponent()
    {
        List<TaggedGUIComponent> commands = GetGUIComponentsByID((int)CombatGUIType.MoveCommand);
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.HarpoonCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.QuickturnCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.HarpoonRopeCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.CutRopeCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.HealCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.AbandonWhaleboatCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.SwimCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.GetOnBoardCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.RightWhaleboatCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.AmphibiousAttackCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.ShootCommand));
        commands.AddRange(GetGUIComponentsByID((int)CombatGUIType.EscapeCommand));

        return commands;
    }

    /// <summary>
    /// On Play every command icon is hidden. The selected entity and the dirty flags are left as
    /// they are.
    /// </summary>
    private void OnPlay()
    {
        List<TaggedGUIComponent> commands = GetAllCommandsGUIComponent();

        foreach (TaggedGUIComponent comp in commands)
        {
            CommandIconGUIComponent command = (CommandIconGUIComponent)comp.component;

            command.Hide();
        }

    }

    /// <summary>
    /// The selection is cleared before the icons are shown and dirtied, so the icons re-initialize
    /// with no entity selected.
    /// </summary>
    private void OnPause()
    {
        ActiveCommands = null;
        InitEntities();

        List<TaggedGUIComponent> commands = GetAllCommandsGUIComponent();

        foreach (TaggedGUIComponent comp in commands)
        {
            CommandIconGUIComponent command = (CommandIconGUIComponent)comp.component;

            command.Show();
        }

        InitCommands();
    }

    /// <summary>
    /// A command icon can be picked only while its entity has NoCommand. Otherwise nothing changes
    /// and false is returned.
    /// </summary>
    public bool OnClick(CommandIconGUIComponent comp)
    {
        if (comp.EntityComponent.ActiveCommand == CombatManager.Command.NoCommand)
        {
            comp.EntityComponent.ActiveCommand = comp.GetCommand();
            InitCommands();
            return true;
        }

        return false;
    }

    /// <summary>
    /// While the CombatManager allows play, clicking the selected entity deselects it and clicking
    /// any other entity selects that one. In both cases the clicked entity's selected command is
    /// cleared and the icons are redrawn.
    /// </summary>
    public bool OnClick(CombatEntityGUIComponent comp)
    {
        if (combatManager.CanPlay())
        {
            // Activate it
            if (ActiveCommands == comp)
            {
                ActiveCommands = null;
            }
            else
            {
                ActiveCommands = comp;
                
            }

            comp.UnselectCommand();

            InitCommands();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Acts only when the confirmed icon's command is the entity's ActiveCommand. If that command
    /// is already assigned, the click takes it back: the entity's UI is re-centered, the entity is
    /// selected again and the command is cancelled. Otherwise the command is retargeted to where
    /// the icon sits. The method returns true and redraws in every case.
    /// </summary>
    public bool OnClickConfirmed(CommandIconGUIComponent comp)
    {
        
        if (comp.EntityComponent.ActiveCommand == comp.GetCommand() )
        {
            if (combatManager.HasCommandAssigned(comp.EntityComponent.entity, comp.GetCommand()))
            {
                // Get the old position
                Vector3 posOld = Utils.TransformPositionToCamera(comp.EntityComponent.GetActiveIconGuiComponent().transform.position, CombatUICamera, CombatMainCamera);
                // Moves UICenter so that the active icon, placed at its parent's local offset
                // rotated by the entity, ends up at posOld. For example, with no rotation, an
                // offset of (1,0,0) and posOld (5,2,0), UICenter becomes (4,2,0).
                Vector3 posToPlace = posOld - comp.EntityComponent.entity.transform.rotation* comp.EntityComponent.GetActiveIconGuiComponent().transform.parent.localPosition;
                comp.EntityComponent.UICenter.position = posToPlace;

                // Reactivate the commands
                comp.EntityComponent.UnselectCommand();
                ActiveCommands = comp.EntityComponent;

                // Cancel the commands
                CombatEntity entityOld = null;
                // The boarding target is captured before CancelCommand, so its commands can still
                // be refreshed after the cancel.
                if (comp.GetCommand() == CombatManager.Command.GetOnBoard)
                {
                    // The cast expects the entity's current command to be a
                    // GetOnBoardCombatCommand whenever the icon's command is GetOnBoard.
                    GetOnBoardCombatCommand command = (GetOnBoardCombatCommand)comp.EntityComponent.entity.CurrentCommand;
                    entityOld = command.target;

                }

                combatManager.CancelCommand(comp.EntityComponent.entity);

                if (entityOld != null)
                {
                    combatManager.RefreshCommands(entityOld);
                }


            }
            else
            {
                // The icon's position is converted from UI camera space to main camera space
                // before it is used as the new target.
                Vector3 pos = Utils.TransformPositionToCamera(comp.transform.position, CombatUICamera, CombatMainCamera);
                ChangeCommandTarget(comp, pos);

                // Just in case, check that the command has some proper targets, if not cancel
                if (!combatManager.HasValidCommandAssigned(comp.EntityComponent.entity) )
                {
                    // If the new target leaves the entity without a valid command, both the icon
                    // selection and the command are cancelled.
                    comp.EntityComponent.UnselectCommand();
                    combatManager.CancelCommand(comp.EntityComponent.entity);
                }
            }
        }

        InitCommands();
        return true;

    }

    /// <summary>
    /// The drag is accepted only if the CombatManager lets the entity use this command. The command
    /// is activated before dragging starts, so retargeting during the drag applies to it. A false
    /// return refuses the drag.
    /// </summary>
    public bool OnDragStart(MoveCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only ends the drag. The target has already been set while dragging by OnDragOverNothing.
    /// </summary>
    public void OnDragSuccessful(MoveCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    /// <summary>
    /// Only ends the drag, so the activated move command and its last target stay in place. The
    /// harpoon, heal, get-on-board, right-whaleboat, amphibious and shoot cancels instead cancel
    /// the command.
    /// </summary>
    public void OnDragCancelled(MoveCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    /// <summary>
    /// While an icon is dragged over empty space, its command is retargeted on every call to the
    /// world point under the cursor plus the drag offset.
    /// </summary>
    protected override void OnDragOverNothing()
    {
        if (DraggingComponent != null)
        {
            ChangeCommandTarget(DraggingComponent, CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag));
        }
    }

    public bool OnDragStart(HarpoonCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);
            return true;
        }

        return false;
    }

    public void OnDragSuccessful(HarpoonCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    /// <summary>
    /// A cancelled harpoon drag clears the icon selection, cancels the command and redraws the
    /// icons.
    /// </summary>
    public void OnDragCancelled(HarpoonCommandIconGUIComponent comp)
    {
        comp.EntityComponent.UnselectCommand();
        combatManager.CancelCommand(comp.EntityComponent.entity);
        InitCommands();
        DraggingComponent = null;
    }

    /// <summary>
    /// CanChangeTargetEntity may adjust posTarget through ref, and the adjusted point is the one
    /// passed on. If the check fails, the command keeps its current target and false is returned.
    /// </summary>
    public bool OnDragOver(WhaleCombatGUIComponent comp)
    {
        Vector3 posTarget = CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag);

        if (combatManager.CanChangeTargetEntity(DraggingComponent.EntityComponent.entity, DraggingComponent.EntityComponent.entity.CurrentCommand.GetCommand(), comp.entity, ref posTarget))
        {
            ChangeCommandTargetEntity(DraggingComponent, comp.entity, posTarget);
            return true;
        }

        return false;
    }

    /// <summary>
    /// No CanChangeTargetEntity check is made here. The CombatManager's OnChangeTargetEntity alone
    /// decides, and it starts from the raw cursor point.
    /// </summary>
    public bool OnDrop(WhaleCombatGUIComponent comp)
    {
        return ChangeCommandTargetEntity(DraggingComponent, comp.entity, CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag));
    }

    /// <summary>
    /// Same targeting check as for a whale, with a whaleboat as the target entity.
    /// </summary>
    public bool OnDragOver(WhaleboatCombatGUIComponent comp)
    {
        Vector3 posTarget = CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag);

        if (combatManager.CanChangeTargetEntity(DraggingComponent.EntityComponent.entity, DraggingComponent.EntityComponent.entity.CurrentCommand.GetCommand(), comp.entity, ref posTarget))
        {
            ChangeCommandTargetEntity(DraggingComponent, comp.entity, posTarget);
            return true;
        }

        return false;
    }

    public bool OnDrop(WhaleboatCombatGUIComponent comp)
    {
        return ChangeCommandTargetEntity(DraggingComponent, comp.entity, CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag));
    }


    /// <summary>
    /// Same targeting check as for a whale, with a man on board as the target entity.
    /// </summary>
    public bool OnDragOver(ManOnBoardCombatGUIComponent comp)
    {
        Vector3 posTarget = CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag);

        if (combatManager.CanChangeTargetEntity(DraggingComponent.EntityComponent.entity, DraggingComponent.EntityComponent.entity.CurrentCommand.GetCommand(), comp.entity, ref posTarget))
        {
            ChangeCommandTargetEntity(DraggingComponent, comp.entity, posTarget);
            return true;
        }

        return false;
    }

    public bool OnDrop(ManOnBoardCombatGUIComponent comp)
    {
        return ChangeCommandTargetEntity(DraggingComponent, comp.entity, CombatMainCamera.ScreenToWorldPointZ0(mouseScreenPos + mouseScreenOffsetOnDrag));
    }

    public bool OnDragStart(HealCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);
            return true;
        }

        return false;
    }

    public void OnDragSuccessful(HealCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    public void OnDragCancelled(HealCommandIconGUIComponent comp)
    {
        comp.EntityComponent.UnselectCommand();
        combatManager.CancelCommand(comp.EntityComponent.entity);
        InitCommands();
        DraggingComponent = null;
    }

    public bool OnDragStart(SwimCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);
            return true;
        }

        return false;
    }

    public void OnDragSuccessful(SwimCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    public void OnDragCancelled(SwimCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }


    /// <summary>
    /// The previous boarding target is read before ActivateCommand replaces the command. Its
    /// commands are then refreshed and the icons redrawn, so that entity's options are updated
    /// before the new drag begins.
    /// </summary>
    public bool OnDragStart(GetOnBoardCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            // Get the next entity
            CombatEntity entityOld = null;
            // The entity may have no command yet, or a command of another type, and in both cases
            // there is no old target to refresh.
            if (comp.EntityComponent.entity.CurrentCommand != null && comp.EntityComponent.entity.CurrentCommand.GetCommand() == CombatManager.Command.GetOnBoard)
            {
                GetOnBoardCombatCommand command = (GetOnBoardCombatCommand)comp.EntityComponent.entity.CurrentCommand;
                entityOld = command.target;
            }


            // Drag the command
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());

            // Refresh the old command, marking the targets as unable. 
            if (entityOld != null)
            {
                combatManager.RefreshCommands(entityOld);

                // Force the redrawing
                InitCommands();
            }

            // Start dragging
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);

            return true;
        }

        return false;
    }

    /// <summary>
    /// After a successful drop, the new boarding target's commands are refreshed. The cast expects
    /// CurrentCommand to still be the GetOnBoard command activated at drag start.
    /// </summary>
    public void OnDragSuccessful(GetOnBoardCommandIconGUIComponent comp)
    {
        DraggingComponent = null;

        // Refresh the old command, marking all the new targets as able
        GetOnBoardCombatCommand command = (GetOnBoardCombatCommand)comp.EntityComponent.entity.CurrentCommand;
        combatManager.RefreshCommands(command.target);
        
        // Force the redrawing
        InitCommands();

    }

    /// <summary>
    /// A cancelled boarding drag cancels the command, and the icons are redrawn.
    /// </summary>
    public void OnDragCancelled(GetOnBoardCommandIconGUIComponent comp)
    {
        comp.EntityComponent.UnselectCommand();
        combatManager.CancelCommand(comp.EntityComponent.entity);
        InitCommands();
        DraggingComponent = null;
    }

    /// <summary>
    /// Same CanMove gate and activation as the other drag starts, here for the right-whaleboat
    /// command.
    /// </summary>
    public bool OnDragStart(RightWhaleboatCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);
            return true;
        }

        return false;
    }

    public void OnDragSuccessful(RightWhaleboatCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    public void OnDragCancelled(RightWhaleboatCommandIconGUIComponent comp)
    {
        comp.EntityComponent.UnselectCommand();
        combatManager.CancelCommand(comp.EntityComponent.entity);
        InitCommands();
        DraggingComponent = null;
    }

    public bool OnDragStart(AmphibiousAttackCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);
            return true;
        }

        return false;
    }

    public void OnDragSuccessful(AmphibiousAttackCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    public void OnDragCancelled(AmphibiousAttackCommandIconGUIComponent comp)
    {
        comp.EntityComponent.UnselectCommand();
        combatManager.CancelCommand(comp.EntityComponent.entity);
        InitCommands();
        DraggingComponent = null;
    }

    /// <summary>
    /// Same CanMove gate and activation as the other drag starts, here for the shoot command.
    /// </summary>
    public bool OnDragStart(ShootCommandIconGUIComponent comp)
    {
        if (combatManager.CanMove(comp.EntityComponent.entity, comp.GetCommand()))
        {
            combatManager.ActivateCommand(comp.EntityComponent.entity, comp.GetCommand());
            DraggingComponent = comp;
            SetDraggedObject(comp.gameObject);
            return true;
        }

        return false;
    }

    public void OnDragSuccessful(ShootCommandIconGUIComponent comp)
    {
        DraggingComponent = null;
    }

    public void OnDragCancelled(ShootCommandIconGUIComponent comp)
    {
        comp.EntityComponent.UnselectCommand();
        combatManager.CancelCommand(comp.EntityComponent.entity);
        InitCommands();
        DraggingComponent = null;
    }

    /// <summary>
    /// OnChangeTarget may adjust posTarget through ref. On success the icon moves to the adjusted
    /// point, and its line follows the command's own path. When the command returns no path, the
    /// line is drawn straight from the entity to the target. On failure the icon and line are left
    /// untouched.
    /// </summary>
    private bool ChangeCommandTarget(CommandIconGUIComponent comp, Vector3 target)
    {
        Vector3 posTarget = target;

        if (combatManager.OnChangeTarget(comp.EntityComponent.entity, comp.GetCommand(), ref posTarget ))
        {
            comp.Move(posTarget, Vector3.right);

            Vector3[] posPath = comp.EntityComponent.entity.CurrentCommand.GetLinePositions();
            if (posPath == null)
            {
                posPath = new Vector3[2];
                posPath[0] = comp.EntityComponent.entity.transform.position;
                posPath[1] = posTarget;
            }

            comp.SetLinePositions(posPath);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike ChangeCommandTarget, the line is always a straight two-point segment from the entity
    /// to the adjusted target point. The command's path is not queried.
    /// </summary>
    private bool ChangeCommandTargetEntity(CommandIconGUIComponent comp, CombatEntity target, Vector3 posTarget)
    {
        Vector3 posTargetMod = posTarget;

        if (combatManager.OnChangeTargetEntity(comp.EntityComponent.entity, comp.GetCommand(), target, ref posTargetMod))
        {
            comp.Move(posTargetMod, Vector3.right);
            comp.SetLinePositions(new Vector3[2] { comp.EntityComponent.entity.transform.position, posTargetMod });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Marks all thirteen command icon IDs dirty. This list must match the command group of
    /// CombatGUIType.
    /// </summary>
    private void InitCommands()
    {
        SetComponentsDirty((int)CombatGUIType.MoveCommand);
        SetComponentsDirty((int)CombatGUIType.HarpoonCommand);
        SetComponentsDirty((int)CombatGUIType.QuickturnCommand);
        SetComponentsDirty((int)CombatGUIType.HarpoonRopeCommand);
        SetComponentsDirty((int)CombatGUIType.CutRopeCommand);
        SetComponentsDirty((int)CombatGUIType.HealCommand);
        SetComponentsDirty((int)CombatGUIType.AbandonWhaleboatCommand);
        SetComponentsDirty((int)CombatGUIType.SwimCommand);
        SetComponentsDirty((int)CombatGUIType.GetOnBoardCommand);
        SetComponentsDirty((int)CombatGUIType.RightWhaleboatCommand);
        SetComponentsDirty((int)CombatGUIType.AmphibiousAttackCommand);
        SetComponentsDirty((int)CombatGUIType.ShootCommand);
        SetComponentsDirty((int)CombatGUIType.EscapeCommand);
    }

    /// <summary>
    /// Marks the five entity widget IDs dirty.
    /// </summary>
    private void InitEntities()
    {
        SetComponentsDirty((int)CombatGUIType.Whale);
        SetComponentsDirty((int)CombatGUIType.Whaleboat);
        SetComponentsDirty((int)CombatGUIType.ManOnBoard);
        SetComponentsDirty((int)CombatGUIType.ManOverBoard);
        SetComponentsDirty((int)CombatGUIType.Ship);

    }

    /// <summary>
    /// Entity widgets are dirtied before command icons.
    /// </summary>
    protected override void Init()
    {
        InitEntities();
        InitCommands();
    }

}
