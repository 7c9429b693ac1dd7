using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using HeavyDutyInspector;

/// <summary>
/// A listener created for combat tests
/// </summary>
[Serializable]
public class NewCombatTestListener : NewCombatListener
{
	/// <summary>
	/// The test component that is using this listener
	/// </summary>
	NewCombatTest Test;

	/// <summary>
	/// Initializes a new instance of the <see cref="NewCombatTestListener"/> class.
	/// </summary>
	/// <param name="test">Test.</param>
	public NewCombatTestListener(NewCombatTest test)
	{
		Test = test;
	}

	/// <summary>
	/// Called when the combat manager finished the effect resolving sequence.
	/// </summary>
	/// <param name="effects">Effects resolved.</param>
	public override void OnEffectsResolveEnd(List<NewCombatEffect> effects)
	{
		// Logging is checked on every callback, so toggling ConsoleLogActive in the inspector
		// takes effect without re-registering.
		if (Test.ConsoleLogActive)
		{
			foreach (NewCombatEffect effect in effects)
			{
				Debug.Log("Effect: " + effect.Effect2.ToString() + " I:" + effect.IDIssuer + " T:" + Utils.GetStringFromIntList(effect.IDTargets)
					+ " P:" + Utils.GetStringFromIntList(effect.Parameters));
			}
		}
	}

	/// <summary>
	/// Called when a command was just resolved.
	/// </summary>
	/// <param name="command">Command resolved.</param>
	public override void OnCommandResolved(NewCombatCommand command)
	{
		if (Test.ConsoleLogActive)
		{
			Debug.Log("Command: " + command.CommandType.ToString() + " I." + command.IDIssuer + " T." + Utils.GetStringFromIntList(command.IDTargets));
		}
	}
}

/// <summary>
/// A test component for the combat manager
/// </summary>
public class NewCombatTest : MonoBehaviour
{
	/// <summary>
	/// The combat manager that will be used in the test.
	/// </summary>
	public NewCombatManager Manager;

	/// <summary>
	/// The command to use on some commands, depends on the test.
	/// </summary>
	public NewCombatCommandSpec.CommandType Command;

	/// <summary>
	/// The specs to get all ability levels from
	/// </summary>
	public NewCombatSpecs Specs;

	/// <summary>
	/// The level to use in some commands or abilities, depending on the test.
	/// </summary>
	public int Level;

	/// <summary>
	/// The ID of the issuer of some commands
	/// </summary>
	public int Issuer;

	/// <summary>
	/// The IDs of the targets to use in some commands, depending on the tests.
	/// </summary>
	public List<int> Targets;

	/// <summary>
	/// The ability to use in some abilities, depending on the test.
	/// </summary>
	public NewCombatAbilitySpec.AbilityType Ability;

	/// <summary>
	/// The ID of the command some commands will target.
	/// </summary>
	public int CommandID;

	/// <summary>
	/// Activates the console logging.
	/// </summary>
	public bool ConsoleLogActive;

	/// <summary>
	/// In some tests, the test will be advanced by keyboard input.
	/// </summary>
	public bool KeyboardControl;

	/// <summary>
	/// The modifier to use on the log modifiers by type debug function.
	/// </summary>
	public NewCombatModifier.ModifierType2 Modifier;

	/// <summary>
	/// A Unity inspector button to advance the combat phase.
	/// </summary>
	[Button("Advance Phase", "AdvancePhase", true)]
	public bool AdvancePhaseButton;

	/// <summary>
	/// A Unity inspector button to resolve the next effect in the list.
	/// </summary>
	[Button("Resolve Next Effect", "ResolveNextEffect", true)]
	public bool ResolveNextEffectButton;

	/// <summary>
	/// A Unity inspector button to add an ability to the target(s).
	/// </summary>
	[Button("Add Ability", "AddAbility", true)]
	public bool AddAbilityButton;

	/// <summary>
	/// The test listener
	/// </summary>
	NewCombatTestListener Listener;

	/// <summary>
	/// Awake this instance, called by Unity when the instance is loaded.
	/// </summary>
	void Awake()
	{
		// The listener keeps a reference back to this component so it can read ConsoleLogActive at
		// the moment of each callback.
		Listener = new NewCombatTestListener(this);

		// The listener is registered in Awake, so Manager must already be assigned in the
		// inspector before the component loads, or this throws.
		Manager.RegisterToListeners(Listener, 1);
	}

	/// <summary>
	/// Resolves the next command in the command queue.
	/// </summary>
	[ContextMenu("Resolve Next Command")]
	void ResolveNextCommand()
	{
		Manager.ResolveNextCommand();
	}

