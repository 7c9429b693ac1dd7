/*
 * Plain data holders for combat: an actor's commands grouped by playability, a modifier flagged
 * for removal once an attack resolves, a forced dice roll and a forced AI command per actor id,
 * and listeners paired with a priority.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AvailableCommandsForActor{
	public int Issuer;
	public List<NewCombatCommand> PlayableCommands;
	public List<NewCombatCommand> NotCurrentlyPlayableCommands;
	public List<NewCombatCommand> UnplayableCommands;

	public bool Valid;
}

[Serializable]
public class TransientModifier{
	public NewCombatModifier Modifier;
	public bool RemoveOnAttackResolved;
}

public class ForcedDiceRoll{
	public int ActorIDRef;
	public int RollIndex;
}

public class ForcedAITarget{
	public int ActorIDRef;
	public NewCombatCommandSpec.CommandType Command;
}


public class ListenersWithPriority{
	public NewCombatListener Listener;
	public int Priority;
}
