/*
 * Plays combat audio as effects are resolved, using a listener registered with the combat manager
 * in Awake that forwards batches of effects at the start and end of resolution. Each batch is
 * grouped by effect type, and the specs for that type and trigger are chosen by whether the group
 * has one effect or several. A spec plays when at least one effect in the group passes every one
 * of its filters. Filter callbacks write their answer and any matched actor types into the shared
 * out_Filter and out_Actors fields. PlaySound then picks an actor-specific or a random default
 * AudioSource and plays it after both delays.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class CombatSoundController : MonoBehaviour
{
	public enum CombatSoundType { DiceRoll, DicesRoll, Harpoon, Shot, DyingMan, CharacterHit, RopeTornUp, ManOverboarded, SeaEnemyAttackCall,
   								  SeaEnemyHitCall, SeaEnemyDyingCall, Aye, CardPlaced, CardRevealed,  NewTurn, VictoryRandomCondition, 
								  CrewCommandCard, Fasten, Bleeding, Stunned, Immerse, Heal, Defeat, RemoveCommand }

	[Header("Sounds")]
	public List<CombatSound> Sounds;
	[Header("Sound Specs")]
	public List<CombatEffectSound> EffectSounds;
	public NewCombatManager Manager;
	public NewCombatUtils CombatUtils;
	public bool ConsoleDebug;

	private CombatSoundControllerListener Listener;
	private UnityAction<NewCombatEffect, CombatSoundFilter>[] CombatSoundFilterCallbacks;
	private bool out_Filter;
	private List<NewCombatActorSpec.ActorType> out_Actors;

	private void Awake()
	{
		this.Listener = new CombatSoundControllerListener();
		this.Listener.Init(this);
		this.Manager.RegisterToListeners(this.Listener, 3);
		// IsFilteredOut indexes this array by the FilterType value, so every FilterType needs a
		// matching FilterCallback_ method.
		this.CombatSoundFilterCallbacks = Utils.GetActionsFromEnum<CombatSoundSpec.FilterType, NewCombatEffect, CombatSoundFilter>(this, "FilterCallback_");
		// Allocated once and reused by every filter check. FilteredSound copies it.
		this.out_Actors = new List<NewCombatActorSpec.ActorType>();
	}

	/// <summary>
	/// A group with several effects prefers Multiple specs and a single effect prefers Single
	/// specs. All specs are added only while nothing has been found yet across the entries checked
	/// so far. For example, if the first matching entry has a Multiple spec and the second has only
	/// an All spec, the All spec is skipped.
	/// </summary>
	private List<CombatSoundSpec> GetSounds(NewCombatEffectSpec.EffectType2 effect, CombatSoundSpec.TriggerType trigger, bool multiple)
	{
		List<CombatEffectSound> effectSounds = this.EffectSounds.Where(e => e.Effects.Contains(effect)).ToList();
		List<CombatSoundSpec> foundSounds = new List<CombatSoundSpec>();
		foreach (CombatEffectSound effectSound in effectSounds)
		{
			if (multiple)
			{
				foundSounds.AddRange(effectSound.Sounds.Where(s => s.Trigger == trigger && s.Multiplicity == CombatSoundSpec.MultiplicityType.Multiple));
				if (foundSounds.Count == 0) foundSounds.AddRange(effectSound.Sounds.Where(s => s.Trigger == trigger && s.Multiplicity == CombatSoundSpec.MultiplicityType.All));
			} 
			else
			{
				foundSounds.AddRange(effectSound.Sounds.Where(s => s.Trigger == trigger && s.Multiplicity == CombatSoundSpec.MultiplicityType.Single));
				if (foundSounds.Count == 0) foundSounds.AddRange(effectSound.Sounds.Where(s => s.Trigger == trigger && s.Multiplicity == CombatSoundSpec.MultiplicityType.All));
			}
		}
		return foundSounds;
	}

	private void FilterCallback_Actor(NewCombatEffect effect, CombatSoundFilter filter)
	{
		// The integer FilterParams are read as actor types.
		List<NewCombatActorSpec.ActorType> actorTypes = filter.FilterParams.Cast<NewCombatActorSpec.ActorType>().ToList();
		// The issuer is checked first. If it matches, the targets are not checked, and only the
		// issuer's type is recorded.
		if (filter.Modifiers.Contains(CombatSoundSpec.FilterModifierType.Issuer))
		{
			NewCombatActor actor = this.Manager.Actors.FirstOrDefault(a => a.ID == effect.IDIssuer);
			if (actor != null && actorTypes.Contains(actor.Actor))
			{
				this.out_Filter = true;
				this.out_Actors.Add(actor.Actor);
				return;
			}
		}
		if (filter.Modifiers.Contains(CombatSoundSpec.FilterModifierType.Target))
		{
			List<NewCombatActor> affectedActors = this.Manager.Actors.Where(a => effect.IDTargets.Contains(a.ID)).ToList();
			List<NewCombatActor> actors = affectedActors.Where(t => actorTypes.Contains(t.Actor)).ToList();
			// Only the first matching target's actor type is recorded.
			if (affectedActors.Count(t => actorTypes.Contains(t.Actor)) > 0)
			{
				this.out_Filter = true;
				this.out_Actors.Add(actors[0].Actor);
				return;
			}
		}
	}

	private void FilterCallback_Category(NewCombatEffect effect, CombatSoundFilter filter)
	{
		List<NewCombatActorSpec.ActorCategory> categories = filter.FilterParams.Cast<NewCombatActorSpec.ActorCategory>().ToList();
		if (filter.Modifiers.Contains(CombatSoundSpec.FilterModifierType.Issuer))
		{
			NewCombatActor issuer = this.Manager.Actors.FirstOrDefault(a => a.ID == effect.IDIssuer);
			// The issuer passes if any of its categories, taken from CombatUtils, is among the
			// filter's categories.
			if (issuer != null && categories.Count(c => this.CombatUtils.GetActorCategories(issuer).Contains(c)) > 0)
			{
				this.out_Filter = true;
				this.out_Actors.Add(issuer.Actor);
				return;
			}
		}
		if (filter.Modifiers.Contains(CombatSoundSpec.FilterModifierType.Target))
		{
			List<NewCombatActor> targets = this.Manager.Actors.Where(a => effect.IDTargets.Contains(a.ID)).ToList();
			List<NewCombatActor> actors = targets.Where(t => (categories.Count(c => this.CombatUtils.GetActorCategories(t).Contains(c)) > 0)).ToList();
			if (actors.Count > 0)
			{
				this.out_Filter = true;
				this.out_Actors.Add(actors[0].Actor);
				return;
			}
		}
	}

	private void FilterCallback_Status(NewCombatEffect effect, CombatSoundFilter filter)
	{
		// An effect without parameters leaves out_Filter false, so the filter rejects it.
		// Otherwise Parameters[0] is read as the status.
		if (effect.Parameters.Count == 0) return;
		List<NewCombatStatusSpec.StatusType> filters = filter.FilterParams.Cast<NewCombatStatusSpec.StatusType>().ToList();
		NewCombatStatusSpec.StatusType status = (NewCombatStatusSpec.StatusType)effect.Parameters[0];
		this.out_Filter = filters.Contains(status);
	}

	private void FilterCallback_Command(NewCombatEffect effect, CombatSoundFilter filter)
	{
		// Only command effects are checked; any other source leaves out_Filter false and rejects the
		// sound.
		if (effect.Source != NewCombatEffectSpec.EffectSource.Command) return;
		List<NewCombatCommandSpec.CommandType> filters = filter.FilterParams.Cast<NewCombatCommandSpec.CommandType>().ToList();
		NewCombatCommand command = this.Manager.Commands.FirstOrDefault(c => c.ID == effect.IDCommandStatus);
		// A command ID with no matching command also leaves the filter rejecting.
		if (command == null) return;
		this.out_Filter = filters.Contains(command.CommandType);
	}

	private void FilterCallback_Encounter(NewCombatEffect effect, CombatSoundFilter filter)
	{
		// Compares the current encounter type with the parameters and ignores the effect itself.
		this.out_Filter = filter.FilterParams.Contains((int)this.CombatUtils.GetEncounterType());
	}

	private void FilterCallback_Result(NewCombatEffect effect, CombatSoundFilter filter)
	{
		// Reads Parameters[0] without a count check, so Result filters need effects that carry at
		// least one parameter.
		this.out_Filter = filter.FilterParams.Contains(effect.Parameters[0]);
	}

	private void FilterCallback_Round(NewCombatEffect effect, CombatSoundFilter filter)
	{
		List<NewCombatManager.CombatRound> rounds = filter.FilterParams.Cast<NewCombatManager.CombatRound>().ToList();
		this.out_Filter = rounds.Contains(this.Manager.Round);
	}

	private void FilterCallback_EffectSource(NewCombatEffect effect, CombatSoundFilter filter)
	{
		// Only the first filter parameter is compared with the effect's source.
		this.out_Filter = (int)(effect.Source) == filter.FilterParams[0];
	}

	/// <summary>
	/// Returns true when the effect passes the filter. out_Filter is reset first, so a callback
	/// that returns early rejects.
	/// </summary>
	private bool IsFilteredOut(NewCombatEffect effect, CombatSoundFilter filter)
	{
		this.out_Filter = false;
		this.CombatSoundFilterCallbacks[(int)filter.Filter](effect, filter);
		return this.out_Filter;
	}

	/// <summary>
	/// Returns true as soon as any filter rejects the effect. A spec with no filters always passes.
	/// out_Actors is cleared first, so it holds only what this check matched.
	/// </summary>
	private bool IsSoundFilteredOut(NewCombatEffect effect, CombatSoundSpec sound)
	{
		this.out_Actors.Clear();
		foreach (CombatSoundFilter filter in sound.Filters)
		{
			if (!IsFilteredOut(effect, filter)) return true;
		}
		return false;
	}

	private List<FilteredSound> GetFilteredSounds(List<NewCombatEffect> effects, List<CombatSoundSpec> sounds)
    {
		// LINQ streams each spec from Where straight into Select before the next spec is tested.
		// FirstOrDefault stops at the first effect that passes all filters, so the copied actor
		// list comes from that effect.
		List<FilteredSound> filtered = sounds.Where(s => (effects.FirstOrDefault(e => !IsSoundFilteredOut(e, s)) != null)).Select(s => new FilteredSound(s, this.out_Actors)).ToList();
		return filtered;
	}

	private void PlaySound(FilteredSound sound)
	{
		// The first CombatSound with the spec's sound type is used, and a missing entry plays
		// nothing.
		CombatSound clip = this.Sounds.FirstOrDefault(s => s.SoundType == sound.SoundSpec.SoundType);
		if (clip == null) return;
		if (clip.FilterByActor)
		{
			// If an actor entry matches, the method returns even when its AudioSource is null, so
			// the default sounds are skipped. Without a match, a default sound is played instead.
			CombatSoundByActor actorClip = clip.ActorSounds.FirstOrDefault(s => sound.ActorTypes.Contains(s.Actor));
			if (actorClip != null)
			{
				if (this.ConsoleDebug) Debug.Log("Sound played: " + sound.SoundSpec.SoundType.ToString() + " filtered by " + actorClip.Actor);
				// The delays add up. For example, a Delay of 0.2 and a BaseDelay of 0.5 start the
				// sound 0.7 seconds later.
				if (actorClip.Sound != null) actorClip.Sound.PlayDelayed(sound.SoundSpec.Delay + clip.BaseDelay);
				return;
			}
		}
		if (clip.DefaultSounds.Count > 0)
		{
			AudioSource defaultClip = clip.DefaultSounds.GetRandomListElement();
			defaultClip.PlayDelayed(sound.SoundSpec.Delay + clip.BaseDelay);
		}
		if (this.ConsoleDebug) Debug.Log("Sound played: " + sound.SoundSpec.SoundType.ToString());
	}

	public void OnEffectsResolveStart(List<NewCombatEffect> effects)
	{
		// For example, three effects of one type and one of another make two groups. The first
		// group looks for Multiple specs and the second looks for Single specs.
		List<IGrouping<NewCombatEffectSpec.EffectType2, NewCombatEffect>> groupedEffects = effects.GroupBy(e => e.Effect2).ToList();
		foreach (IGrouping<NewCombatEffectSpec.EffectType2, NewCombatEffect> groupedEffect in groupedEffects)
		{
			List<CombatSoundSpec> soundsToPlay = GetSounds(groupedEffect.Key, CombatSoundSpec.TriggerType.OnStart, groupedEffect.Count() > 1);
			List<FilteredSound> filteredSounds = GetFilteredSounds(groupedEffect.ToList(), soundsToPlay);
			filteredSounds.ForEach(s => PlaySound(s));
		}
	}

	/// <summary>
	/// Same flow as OnEffectsResolveStart, but with OnEnd specs.
	/// </summary>
	public void OnEffectsResolveEnd(List<NewCombatEffect> effects)
	{
		List<IGrouping<NewCombatEffectSpec.EffectType2, NewCombatEffect>> groupedEffects = effects.GroupBy(e => e.Effect2).ToList();
		foreach (IGrouping<NewCombatEffectSpec.EffectType2, NewCombatEffect> groupedEffect in groupedEffects)
		{
			List<CombatSoundSpec> soundsToPlay = GetSounds(groupedEffect.Key, CombatSoundSpec.TriggerType.OnEnd, groupedEffect.Count() > 1);
			List<FilteredSound> filteredSounds = GetFilteredSounds(groupedEffect.ToList(), soundsToPlay);
			filteredSounds.ForEach(s => PlaySound(s));
		}
	}
}
