/*
 * Records combat events as history items. Once Init has registered it with the manager, each
 * effect batch goes to OnEffectsResolveEnd, which picks a handler by effect type. Handlers read
 * the effect from a shared field and fill a shared scratch list, which is then copied into Items.
 * Command assignments are recorded directly, and both paths fire a history-changed event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class CombatHistoryItem{
	public NewCombatHistory.ItemType Item;
	public int IDIssuer;
	public List<int> IDTargets;
	public List<int> Parameters;
	public int Turn;
}

[Serializable]
public class NewCombatHistory : NewCombatListener{
	public List<CombatHistoryItem> Items;

	public enum ItemType{
	DamageDealt,
	Healed,
	Killed,
	StatusAdded,
	StatusRemoved,
	CommandAssigned,
	AbilityAdded,
	AbilityRemoved,
	CommandRemoved
	}

	public NewCombatManager Manager;

	public SimulationEventManager EventManager;

	UnityAction[] EffectResolvedCallbacks;

	NewCombatEffect in_Effect;
	List<CombatHistoryItem> out_Items;

	/// <summary>
	/// Manager, EventManager and Items must already be set, since this and the later callbacks use
	/// them without null checks.
	/// </summary>
	public void Init(){
		Manager.RegisterToListeners(this, 0);
		// The array is indexed by the integer value of EffectType2, so each enum value needs a
		// matching handler.
		EffectResolvedCallbacks=Utils.GetActionsFromEnum<NewCombatEffectSpec.EffectType2>(this,"EffectResolved_");
		out_Items=new List<CombatHistoryItem>();
	}
	
	public override void OnEffectsResolveEnd(List<NewCombatEffect> effects){
		foreach(NewCombatEffect e in effects){
			in_Effect=e;
			// The scratch list is cleared per effect so that each handler's items are appended to
			// Items exactly once.
			out_Items.Clear();
			EffectResolvedCallbacks[(int)e.Effect2]();
			Items.AddRange(out_Items);
		}

		// Fires at most once per batch, and not at all for an empty batch.
		if(effects.Count>0){
			EventManager.Fire(SimulationEventManager.ManagerEvent.New_Combat_History_Changed);
		}
	}

	public override void OnCommandAssigned(NewCombatCommand command){
		var item=new CombatHistoryItem();
		item.Item=ItemType.CommandAssigned;
		item.IDIssuer=command.IDIssuer;
		item.IDTargets=new List<int>(command.IDTargets);
		item.Parameters=new List<int>();
		item.Parameters.Add((int)command.CommandType);
		item.Turn=Manager.Turn;
		Items.Add(item);
		EventManager.Fire(SimulationEventManager.ManagerEvent.New_Combat_History_Changed);
	}

	/// <summary>
	/// Returns the first assignment by the issuer on that turn; when none exists it returns false
	/// and command is left as Strike.
	/// </summary>
	public bool GetCommandAssigned(int issuer,int turn,out NewCombatCommandSpec.CommandType command){
		var item=Items.FirstOrDefault(i=>i.Item==ItemType.CommandAssigned && i.IDIssuer==issuer && i.Turn==turn);
		command=NewCombatCommandSpec.CommandType.Strike;
		if(item!=null){
			command=(NewCombatCommandSpec.CommandType)item.Parameters[0];
			return true;
		}

		return false;
	}

	/// <summary>
	/// The effect's lists are copied, so later changes to the effect do not alter recorded history.
	/// </summary>
	CombatHistoryItem GetBasicItem(NewCombatEffect effect,ItemType itemType){
		var item=new CombatHistoryItem();
		item.Item=itemType;
		item.IDIssuer=effect.IDIssuer;
		item.IDTargets=new List<int>(effect.IDTargets);
		item.Parameters=new List<int>(effect.Parameters);
		item.Turn=Manager.Turn;
		return item;
	}

	void EffectResolved_DealDamage(){
		out_Items.Add(GetBasicItem(in_Effect,ItemType.DamageDealt));
	}
	
	void EffectResolved_Heal(){
		out_Items.Add(GetBasicItem(in_Effect,ItemType.Healed));
		
	}
	
	void EffectResolved_AddStatus(){
		out_Items.Add(GetBasicItem(in_Effect,ItemType.StatusAdded));
		var status=(NewCombatStatusSpec.StatusType)in_Effect.Parameters[0];
		// A Dead status yields two items, StatusAdded and then Killed.
		if(status==NewCombatStatusSpec.StatusType.Dead)out_Items.Add(GetBasicItem(in_Effect,ItemType.Killed));
	}
	
	void EffectResolved_RemoveStatus(){
		out_Items.Add(GetBasicItem(in_Effect,ItemType.StatusRemoved));

	}
	
	void EffectResolved_AddAbility(){
		out_Items.Add(GetBasicItem(in_Effect,ItemType.AbilityAdded));

	}
	
	void EffectResolved_RemoveAbility(){
		out_Items.Add(GetBasicItem(in_Effect,ItemType.AbilityRemoved));

	}
	
	/// <summary>
	/// The effect's first target is a command id; the item targets that command's issuer. If the
	/// command or actor is not found, nothing is recorded.
	/// </summary>
	void EffectResolved_RemoveCommand(){
		var item=new CombatHistoryItem();
		item.Item=ItemType.CommandRemoved;
		item.IDIssuer=in_Effect.IDIssuer;
		var command=Manager.Commands.FirstOrDefault(c=>c.ID==in_Effect.IDTargets[0]);
		if(command==null)return;
		var actor=Manager.Actors.FirstOrDefault(a=>a.ID==command.IDIssuer);
		if(actor==null)return;
		item.IDTargets=new List<int>();
		item.IDTargets.Add(actor.ID);
		item.Parameters=new List<int>();
		item.Parameters.Add((int)command.CommandType);
		item.Turn=Manager.Turn;
		out_Items.Add(item);		
	}
}