	/// <summary>
	/// Adds the targets to the command selected targets.
	/// </summary>
	[ContextMenu("Add Targets To Command")]
	void AddTargetsToCommand()
	{
		// The effect's target slot carries the command ID, not an actor ID; the actor IDs to add
		// travel in Parameters.
		NewCombatEffect addTargetsEffect = new NewCombatEffect(NewCombatEffectSpec.EffectType2.AddTargetsToCommandAndResolve);
		addTargetsEffect.IDTargets.Add(CommandID);
		addTargetsEffect.Parameters.AddRange(Targets);
		Manager.AddEffect(addTargetsEffect);
	}


	/// <summary>
	/// Resolves the next effect in the effect queue
	/// </summary>
	[ContextMenu("Resolve Next Effect")]
	void ResolveNextEffect()
	{
		// The effect is started and ended back to back, so one call resolves it fully within the
		// same frame; calling only the first would leave it mid-resolution.
		Manager.StartResolvingNextEffect();
		Manager.EndResolvingNextEffect();
	}

	/// <summary>
	/// Advances the combat phase.
	/// </summary>
	[ContextMenu("Advance Phase")]
	void AdvancePhase()
	{
		Manager.AdvanceCombatPhase();
	}

	/// <summary>
	/// Adds the ability to the target actor
	/// </summary>
	[ContextMenu("Add Ability to Targets")]
	void AddAbility()
	{
		// Each target receives the ability with an empty parameter list; an empty Targets list
		// adds nothing.
		Targets.ForEach(t => Manager.AddAbility(Ability, t, new List<int>()));
	}

	/// <summary>
	/// Shows the commands of player SIDE_ONE actors that have no targets yet.
	/// </summary>
	[ContextMenu("Show Commands Available to Player")]
	void ShowCommands()
	{
		// First throws if a command's issuer ID has no matching actor, so every queued command is
		// assumed to have a live issuer in Manager.Actors.
		List<NewCombatCommandSpec.CommandType> commandsAvailable = Manager.Commands.Where(c => Manager.Actors.First(a => a.ID == c.IDIssuer).Side == NewCombatManager.CombatSide.Player
			&& c.IDTargets.Count == 0).Select(c => c.CommandType).ToList();

		foreach(NewCombatCommandSpec.CommandType commandType in commandsAvailable)
		{
			Debug.Log("Command: " + commandType.ToString());
		}
	}

	/// <summary>
	/// Logs to the console all modifiers at a NewCombatSpecs that will be affected by the modifier type set in NewCombatTest.
	/// </summary>
	[ContextMenu("Print All Modifiers Of Type")]
	void LogAllModifiersOfType()
	{
		// Each spec list is scanned separately and logs only the type name, so a spec carrying the
		// modifier several times still prints once per list.
		Specs.AbilitySpecs.Where(a => a.BasicModifiers.FirstOrDefault(m => m.Modifier2 == Modifier) != null).ToList().ForEach(a => Debug.Log(a.Ability.ToString()));
		Specs.CommandSpecs.Where(c => c.BasicModifiers.FirstOrDefault(m => m.Modifier2 == Modifier) != null).ToList().ForEach(c => Debug.Log(c.Command.ToString()));
		Specs.ActorSpecs.Where(a => a.BasicModifiers.FirstOrDefault(m => m.Modifier2 == Modifier) != null).ToList().ForEach(a => Debug.Log(a.Actor.ToString()));
		Specs.ConditionSpecs.Where(c => c.Modifiers.FirstOrDefault(m => m.Modifier2 == Modifier) != null).ToList().ForEach(c => Debug.Log(c.Condition.ToString()));
		// Status specs wrap their modifiers one level deeper, so the type is read through the
		// Modifier member rather than directly.
		Specs.StatusSpecs.Where(s => s.BaseModifiers.FirstOrDefault(m=> m.Modifier.Modifier2 == Modifier) != null).ToList().ForEach(s => Debug.Log(s.Status.ToString()));
	}

	/// <summary>
	/// Update this instance, called at each frame.
	/// </summary>
	void Update()
	{
		if (KeyboardControl)
		{
			// The else-if chain handles at most one key per frame, with C taking priority over E
			// and E over T.
			if(Input.GetKeyDown(KeyCode.C))
			{
				ResolveNextCommand();
			}
			else if (Input.GetKeyDown(KeyCode.E))
			{
				ResolveNextEffect();
			}
			else if (Input.GetKeyDown(KeyCode.T))
			{
				AdvancePhase();
			}
		}
	}
}
