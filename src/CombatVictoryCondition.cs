/*
 * Base for combat victory checks. It takes the event manager from the combat manager's object, and
 * subclasses react in OnTurnFinished, which runs on each Pause event.
 */
using System;
using UnityEngine;

[Serializable]
public class CombatVictoryCondition {
	protected CombatManager Manager;
	protected CombatEventManager EventManager;

	public CombatVictoryCondition(CombatManager m){
		Manager = m;
		EventManager = m.GetComponent<CombatEventManager>();
		EventManager.RegisterTo(OnTurnFinished, (int)CombatEventManager.CombatEvent.Pause);
	}

	~CombatVictoryCondition(){
		EventManager.UnregisterTo(OnTurnFinished, (int)CombatEventManager.CombatEvent.Pause);
	}


	protected virtual void OnTurnFinished(){
		
	}

}
