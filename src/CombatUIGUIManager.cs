/*
 * Drives the combat play button. A click starts play only when the combat manager allows it, and
 * then shows the playing sprite. A Pause event from the combat event manager turns the sprite
 * back. The Pause hookup is made in OnEnable and undone in OnDisable.
 */
using UnityEngine;

public class CombatUIGUIManager : GUIManager {

	public enum CombatUIGUIType {
		PlayButton
	}

	private CombatEventManager combatEventManger;
	private CombatManager combatManager;

	void OnEnable() {
		combatEventManger = FindObjectOfType<CombatEventManager>();
		combatEventManger.RegisterTo(OnPause,(int)CombatEventManager.CombatEvent.Pause );
	}

	void OnDisable() {
		combatEventManger.UnregisterTo(OnPause,(int)CombatEventManager.CombatEvent.Pause);
	}
	// Use this for initialization
	void Start () {
		combatManager = FindObjectOfType<CombatManager>();
		Init();
	}

	void OnPause() {
		// Takes the first play button, index 0, registered with this manager.
		TaggedGUIComponent tagged = GetGUIComponentByIDandIndex((int)CombatUIGUIType.PlayButton,0);
		CombatCalendarWatchGUIComponent playButton = (CombatCalendarWatchGUIComponent)tagged.component;
		playButton.SetSprite(false);

	}
	/// <summary>
	/// Returns true only when play was actually started, so the calling component knows the click
	/// took effect.
	/// </summary>
	public bool OnClick(CombatCalendarWatchGUIComponent comp){
		if (combatManager.CanPlay()){
			combatEventManger.TriggerPlay();
			comp.SetSprite(true);
			return true;
		}else return false;
	}

	override protected void UpdateAllGUIComponents(){

	}

	override protected void UpdateGUIComponent(TaggedGUIComponent comp){

	}
	override protected void Init (){


	}
}
