/*
 * Runs a turn-based combat as a state machine: Result tracks whether the fight is in deployment,
 * running or over, and each turn cycles through five phases while the attacking side alternates.
 * SwitchPhase advances the phase and then invokes the PhaseTransitionCallback registered for the
 * new phase. The OnSwitchTo methods do each phase's work: planning, AI thinking, dice rolls,
 * command execution, status effects, deaths and the end check. Command and status rules are not
 * coded here. They are callbacks looked up in the level's CombatSpecs, which read their inputs
 * from, and write results to, shared handler objects that this class fills just before each call.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


public class CombatState : MonoBehaviour {
    /// <summary>
    /// Only Going lets phases advance and commands be offered; Deployment is the state Reset
    /// leaves, and the remaining values end the fight.
    /// </summary>
    public CombatResult Result;

    /// <summary>
    /// Counts completed full rounds: it rises only when the player becomes the attacking side
    /// again.
    /// </summary>
    public int Turn;
    public GamePhase CurrentPhase;
    public CombatSide AttackingSide;

    public CombatOutcomeCondition.VictoryType VictoryCondition;
    public int VictoryConditionParameter;
    public CombatRandomCondition.ConditionType RandomCondition;
    public List<CombatSpecialRuleSpec.SpecialRule> SpecialRules;

    public List<CombatActor> Actors;
    /// <summary>
    /// Actors queued here join Actors at the start of the next AttackPlan phase.
    /// </summary>
    public List<CombatActor> ActorsToAddAtEndTurn;
    public List<CombatActor> ActorsSubstitutes;
    /// <summary>
    /// Holds the commands planned for the current side-turn; they are rolled and executed in list
    /// order and cleared at the next AttackPlan.
    /// </summary>
    public List<Combat2Command> CurrentCommands;
    public List<CombatMemoryItem> MemoryItems;
    /// <summary>
    /// Looked up by TargetPhase each time a phase starts; the first entry matching the new phase is
    /// the only one invoked.
    /// </summary>
    public List<PhaseTransitionCallback> PhaseTransitionCallbacks;

    public CombatUtils CombatUtils;
    public CombatAI AI;

    /// <summary>
    /// Handlers are found in the scene on first Reset and cached; each is initialised once with
    /// CombatUtils.
    /// </summary>
    private CombatCommandHandler CommandHandler;
	private CombatActorStatusHandler StatusHandler;
	private CombatOutcomeHandler OutcomeHandler;
	private CombatSpecialRuleHandler SpecialRuleHandler;

    private CombatSpecs Specs;
    
    public enum CombatResult {
        Going,
        Win,
        Escape,
        Fail,
        Lose,
        Deployment,
        PostCombat
    }

    public enum CombatSide {
        Player,
        Enemy
    }

    /// <summary>
    /// SwitchPhase and UndoPhase step through these by integer value and wrap at the ends, so the
    /// declaration order is the phase order.
    /// </summary>
    public enum GamePhase {
        AttackPlan,
        DefensePlan,
        CombatRoll,
        Result,
        EndTurn
    }

    /// <summary>
    /// Prepares a new fight in Deployment state with default conditions. It must run before any
    /// other call, because it loads Specs and locates the handlers the other methods depend on.
    /// </summary>
    public void Reset() {
        Result = CombatResult.Deployment;

        Turn = 0;
        CurrentPhase = GamePhase.AttackPlan;
        AttackingSide = CombatSide.Player;
        VictoryCondition = CombatOutcomeCondition.VictoryType.DefeatAll;
        VictoryConditionParameter = 0;
        RandomCondition = CombatRandomCondition.ConditionType.CalmWaters;
        Actors.Clear();
        ActorsToAddAtEndTurn.Clear();
        CurrentCommands.Clear();
        MemoryItems.Clear();

        // Specs is reloaded on every Reset, so a new level's specs take effect, while the handlers
        // are only located when still null.
        Specs = LevelManager.Instance.CombatSpecs;
        if (CommandHandler == null) {
			CommandHandler = UnityEngine.Object.FindObjectOfType<CombatCommandHandler>();
			CommandHandler.Init(CombatUtils);
		}
		if (StatusHandler == null) {
			StatusHandler = UnityEngine.Object.FindObjectOfType<CombatActorStatusHandler>();
			StatusHandler.Init(CombatUtils);
		}
		if (OutcomeHandler == null) {
			OutcomeHandler = UnityEngine.Object.FindObjectOfType<CombatOutcomeHandler>();
			OutcomeHandler.Init(CombatUtils);
		}
		if (SpecialRuleHandler == null) {
			SpecialRuleHandler = UnityEngine.Object.FindObjectOfType<CombatSpecialRuleHandler>();
			SpecialRuleHandler.Init(CombatUtils);
		}
    }

    private void PhaseSwitchCallback() {
		// A missing callback is only logged, so the phase still changes but none of that phase's
		// work runs.
		PhaseTransitionCallback item = PhaseTransitionCallbacks.FirstOrDefault((PhaseTransitionCallback c) => c.TargetPhase == CurrentPhase);
		if (item != null) {
			item.Callback.Invoke();
		} else {
			Debug.LogError("Unable to find switch phase callback for " + CurrentPhase.ToString());
		}
	}

    /// <summary>
    /// Blocks leaving a planning phase while any player actor with a card could still take an
    /// attack (when the player attacks) or a dodge (when the enemy attacks) but has not yet been
    /// given one. Every other phase or result returns true.
    /// </summary>
    public bool CanSwitchPhase() {
        if (Result == CombatResult.Going) {
			List<CombatActor> actorsWithCard = CombatUtils.GetActorsWithCard(CombatSide.Player);
			if (AttackingSide == CombatSide.Player && CurrentPhase == GamePhase.AttackPlan) {
				using (List<CombatActor>.Enumerator enumerator = actorsWithCard.GetEnumerator()) {
					CombatActor curActor;
					while (enumerator.MoveNext()) {
						curActor = enumerator.Current;
						// An actor passes if it already has an attack command in CurrentCommands,
						// or if none of its available commands is an attack.
						if (CurrentCommands.FirstOrDefault((Combat2Command c) => CombatCommandSpec.IsAttackCommand(c.Command) && c.IDIssuer == curActor.ID) == null && GetCommandsAvailable(curActor).Count((CombatCommandSpec.CommandType c) => CombatCommandSpec.IsAttackCommand(c)) > 0) {
							return false;
						}
					}
				}
			} else if (AttackingSide == CombatSide.Enemy && CurrentPhase == GamePhase.DefensePlan) {
				using (List<CombatActor>.Enumerator enumerator2 = actorsWithCard.GetEnumerator()) {
					CombatActor curActor;
					while (enumerator2.MoveNext()) {
						curActor = enumerator2.Current;
						if (CurrentCommands.FirstOrDefault((Combat2Command c) => CombatCommandSpec.IsDodgeCommand(c.Command) && c.IDIssuer == curActor.ID) == null && GetCommandsAvailable(curActor).Count((CombatCommandSpec.CommandType c) => CombatCommandSpec.IsDodgeCommand(c)) > 0) {
							return false;
						}
					}
				}
			}
		}
		return true;
    }

    /// <summary>
    /// The first call after Reset only starts the fight at turn 0, player attacking, in AttackPlan,
    /// without running any phase callback. Once the fight has ended, calls do nothing.
    /// </summary>
    public void SwitchPhase() {
        if (Result == CombatResult.Deployment) {
			Result = CombatResult.Going;
			Turn = 0;
			CurrentPhase = GamePhase.AttackPlan;
			AttackingSide = CombatSide.Player;
			return;
		}
		if (Result != CombatResult.Going) {
			return;
		}

        var phases = (GamePhase[])Enum.GetValues(typeof(GamePhase));
		int phase = (int)CurrentPhase + 1;
		bool turnEnd = false;
		// Wrapping past EndTurn starts a new side-turn. Example: turn 0, player attacking, EndTurn
		// goes to AttackPlan with the enemy attacking and turn still 0. The enemy's EndTurn then
		// goes to turn 1 with the player attacking.
		if (phase == phases.Length) {
			phase = 0;
			turnEnd = true;
		}
		if (turnEnd) {
			AttackingSide = ((AttackingSide != CombatSide.Player) ? CombatSide.Player : CombatSide.Enemy);
			if (AttackingSide == CombatSide.Player) {
				Turn++;
			}
		}

		// Each active special rule's end-phase callback runs after the side and turn have changed
		// but before CurrentPhase does, so it still sees the phase being left. First throws if a
		// rule has no spec.
		foreach (CombatSpecialRuleSpec.SpecialRule curRule in SpecialRules) {
			CombatSpecialRuleSpec combatSpecialRuleSpec = Specs.SpecialRuleSpecs.First((CombatSpecialRuleSpec s) => s.Rule == curRule);
			combatSpecialRuleSpec.EndPhaseCallback.Invoke();
		}

		CurrentPhase = (GamePhase)phase;
		PhaseSwitchCallback();
    }

    /// <summary>
    /// Steps one phase back without invoking any callback, so effects already applied by the phase
    /// being undone stay in place.
    /// </summary>
    public void UndoPhase()
    {
        if (Result == CombatResult.Deployment)
        {
            return;
        }
        var phases = (GamePhase[])Enum.GetValues(typeof(GamePhase));
        int phase = (int)CurrentPhase - 1;
        bool turnBack = false;
        if (phase == -1)
        {
            phase = phases.Length - 1;
            turnBack = true;
        }
        if (turnBack)
        {
            AttackingSide = ((AttackingSide != CombatSide.Player) ? CombatSide.Player : CombatSide.Enemy);
            if (AttackingSide == CombatSide.Enemy)
            {
                Turn--;
            }
        }
        // Undoing from turn 0, player attacking, AttackPlan flips to the enemy and drops Turn to
        // -1. That returns the fight to Deployment at turn 0 and leaves CurrentPhase unchanged.
        if (Turn == -1)
        {
            Result = CombatResult.Deployment;
            Turn = 0;
            return;
        }

        CurrentPhase = (GamePhase)phase;
    }

    /// <summary>
    /// The availability rule is a spec callback. The issuer and an empty target list are passed
    /// through CommandHandler.SetParams, and the answer is read back from
    /// CommandHandler.out_Result, so these calls must not interleave.
    /// </summary>
    public bool IsCommandAvailable(CombatCommandSpec.CommandType command, CombatActor issuer) {
		if (Result != CombatResult.Going) {
			return false;
		}
		CombatCommandSpec combatCommandSpec = Specs.CommandSpecs.FirstOrDefault((CombatCommandSpec s) => s.Command == command);
		if (combatCommandSpec == null) {
			return false;
		}
		CommandHandler.SetParams(issuer, new List<CombatActor>(), command, null);
		combatCommandSpec.IsAvailableCallback.Invoke();
		return CommandHandler.out_Result;
	}

    /// <summary>
    /// Checks availability first, then lets the spec's CanAssignCallback judge the given targets
    /// through the same handler hand-off. A null target list is refused before the callback runs.
    /// </summary>
    public bool CanAssignCommand(CombatCommandSpec.CommandType command, CombatActor issuer, List<CombatActor> targets) {
        if (!IsCommandAvailable(command, issuer)) {
			return false;
		}

		CombatCommandSpec combatCommandSpec = Specs.CommandSpecs.FirstOrDefault((CombatCommandSpec s) => s.Command == command);
		if (combatCommandSpec == null) {
			return false;
		}

		if (targets == null) {
			return false;
		}
		CommandHandler.SetParams(issuer, targets, command, null);
		combatCommandSpec.CanAssignCallback.Invoke();
		return CommandHandler.out_Result;
    }

    public bool CanAssignCommand(CombatCommandSpec.CommandType command, CombatActor issuer, CombatActor target) {
		if (target == null) {
			return false;
		}
        var list = new List<CombatActor>();
        list.Add(target);
		return CanAssignCommand(command, issuer, list);
	}

	/// <summary>
	/// Unknown target IDs become null entries in the list, while an unknown issuer ID makes First
	/// throw.
	/// </summary>
	public bool CanAssignCommand(Combat2Command command) {
		if (command == null) {
			return false;
		}
		var list = new List<CombatActor>();
		foreach (int id2 in command.IDTargets) {
			int id = id2;
			CombatActor item2 = Actors.FirstOrDefault((CombatActor a) => a.ID == id);
			list.Add(item2);
		}
		return CanAssignCommand(command.Command, Actors.First((CombatActor a) => a.ID == command.IDIssuer), list);
	}

    public bool AssignCommand(CombatCommandSpec.CommandType command, CombatActor issuer, CombatActor target) {
        if (target == null) {
			return false;
		}
		var list = new List<CombatActor>();
		list.Add(target);
		return AssignCommand(command, issuer, list);
	}

    /// <summary>
    /// Returns true once the AssignCallback has run; whatever the assignment changes is done by
    /// that callback, since this class never adds to CurrentCommands itself.
    /// </summary>
    public bool AssignCommand(CombatCommandSpec.CommandType command, CombatActor issuer, List<CombatActor> targets) {
        if (!CanAssignCommand(command, issuer, targets)) {
			return false;
		}
		CombatCommandSpec combatCommandSpec = Specs.CommandSpecs.FirstOrDefault((CombatCommandSpec s) => s.Command == command);
		if (combatCommandSpec == null) {
			return false;
		}
		if (targets == null) {
			return false;
		}
		CommandHandler.SetParams(issuer, targets, command, null);
		combatCommandSpec.AssignCallback.Invoke();
		return true;
    }

    public bool AssignCommand(Combat2Command command) {
		if (command == null) {
			return false;
		}
		var list = new List<CombatActor>();
		foreach (int id2 in command.IDTargets) {
			int id = id2;
			CombatActor item2 = Actors.FirstOrDefault((CombatActor a) => a.ID == id);
			list.Add(item2);
		}
		return AssignCommand(command.Command, Actors.First((CombatActor a) => a.ID == command.IDIssuer), list);
	}

	public bool ClearCommand(CombatActor issuer) {
		// Removes every command the issuer has, and returns whether there was at least one.
		int num = CurrentCommands.RemoveAll((Combat2Command c) => c.IDIssuer == issuer.ID);
		return num > 0;
	}

    /// <summary>
    /// Closes the gap in the slot's stacking order before removal. Example: ZOrders 0, 1 and 2,
    /// cancelling 1, leaves the other two at 0 and 1.
    /// </summary>
    public bool CancelCommand(Combat2Command command) {
        List<Combat2Command> commandsOnTheSameSlot = CombatUtils.GetCommandsOnTheSameSlot(command);
		foreach (Combat2Command item in commandsOnTheSameSlot) {
			if (item == command) {
				continue;
			}
			if (item.ZOrder > command.ZOrder) {
				item.ZOrder--;
			}
		}
		return CurrentCommands.Remove(command);
    }

    public bool AssignCommand(string comm, int idIssuer, int idTarget) {
        var list = new List<int>();
		list.Add(idTarget);
		return AssignCommand(comm, idIssuer, list);
    }

    /// <summary>
    /// Entry point for text commands. The name is parsed with ParsePartialEnum, and a failed parse
    /// or an unknown issuer returns false instead of throwing.
    /// </summary>
    public bool AssignCommand(string comm, int idIssuer, List<int> idTargets) {
		CombatCommandSpec.CommandType command = CombatCommandSpec.CommandType.AttackCreature;
		if (!Utils.ParsePartialEnum<CombatCommandSpec.CommandType>(comm, out command)) {
			return false;
		}
		CombatActor combatActor = Actors.FirstOrDefault((CombatActor a) => a.ID == idIssuer);
		if (combatActor == null) {
			return false;
		}
		var list = new List<CombatActor>();
		foreach (int id2 in idTargets) {
			int id = id2;
			CombatActor item = Actors.FirstOrDefault((CombatActor a) => a.ID == id);
			list.Add(item);
		}
		return AssignCommand(command, combatActor, list);
	}

	/// <summary>
	/// Each record is stamped with the current Turn so later logic can tell when the action
	/// happened.
	/// </summary>
	public void AddMemoryItem(CombatMemoryItem.ActionType action, int idIssuer, int idTarget) {
		CombatMemoryItem combatMemoryItem = new CombatMemoryItem();
		combatMemoryItem.Action = action;
		combatMemoryItem.IDIssuer = idIssuer;
		combatMemoryItem.IDTarget = idTarget;
		combatMemoryItem.Turn = Turn;
		MemoryItems.Add(combatMemoryItem);
	}

    /// <summary>
    /// Tests every CommandType value against IsCommandAvailable, so the list is empty whenever the
    /// fight is not Going. Attack commands come first; OrderBy is stable, so enum order is kept
    /// within each group.
    /// </summary>
    public List<CombatCommandSpec.CommandType> GetCommandsAvailable(CombatActor issuer) {
        var array = (CombatCommandSpec.CommandType[])Enum.GetValues(typeof(CombatCommandSpec.CommandType));
		List<CombatCommandSpec.CommandType> list = (from c in array
													where IsCommandAvailable(c, issuer)
													select c).ToList();
		return (from c in list
				orderby (CombatCommandSpec.IsAttackCommand(c) ? 0 : 1)
				select c).ToList();
    }

    /// <summary>
    /// Execution and rolling pass the Combat2Command itself, with no issuer and no targets, so the
    /// callback works from the command's own data.
    /// </summary>
    private void ExecuteCommand(Combat2Command command) {
		CombatCommandSpec combatCommandSpec = Specs.CommandSpecs.FirstOrDefault((CombatCommandSpec s) => s.Command == command.Command);
		if (combatCommandSpec == null) {
			return;
		}
		CommandHandler.SetParams(null, new List<CombatActor>(), command.Command, command);
		combatCommandSpec.OnExecuteCallback.Invoke();
	}

    private void DoCombatRoll(Combat2Command command) {
		CombatCommandSpec combatCommandSpec = Specs.CommandSpecs.FirstOrDefault((CombatCommandSpec s) => s.Command == command.Command);
		if (combatCommandSpec == null) {
			return;
		}
		CommandHandler.SetParams(null, new List<CombatActor>(), command.Command, command);
		combatCommandSpec.OnCombatRollCallback.Invoke();
	}

    private void ApplyEffects() {
		// For each status with a spec, the status handler gets the issuing actor (null if that ID
		// is no longer in Actors), the affected actor, the parameter and the start turn.
		foreach (CombatActor actor in Actors) {
			var list = new List<CombatActiveStatus>();
			foreach (CombatActiveStatus curStatus in actor.ActiveStatuses) {
				CombatActorStatus combatActorStatus = Specs.StatusSpecs.FirstOrDefault((CombatActorStatus s) => s.Status == curStatus.Status);
				if (combatActorStatus != null) {
					StatusHandler.SetParams(Actors.FirstOrDefault((CombatActor a) => a.ID == curStatus.IDIssuer), actor, curStatus.Parameter, curStatus.Turn);
					combatActorStatus.ApplyStatusCallback.Invoke();
					if (combatActorStatus.RemoveOnApplication && StatusHandler.out_Applied) {
						list.Add(curStatus);
					}
				}
			}
			// Removals are collected and done after the loop, because removing from ActiveStatuses
			// while enumerating it would throw.
			actor.ActiveStatuses.RemoveAll((CombatActiveStatus s) => list.Contains(s));
		}
	}

    /// <summary>
    /// Handles every non-boat actor at 0 HP or less. An actor not saved by a near-death roll or a
    /// revival loses all statuses and receives Dead.
    /// </summary>
    private void CheckForDeath() {
		var list = new List<CombatActor>();
		foreach (CombatActor actor in Actors) {
			if (CombatActorSpec.IsBoat(actor.Actor) || actor.HP > 0) {
				continue;
			}
			bool flag = false;
			// Near-death saves apply only to crew off the deck whose parent is a whaleboat. Each
			// crewmate on that boat with NearDeathExperience and an available special side rolls,
			// and the listed special result sets HP to 1.
			if (CombatActorSpec.IsCrewMember(actor.Actor) && actor.Position != CombatActorSpec.CombatPosition.Deck) {
				CombatActor parent = Actors.FirstOrDefault((CombatActor a) => a.ID == actor.IDParentActor);
				if (parent != null && CombatActorSpec.IsWhaleboat(parent.Actor)) {
					List<CombatActor> list2 = (from a in Actors
											   where a.IDParentActor == parent.ID && a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.NearDeathExperience)
											   select a).ToList();
					foreach (CombatActor item in list2) {
						if (CombatUtils.IsSpecialDiceSideAvailable(item)) {
							CombatAttackDiceFace faceRoll = item.AttackDice.Roll();
							if (faceRoll.Face == CombatAttackDice.FaceType.Special && faceRoll.Value == 62) {
								flag = true;
								actor.HP = 1;
							}
						}
					}
				}
			}
			// Revival uses the first BackToLife holder among targettable men on the same
			// whaleboat, excluding the dying actor and any holder already used in this pass, so
			// one holder revives at most one actor per call.
			List<CombatActor> list3 = (from a in CombatUtils.GetTargettableMenOnSameWhaleboat(actor)
									   where a.ActiveAbilities.Contains(CombatAbilitySpec.AbilityType.BackToLife)
									   select a).ToList();
			list3.RemoveAll((CombatActor a) => a == actor || list.Contains(a));
			CombatActor combatActor = list3.FirstOrDefault();
			if (combatActor != null) {
				list.Add(combatActor);
                flag = true;
				// Revival health is a share of the actor's maximum health, for crew and enemies alike.
				// Example: a maximum of 10 with multiplier 0.5 gives 5 HP.
				actor.HP = Mathf.RoundToInt(CombatUtils.GetMaxHealth(actor) * Specs.BackToLifeHealthMultiplier);
			}
			if (!flag) {
				actor.ActiveStatuses.Clear();
				actor.AddStatus(CombatActorStatus.ActorStatusType.Dead, -1, -1, Turn);
			}
		}
	}

    /// <summary>
    /// Runs at EndTurn. Man-at-sea damage and expiry happen only when the enemy is the attacking
    /// side, that is, once per full round.
    /// </summary>
    private void RefreshStatuses() {
        foreach (CombatActor actor in Actors) {
			if (AttackingSide == CombatSide.Enemy) {
				CombatActiveStatus combatActiveStatus = actor.ActiveStatuses.FirstOrDefault((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.ManAtSea);
				if (combatActiveStatus != null) {
					if (CombatUtils.GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.DamageOnFallingInSea) {
						actor.HP -= Specs.ColdWatersDamage;
					}
					// The status stays while Turn is at or below its stored turn, so the capsize
					// step below, which sets Turn + 1, keeps crew in the water for another round.
					if (Turn > combatActiveStatus.Turn) {
						actor.ActiveStatuses.RemoveAll((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.ManAtSea);
					}
				}
			}
		}

        // Deaths are checked after the cold-water damage, so that damage can kill in the same end
        // phase.
        CheckForDeath();
        foreach (CombatActor actor in Actors) {
			if (CombatActorSpec.IsWhaleboat(actor.Actor)) {
				// A whaleboat that has escaped, or has no living crew, stops holding anything:
				// every Fastened and Bleeding status it issued is removed from all actors.
				if (actor.Position == CombatActorSpec.CombatPosition.Escaped || Actors.Count((CombatActor a) => a.IDParentActor == actor.ID && a.ActiveStatuses.Count((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0) == 0) {
					Actors.ForEach(delegate(CombatActor a) {
						a.ActiveStatuses.RemoveAll((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Fastened && s.IDIssuer == actor.ID);
					});
					Actors.ForEach(delegate(CombatActor a) {
						a.ActiveStatuses.RemoveAll((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Bleeding && s.IDIssuer == actor.ID);
					});
				}
				if (AttackingSide == CombatSide.Enemy && actor.ActiveStatuses.Count((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Capsized) > 0) {
					List<CombatActor> list = Actors.Where((CombatActor a) => a.IDParentActor == actor.ID).ToList();
					foreach (CombatActor item in list) {
						CombatActiveStatus combatActiveStatus2 = item.ActiveStatuses.FirstOrDefault((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.ManAtSea);
						if (combatActiveStatus2 != null) {
							combatActiveStatus2.Turn = Turn + 1;
						}
					}
				}
			} else if (CombatActorSpec.IsCrewMember(actor.Actor) && AttackingSide == CombatSide.Enemy) {
				// Covering lasts until the enemy's end phase and is then cleared from crew
				// members.
				actor.ActiveStatuses.RemoveAll((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Covering);
			}
		}
    }


    /// <summary>
    /// True when no player actor other than a boat is both alive and still present, which also
    /// holds when all of them are dead.
    /// </summary>
    private bool IsPlayerEscaped()
    {
        return Actors.Count((CombatActor a) => a.Side == CombatSide.Player && !CombatActorSpec.IsBoat(a.Actor) && a.ActiveStatuses.Count((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && a.Position != CombatActorSpec.CombatPosition.Escaped) == 0;
    }

    /// <summary>
    /// Checks in priority order: captain death loses, then the victory type's win callback, then
    /// its fail callback, then escape. If none match, Result stays Going.
    /// </summary>
    private void CheckEnd() {
		if (CombatUtils.IsCaptainDead()) {
			Result = CombatResult.Lose;
			return;
		}
		CombatOutcomeCondition combatOutcomeCondition = Specs.OutcomeSpecs.FirstOrDefault((CombatOutcomeCondition s) => s.Victory == VictoryCondition);
		if (combatOutcomeCondition != null) {
			// The flag is cleared only before the win check; reaching the fail check means it is
			// still false, so the fail callback alone decides it.
			OutcomeHandler.out_Result = false;
			combatOutcomeCondition.WinConditionCallback.Invoke();
			if (OutcomeHandler.out_Result) {
				Result = CombatResult.Win;
				return;
			}
			combatOutcomeCondition.FailConditionCallback.Invoke();
			if (OutcomeHandler.out_Result) {
				Result = CombatResult.Fail;
				return;
			}
		}
		if (IsPlayerEscaped()) {
			Result = CombatResult.Escape;
		}
    }

    private void CheckForNewActors() {
        Actors.AddRange(ActorsToAddAtEndTurn);
		ActorsToAddAtEndTurn.Clear();
    }

    private void CheckForLightning() {
        // Lightning can only strike from turn 1 on, when the player attacks, under the lightning
        // condition, and with probability Specs.LightningChance. It hits one random living,
        // present non-boat actor of either side.
        if (Turn > 0 && AttackingSide == CombatSide.Player && CombatUtils.GetRandomConditionEffect() == CombatRandomCondition.ConditionEffectType.LightningChance && UnityEngine.Random.value < Specs.LightningChance) {
			List<CombatActor> list = (from a in Actors
									  where !CombatActorSpec.IsBoat(a.Actor) && a.ActiveStatuses.Count((CombatActiveStatus s) => s.Status == CombatActorStatus.ActorStatusType.Dead) == 0 && a.Position != CombatActorSpec.CombatPosition.Escaped
									  select a).ToList();
			CombatActor randomListElement = Utils.GetRandomListElement(list);
			randomListElement.HP -= Specs.LightningDamage;
			// Deaths are checked at once so a lightning kill is settled before planning starts.
			CheckForDeath();
		}
    }

    /// <summary>
    /// Starts each side-turn: old commands are dropped, queued actors join, lightning may strike,
    /// and the AI plans its attack when the enemy attacks.
    /// </summary>
    public void OnSwitchToAttackPlan() {
        CurrentCommands.Clear();
		CheckForNewActors();
		CheckForLightning();
		if (AttackingSide == CombatSide.Enemy) {
			AI.Think();
		}
    }

    /// <summary>
    /// The AI plans its defence only when the player is attacking; in the enemy's turn its planning
    /// already happened in AttackPlan.
    /// </summary>
    public void OnSwitchToDefensePlan() {
        if (AttackingSide == CombatSide.Player) {
			AI.Think();
		}
    }

    /// <summary>
    /// Rolls happen for all commands before any is executed in the Result phase, so execution can
    /// use every roll.
    /// </summary>
    public void OnSwitchToCombatRoll() {
        CurrentCommands.ForEach(delegate(Combat2Command c) {
			DoCombatRoll(c);
		});
    }

    public void OnSwitchToResult() {
        CurrentCommands.ForEach(delegate(Combat2Command c) {
			ExecuteCommand(c);
		});
    }

    /// <summary>
    /// Statuses apply before they are refreshed, and the end check comes last so it sees this
    /// turn's deaths and escapes.
    /// </summary>
    public void OnSwitchToEndTurn() {
        ApplyEffects();
		RefreshStatuses();
		CheckEnd();
    }
}
