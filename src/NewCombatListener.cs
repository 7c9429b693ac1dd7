/*
 * Base class for combat observers: every hook is an empty virtual method, so a subclass overrides
 * only the events it needs, as the combat history does for resolved effects and assigned commands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NewCombatListener{
	public virtual void OnCommandEnabled(NewCombatCommand command){}
	public virtual void OnCommandAssigned(NewCombatCommand command){}
	public virtual void OnCommandResolved(NewCombatCommand command){}
	public virtual void OnEffectsResolveStart(List<NewCombatEffect> effects){}
	public virtual void OnEffectsResolveEnd(List<NewCombatEffect> effects){}
	public virtual void OnStatusAssigned(NewCombatStatus status){}
	public virtual void OnStatusRemoved(NewCombatStatus status){}
	public virtual void OnSideSwitched_OLD(){}
	public virtual void OnRoundFinished(){}
	public virtual void OnTurnFinished(){}
}
