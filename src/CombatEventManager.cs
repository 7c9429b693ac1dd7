using UnityEngine;

public class CombatEventManager : EventManager
{
    public enum CombatEvent {
        CombatReady,
        Play,
        Pause,
        Scroll,
        Finish
    }

    public CombatEventManager() { }

    protected override void Awake()
    {
        // EventType must be set before base.Awake, which uses it.
        EventType = typeof(CombatEvent);
        base.Awake();
    }

    public void TriggerPlay(){
        Fire((int)CombatEvent.Play);
    }

    public void TriggerCombatReady(){
        Fire((int)CombatEvent.CombatReady);
    }

    //The turn play finished and need to show things on screen
    public void TriggerScroll(){
        Fire((int)CombatEvent.Scroll);
    }

    //The turn finished and ready to start again
    public void TriggerFinish(){
        Fire((int)CombatEvent.Finish);
    }
}
