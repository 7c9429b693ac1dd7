/// <summary>
/// Plain holder classes with public fields and no logic. Three of them pair a GUI component or
/// actor with the sprite, text or button parents it sits under. The fourth records a hovered dice
/// command, starting with -1 indices and no command.
/// </summary>
public class ActorComponentCache
{
	public GUIComponent              Component;
	public CombatSpriteGUIComponent  ParentBackground;
	public CombatTextGUIComponent    ParentName;
    public CombatButtonGUIComponent  ParentButton;
}

public class ActorCache
{
	public NewCombatActor Actor;
	public CombatSpriteGUIComponent  ParentBackground;
	public CombatTextGUIComponent    ParentName;
    public bool Invalid;
}

public class CommandComponentCache
{
    public GUIComponent              Component;
    public CombatSpriteGUIComponent  ParentCommand;
}

public class HoveredDiceCommand
{
    public int              ActorID;
    public int              DiceSideIndex;
    public int              Turn;
    public NewCombatCommand Command;

    public HoveredDiceCommand()
    {
        ActorID         = -1;
        DiceSideIndex   = -1;
        Turn            = -1;
        Command         = null;
    }
}
