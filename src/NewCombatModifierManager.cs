using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NewCombatModifierManager : MonoBehaviour
{
    /// <summary>
    /// Live combat state read by these queries: actors, statuses, commands, transient modifiers,
    /// history, the turn counter and the random condition.
    /// </summary>
    public NewCombatManager Manager;
    public NewCombatUtils CombatUtils;
    /// <summary>
    /// Supplies the command and condition spec tables; lookups with First throw
    /// InvalidOperationException when a command type has no spec.
    /// </summary>
    public NewCombatSpecs Specs;

    /// <summary>
    /// When true, GetAllModifiers returns AllModifiers without rebuilding. Being public, it can
    /// also be set to false from outside to force the next call to rebuild.
    /// </summary>
    public bool CacheValid = false;
    /// <summary>
    /// Cached result of GetAllModifiers. Every caller gets this same list instance, so a caller
    /// that adds to or removes from it changes what every later query sees until the next rebuild.
    /// </summary>
    List<NewCombatModifier> AllModifiers;

    /// <summary>
    /// Defers to CombatUtils.IsExpired with the modifier's start and expiry turns. GetAllModifiers
    /// does not apply this check, so the cached list holds expired modifiers too.
    /// </summary>
    public bool IsModifierExpired(NewCombatModifier modifier)
    {
        return CombatUtils.IsExpired(modifier.TurnStarted, modifier.TurnExpires);
    }

    /// <summary>
    /// Empties the list in place, so any list a caller got earlier from GetAllModifiers becomes
    /// empty as well, then marks the cache invalid so the next GetAllModifiers builds a fresh list.
    /// </summary>
    public void ClearModifiers()
    {
        // AllModifiers is null until GetAllModifiers has run once.
        if (AllModifiers != null)
        {
            AllModifiers.Clear();
        }
        CacheValid = false;
    }
    
    /// <summary>
    /// Finds the owner by IDOwner and asks the Manager for the actors its Target selector reaches
    /// from that owner. If no actor has that ID, the owner is null and is passed on as it is. Most
    /// checks below test whether a given actor's ID appears in this list.
    /// </summary>
    public List<NewCombatActor> GetModifierTargets(NewCombatModifier modifier)
    {
        // The actor list is searched again on every call, and most queries call this once for each
        // matching modifier.
        NewCombatActor modifierOwner = Manager.Actors.FirstOrDefault(a => a.ID == modifier.IDOwner);
        
        // The result depends on the owner: the same Target selector reaches different actors for
        // owners on different sides.
        return Manager.GetPossibleTargets(modifierOwner, modifier.Target, false);
    }

    /// <summary>
    /// Gathers the modifiers in a fixed order, and the order matters. The random-condition check
    /// sees only status, transient and instant-command modifiers, so a DisableRandomConditionCards
    /// modifier that comes from an ability or an actor has no effect here. Each ability is checked
    /// against the list as built so far. Example: if actor A comes before B in Manager.Actors and B
    /// carries an AbilitiesDisabledCategory modifier, A's abilities are already added by the time
    /// B's modifier is collected, while abilities of actors after B are tested against it.
    /// </summary>
    public List<NewCombatModifier> GetAllModifiers()
    {
        if (!CacheValid)
        {
            // A rebuild makes a new list, so references returned before the rebuild keep their old
            // contents.
            AllModifiers = new List<NewCombatModifier>();

            // Status modifiers.
            foreach (NewCombatStatus status in Manager.Statuses)
            {
                AllModifiers.AddRange(status.Modifiers);
            }


            // Transient modifiers
            AllModifiers.AddRange(Manager.TransientModifiers.Select(m => m.Modifier));

            // Command modifiers processing.
            foreach (NewCombatCommand command in Manager.Commands)
            {
                NewCombatCommand curCommand = command;
                // The lambda runs at once inside First, so it reads the current command. A command
                // type missing from CommandSpecs throws here.
                NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(s => s.Command == curCommand.CommandType);

                // If this is an instant command, its specific effects are active only in the resolving phase.
                if (cmdSpec.Category == NewCombatCommandCategorySpec.CommandCategory.Instant 
                    && curCommand.Phase == NewCombatManager.CombatPhase.Resolving)
                {
                    // Commands of other categories never contribute modifiers here. Instant ones
                    // contribute only while their own Phase is Resolving.
                    AllModifiers.AddRange(curCommand.Modifiers);
                }
            }

            // Some encounter conditions may say "Disable random condition card".
            if (!AreRandomConditionCardsDisabledFromModifiers(AllModifiers))
            {
                // This is an active condition. Its modifiers may affect the resolving phase of this encounter.
                NewCombatConditionSpec cndSpec = Specs.ConditionSpecs.FirstOrDefault(c => c.Condition == Manager.RandomCondition);
                // FirstOrDefault returns null when no spec matches Manager.RandomCondition, and
                // then no condition modifiers are added.
                if (cndSpec != null)
                {
                    AllModifiers.AddRange(cndSpec.Modifiers);
                }
            }
            
            // This is an active passive ability. Its modifiers may affect the resolving phase of this encounter.
            foreach (NewCombatActor a in Manager.Actors)
            {
                // Dead actors don't have any ability modifier.
                if (!Manager.HasStatus(NewCombatStatusSpec.StatusType.Dead, a.ID))
                {
                    // Only actors without the Dead status reach this loop. The actor's own
                    // Modifiers below are added whatever its status.
                    foreach (NewCombatAbility ability in a.ActiveAbilities)
                    {
                        // Abilities disabled by a category modifier are left out entirely, which
                        // also removes their own modifiers from the list.
                        if (!IsAbilityDisabledFromModifiers(ability, AllModifiers))
                        {
                            AllModifiers.AddRange(ability.Modifiers);
                        }
                    }
                }

                // Actor modifiers.
                AllModifiers.AddRange(a.Modifiers);
            }


            // Set only after the whole build, so a throw part way through leaves the cache invalid
            // and the next call starts over.
            CacheValid = true;
        }

        return AllModifiers;
    }

    /// <summary>
    /// Filters on the modifier's Modifier type through NewCombatModifier.IsAffectingAttack, not on
    /// Modifier2, and returns a new list each time. IsAttackDodged and IsDamageZeroed search only
    /// this subset, so their modifiers must pass this filter and also match on Modifier2.
    /// </summary>
    public List<NewCombatModifier> GetModifiersAffectingAttacks()
    {
        return GetAllModifiers()
            .Where(m => NewCombatModifier.IsAffectingAttack(m.Modifier))
            .ToList();
    }

    /// <summary>
    /// True only when the command's spec is in the Attack category, the modifier's Modifier equals
    /// modType and the modifier has not expired. The spec lookup comes first, so an unknown command
    /// type throws even when the other tests would fail.
    /// </summary>
    bool IsModifierTypeAffectingAttack(NewCombatCommand command, NewCombatModifier modifier, NewCombatModifier.ModifierType modType)
    {
        NewCombatCommandSpec spec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);

        if ( spec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack )
        {
            return false;
        }
        
        if (modifier.Modifier != modType)
        {
            return false;
        }
        
        if (IsModifierExpired(modifier))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the actor category from Parameters[0] and reports true when the actor's ID is among
    /// actors of that category. The modifier's owner and Target are not consulted.
    /// </summary>
    bool CantActorCategoryAddCommandFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantAddCommandCategory)
        {
            return false;
        }

        // Modifier parameters valorize:
        // 0: the actor category that cannot add a command.
        
        List<NewCombatActor> selTargets = CombatUtils.GetActorsOfCategory((NewCombatActorSpec.ActorCategory)modifier.Parameters[0]);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);
        
        return selActor != null;
    }

    /// <summary>
    /// True when at least one modifier matches. An empty list gives false.
    /// </summary>
    public bool CantActorCategoryAddCommandFromModifiers( NewCombatActor actor, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => this.CantActorCategoryAddCommandFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// Unlike the category form, the blocked actors come from GetModifierTargets, so the owner and
    /// Target selector decide who is blocked.
    /// </summary>
    bool CantActorAddCommandFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantAddCommand)
        {
            return false;
        }

        // Modifier parameters valorize:
        // 0: the actor that cannot add a command.

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    public bool CantActorAddCommandFromModifiers( NewCombatActor actor, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => this.CantActorAddCommandFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// Either form alone blocks the actor. The second GetAllModifiers call returns the cached list
    /// without rebuilding.
    /// </summary>
    public bool CantActorAddCommand( NewCombatActor actor )
    {
        return
            this.CantActorCategoryAddCommandFromModifiers( actor, this.GetAllModifiers() )
            || this.CantActorAddCommandFromModifiers( actor, this.GetAllModifiers() );
    }

    /// <summary>
    /// The modifier applies only when the acting command's spec Target passes
    /// NewCombatTargetSpec.IsCommandOutput, its issuer is in the category stored in Parameters[0],
    /// and the issuer of the targeted command is in the category stored in Parameters[1]. Example:
    /// with Parameters {X, Y}, an issuer of category X aiming at a command issued by a category Y
    /// actor is blocked, while an issuer of any other category is not.
    /// </summary>
    bool CantActorTargetCommandFromModifier(NewCombatCommand command, NewCombatCommand commandTarget, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantTargetCategoryCommandCategory)
        {
            return false;
        }

        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        bool isCommandForTeam = NewCombatTargetSpec.IsCommandOutput(cmdSpec.Target);
        if (!isCommandForTeam)
        {
            return false;
        }

        // Modifier parameters valorize:
        // 0: the actor category that cannot use the command.
        // 1: the target actor category that the actor cannot use a command against.

        List<NewCombatActor> selActors = CombatUtils.GetActorsOfCategory((NewCombatActorSpec.ActorCategory)modifier.Parameters[0]);
        NewCombatActor actor = selActors.FirstOrDefault(t => t.ID == command.IDIssuer);

        if (actor == null)
        {
            return false;
        }
        // First throws when the targeted command's issuer is not in Manager.Actors.
        NewCombatActor targetCommandsIssuer = Manager.Actors.First(a => commandTarget.IDIssuer == a.ID);
        List<NewCombatActor> selTargets = CombatUtils.GetActorsOfCategory((NewCombatActorSpec.ActorCategory)modifier.Parameters[1]);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => targetCommandsIssuer.ID == t.ID);

        return selActor != null;
    }

    public bool CantActorTargetCommandFromModifiers( NewCombatCommand command, NewCombatCommand commandTarget, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => this.CantActorTargetCommandFromModifier(command, commandTarget, m)) > 0;
    }

    /// <summary>
    /// True when any cached modifier forbids this command from targeting commandTarget.
    /// </summary>
    public bool CantActorTargetCommand( NewCombatCommand command, NewCombatCommand commandTarget )
    {
        return
            this.CantActorTargetCommandFromModifiers( command, commandTarget, this.GetAllModifiers() );
    }

    /// <summary>
    /// Works only on the selected die of the affected actor (Dices[SelectedDice]), not on all of
    /// its dice. A side is disabled when its face type equals the type stored in Parameters[0], or
    /// when it is an Ability face whose ability, read from face.Value, maps to that type through
    /// GetDiceSideTypeFromAbility. Example: faces {A, Ability, B} with disabled type A and the
    /// ability mapping to A give {0, 1}.
    /// </summary>
    List<int> GetDiceSidesDisabledFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.SideTypeDisabled)
        {
            return new List<int>();
        }
        
        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        // Only an actor reached by the modifier's targets has sides disabled. Any other actor gets
        // an empty list.
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);
        
        if (selActor == null)
        {
            return new List<int>();
        }
        
        // Modifier parameters valorize:
        // 0: the face type that is disabled.

        NewCombatDice.FaceType disabledFace = (NewCombatDice.FaceType)modifier.Parameters[0];
        List<int> sidesDisabled = new List<int>();

        // Find which sides of the currently selected die are disabled.
        for (int j = 0; j < selActor.Dices[selActor.SelectedDice].Faces.Length; j++)
        {
            NewCombatDiceFace face = selActor.Dices[selActor.SelectedDice].Faces[j];

            if (face.Face == disabledFace 
                || (face.Face == NewCombatDice.FaceType.Ability 
                && CombatUtils.GetDiceSideTypeFromAbility((NewCombatAbilitySpec.AbilityType)face.Value) == disabledFace ) )
            {
                // Face indices are stored, not face values, so callers must index the same
                // selected die.
                sidesDisabled.Add(j);
            }
        }

        return sidesDisabled;
    }

    /// <summary>
    /// Concatenates the results of every modifier, so one index can appear more than once.
    /// GetDiceSidesDisabled removes duplicates.
    /// </summary>
    public List<int> GetDiceSidesDisabledFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        List<int> sidesDisabled = new List<int>();
        
        modifiers.ForEach(m => 
            {
                sidesDisabled.AddRange(GetDiceSidesDisabledFromModifier(actor, m));
            }
        );

        return sidesDisabled;
    }

    /// <summary>
    /// Disables one side by position. The index is taken from Parameters[0] as it is, with no check
    /// against the die's face count.
    /// </summary>
    List<int> GetSidesIndexDisabledFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.SideIndexDisabled)
        {
            return new List<int>();
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        if (selActor == null)
        {
            return new List<int>();
        }

        // Modifier parameters valorize:
        // 0: the index of the disabled side.

        int disabledSideIndex = modifier.Parameters[0];

        return new List<int>() { disabledSideIndex };
    }

    /// <summary>
    /// Concatenates the indices from every matching modifier, duplicates included.
    /// </summary>
    public List<int> GetSidesIndexDisabledFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        List<int> sidesDisabled = new List<int>();

        modifiers.ForEach(m =>
        {
            sidesDisabled.AddRange(GetSidesIndexDisabledFromModifier(actor, m));
        }
        );

        return sidesDisabled;
    }

    /// <summary>
    /// Merges both kinds of disabling and drops repeated indices. Example: face-type modifiers give
    /// {0, 2} and an index modifier gives {2}, so the result is {0, 2}.
    /// </summary>
    public List<int> GetDiceSidesDisabled(NewCombatActor actor)
    {
        List<int> sidesDisabled = GetDiceSidesDisabledFromModifiers(actor, GetAllModifiers());
        sidesDisabled.AddRange(GetSidesIndexDisabledFromModifiers(actor, GetAllModifiers()));

        return sidesDisabled
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// Dispatches on Modifier2. Every branch requires the effect's issuer to be among the
    /// modifier's affected actors and effect.Source to be exactly 0, otherwise it yields 0.
    /// Branches with an extra condition fall through to the final return 0 when that condition
    /// fails. The value returned is a percentage taken from Parameters, and the caller sums it over
    /// all modifiers.
    /// </summary>
    int GetDamageBonusPercFromModifier(NewCombatEffect effect, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPerc)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }
            
            // Plain form: the bonus in Parameters[0] applies to every qualifying effect.
            return modifier.Parameters[0];
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercCategory)
        {
            // Here the affected actors come from the category in Parameters[0] rather than from
            // the modifier's targets, and the bonus moves to Parameters[1].
            List<NewCombatActor> selTargets = CombatUtils.GetActorsOfCategory((NewCombatActorSpec.ActorCategory)modifier.Parameters[0]);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the actor category that can use this bonus.
            // 1: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }
            
            return modifier.Parameters[1];
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnFeedingAreas)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }

            // The bonus applies only if the current ship has the whale feeding area modifier.
            if( Singleton<DBUtils>.Instance.GetShipModifiers().Contains( ModifierInfo.ModifierType.WhaleFeedingArea ) )
            {
                return modifier.Parameters[0];
            }
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnMatingAreas)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }

            // The bonus applies only if the current ship has the whale mating area modifier.
            if( Singleton<DBUtils>.Instance.GetShipModifiers().Contains( ModifierInfo.ModifierType.WhaleMatingArea ) )
            {
                return modifier.Parameters[0];
            }
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnMigrationRoutes)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }

            // The bonus applies only if the current ship has the whale migration route modifier.
            if( Singleton<DBUtils>.Instance.GetShipModifiers().Contains( ModifierInfo.ModifierType.WhaleMigrationRoute ) )
            {
                return modifier.Parameters[0];
            }
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnMatesOfLevelAtMost)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the maximum level for mates to get the bonus.
            // 1: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }

            // Find all alive cards in the same team.
            // If at least one card in the team has at most the given level, then this effect gets a damage bonus.
            List<NewCombatActor> teamCards = CombatUtils.GetAliveActorCards(selActor.Side);
            NewCombatActor selActorMate = teamCards.FirstOrDefault(m => m.Level <= modifier.Parameters[0]);

            if (selActorMate != null)
            {
                return modifier.Parameters[1];
            }
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnTargetAlreadyAttacked)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (selActor == null || effect.Source != 0)
            {
                return 0;
            }

            // If another attack command already targets one of the effect targets, this effect gets a damage bonus.
            NewCombatCommand prevCommand = Manager.Commands.FirstOrDefault(c =>
                CombatUtils.GetCommandCategory(c.CommandType) == NewCombatCommandCategorySpec.CommandCategory.Attack
                && c.IDTargets.Count(t => effect.IDTargets.Contains(t)) > 0
                && effect.IDCommandStatus != c.ID);
            if (prevCommand != null)
            {
                return modifier.Parameters[0];
            }
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnHit)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor issuer = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (issuer == null || effect.Source != 0)
            {
                return 0;
            }

            // Counts every DamageDealt history item that lists the issuer among its targets, over
            // the whole history, with no cap.
            int hitsReceived = Manager.History.Items.Count(i => 
                i.Item == NewCombatHistory.ItemType.DamageDealt 
                && i.IDTargets.Contains(issuer.ID));

            // The bonus grows linearly: Parameters[0] = 10 and 3 hits received give 30.
            return modifier.Parameters[0] * hitsReceived;
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnFirstRound)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor issuer = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the damage bonus in percentage.

            if (issuer == null || effect.Source != 0)
            {
                return 0;
            }

            // Only turn 1 qualifies.
            if ( this.Manager.Turn == 1 )
            {
                return modifier.Parameters[0];
            }
        }
        else if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusPercOnTargetHPAtMost)
        {
            List<NewCombatActor> selTargets = GetModifierTargets(modifier);
            NewCombatActor issuer = selTargets.FirstOrDefault(t => t.ID == effect.IDIssuer);

            // Modifier parameters valorize:
            // 0: the hp percentage at most of the target to get the damage bonus.
            // 1: the damage bonus in percentage.

            if (issuer == null || effect.Source != 0)
            {
                return 0;
            }

            // At least one effect target at or below the HP limit is enough. Example: Parameters
            // {25, 40} and a target at 20% HP give 40.
            if ( this.Manager.Actors.Count(a => effect.IDTargets.Contains(a.ID) && this.CombatUtils.GetHpPercentage(a) <= modifier.Parameters[0]) > 0)
            {
                return modifier.Parameters[1];
            }
        }

        return 0;
    }

    /// <summary>
    /// Bonuses from all modifiers add up. Example: two matching modifiers worth 10 and 15 give 25.
    /// An empty list returns 0 early.
    /// </summary>
    public int GetDamageBonusPercFromModifiers(NewCombatEffect effect, List<NewCombatModifier> modifiers)
    {
        if (modifiers.Count == 0)
        {
            return 0;
        }
        
        return modifiers.Sum(m => GetDamageBonusPercFromModifier(effect, m));
    }

    /// <summary>
    /// Percentage bonus for the effect from the cached modifiers. The caller applies it.
    /// </summary>
    public int GetDamageBonusPerc(NewCombatEffect effect)
    {
        return GetDamageBonusPercFromModifiers(effect, GetAllModifiers());
    }

    /// <summary>
    /// No actor check here: every effect with Source 0 gains Parameters[1] points while the
    /// encounter type, cast to int, equals Parameters[0].
    /// </summary>
    int GetDamageBonusAddFromModifier(NewCombatEffect effect, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 == NewCombatModifier.ModifierType2.DamageBonusAddEncounterType)
        {
            // Modifier parameters valorize:
            // 0: the encounter type for which the damage bonus is added.
            // 1: the damage bonus in points.

            if ((int)CombatUtils.GetEncounterType() != modifier.Parameters[0] 
                || effect.Source != 0)
            {
                return 0;
            }

            return modifier.Parameters[1];
        }

        return 0;
    }

    /// <summary>
    /// Sums the flat points over all modifiers, so several matching modifiers stack.
    /// </summary>
    public int GetDamageBonusAddFromModifiers(NewCombatEffect effect, List<NewCombatModifier> modifiers)
    {
        if (modifiers.Count == 0)
        {
            return 0;
        }

        return modifiers.Sum(m => GetDamageBonusAddFromModifier(effect, m));
    }

    public int GetDamageBonusAdd(NewCombatEffect effect)
    {
        return GetDamageBonusAddFromModifiers(effect, GetAllModifiers());
    }

    /// <summary>
    /// Applies only when the status type matches Parameters[0] and the status's causer is among the
    /// modifier's targets. The target of the status plays no part.
    /// </summary>
    int GetStatusDamageBonusPercFromModifier(NewCombatStatus status, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.StatusDamageBonusPerc)
        {
            return 0;
        }
        
        // Modifier parameters valorize:
        // 0: damaging status type that gets buffed.
        // 1: the damage bonus amount.

        NewCombatStatusSpec.StatusType selectedStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];
        if (status.Status != selectedStatus)
        {
            return 0;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == status.IDCauser);

        if (selActor == null)
        {
            return 0;
        }
        
        return modifier.Parameters[1];
    }

    /// <summary>
    /// Sums the bonuses, so two matching modifiers of 5 and 10 give 15.
    /// </summary>
    int GetStatusDamageBonusPercFromModifiers(NewCombatStatus status, List<NewCombatModifier> modifiers)
    {
        if (modifiers.Count == 0)
        {
            return 0;
        }

        return modifiers.Sum(m => GetStatusDamageBonusPercFromModifier(status, m));
    }

    public int GetStatusDamageBonusPerc(NewCombatStatus status)
    {
        return GetStatusDamageBonusPercFromModifiers(status, GetAllModifiers());
    }

    /// <summary>
    /// Global rule: no actor is checked, so a match blocks this status type for everyone.
    /// </summary>
    bool CantAddStatusTypesFromModifier(NewCombatStatusSpec.StatusType status, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantAddStatusType)
        {
            return false;
        }

        NewCombatStatusSpec.StatusType selectedStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];

        return selectedStatus == status;
    }

    /// <summary>
    /// True when any modifier bans the status type outright.
    /// </summary>
    public bool CantAddStatusTypesFromModifiers( NewCombatStatusSpec.StatusType status, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => this.CantAddStatusTypesFromModifier(status, m)) > 0;
    }

    /// <summary>
    /// The encounter type is compared with Parameters[1] and the status with Parameters[0]. The
    /// actor is the one that would receive the status.
    /// </summary>
    bool CantAddStatusInEncounterTypeFromModifier(NewCombatStatusSpec.StatusType status, NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantAddStatusInEncounterType)
        {
            return false;
        }

        if ((int)CombatUtils.GetEncounterType() != modifier.Parameters[1])
        {
            return false;
        }

        NewCombatStatusSpec.StatusType selectedStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];
        if (selectedStatus != status)
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    /// <summary>
    /// Blocks the status stored in Parameters[0] only for actors reached by the modifier's targets.
    /// </summary>
    bool CantAddStatusFromModifier(NewCombatStatusSpec.StatusType status, NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantAddStatus)
        {
            return false;
        }

        NewCombatStatusSpec.StatusType selectedStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];
        if( selectedStatus != status )
        {
            return false;
        }

        // Target expected is the status target.
        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    /// <summary>
    /// Checks if character cannot add status.
    /// </summary>
    public bool CantAddStatusFromModifiers(NewCombatStatusSpec.StatusType status, NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
           modifiers.Count( m => this.CantAddStatusFromModifier(status, actor, m) ) > 0;
    }

    public bool CantAddStatusInEncounterTypeFromModifiers(NewCombatStatusSpec.StatusType status, NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => this.CantAddStatusInEncounterTypeFromModifier(status, actor, m)) > 0;
    }

    /// <summary>
    /// The causer may be null, for example when a status has no causing actor, and then this rule
    /// never blocks.
    /// </summary>
    bool CantCauseStatusFromModifier(NewCombatStatusSpec.StatusType status, NewCombatActor actor, NewCombatModifier modifier)
    {
        if( actor == null )
        {
            return false;
        }

        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantCauseStatus)
        {
            return false;
        }

        NewCombatStatusSpec.StatusType selectedStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];
        if (selectedStatus != status)
        {
            return false;
        }

        // Causer expected is the status target.
        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    public bool CantCauseStatusFromModifiers(NewCombatStatusSpec.StatusType status, NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return modifiers.Count(m => this.CantCauseStatusFromModifier(status, actor, m)) > 0;
    }

    /// <summary>
    /// Blocks every status type for the reached actors, with no Parameters read.
    /// </summary>
    bool IsImmuneToAllStatusesFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.ImmuneToAllStatuses)
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    public bool IsImmuneToAllStatusesFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return modifiers.Count(m => this.IsImmuneToAllStatusesFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// Five independent rules, any one of which blocks. Target-based rules test the receiving
    /// actor. Only CantCauseStatus tests the causer.
    /// </summary>
    public bool CantAddStatus(NewCombatStatusSpec.StatusType status, NewCombatActor target, NewCombatActor causer)
    {
        List<NewCombatModifier> modifiers = GetAllModifiers();

        return
            this.CantAddStatusTypesFromModifiers(status, modifiers)
            || this.CantAddStatusFromModifiers(status, target, modifiers)
            || this.CantAddStatusInEncounterTypeFromModifiers(status, target, modifiers)
            || this.IsImmuneToAllStatusesFromModifiers(target, modifiers)
            || this.CantCauseStatusFromModifiers(status, causer, modifiers);
    }

    /// <summary>
    /// Disables abilities whose IDAffected actor is in the category in Parameters[0].
    /// GetAllModifiers uses the FromModifiers form while building, so abilities disabled this way
    /// add no modifiers.
    /// </summary>
    bool IsAbilityDisabledFromModifier(NewCombatAbility ability, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AbilitiesDisabledCategory)
        {
            return false;
        }
        
        List<NewCombatActor> selTargets = CombatUtils.GetActorsOfCategory((NewCombatActorSpec.ActorCategory)modifier.Parameters[0]);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == ability.IDAffected);

        return selActor != null;
    }

    public bool IsAbilityDisabledFromModifiers( NewCombatAbility ability, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => IsAbilityDisabledFromModifier(ability, m)) > 0;
    }

    /// <summary>
    /// Checked against the finished cache, which can differ from the partial list the build used.
    /// </summary>
    public bool IsAbilityDisabled(NewCombatAbility ability)
    {
        return
            this.IsAbilityDisabledFromModifiers( ability, GetAllModifiers() );
    }

    /// <summary>
    /// Reveals every command whose issuer is in the category stored in Parameters[0].
    /// </summary>
    bool MustCommandCategoryBeRevealedFromModifier(NewCombatCommand command, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AutoRevealCommandsCategory)
        {
            return false;
        }
        
        List<NewCombatActor> selTargets = CombatUtils.GetActorsOfCategory((NewCombatActorSpec.ActorCategory)modifier.Parameters[0]);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == command.IDIssuer);
        
        return selActor != null;
    }

    public bool MustCommandCategoryBeRevealedFromModifiers(NewCombatCommand command, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => MustCommandCategoryBeRevealedFromModifier(command, m)) > 0;
    }

    /// <summary>
    /// Reveals a command when any of its targets is among the modifier's targets, so the issuer
    /// does not matter here.
    /// </summary>
    bool MustCommandToTargetBeRevealedFromModifier(NewCombatCommand command, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AutoRevealCommandTarget)
        {
            return false;
        }

        List<NewCombatActor> modTargets = this.GetModifierTargets(modifier);
        NewCombatActor selModTarget = modTargets.FirstOrDefault(t => command.IDTargets.Contains(t.ID));

        return selModTarget != null;
    }

    public bool MustCommandToTargetBeRevealedFromModifiers(NewCombatCommand command, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count( m => this.MustCommandToTargetBeRevealedFromModifier(command, m) ) > 0;
    }

    /// <summary>
    /// Either rule alone reveals the command.
    /// </summary>
    public bool MustCommandBeRevealed(NewCombatCommand command)
    {
        List<NewCombatModifier> modifiers = GetAllModifiers();

        return
            this.MustCommandCategoryBeRevealedFromModifiers(command, modifiers)
            || this.MustCommandToTargetBeRevealedFromModifiers(command, modifiers);
    }

    /// <summary>
    /// Needs an attack command that lists this target, and the target must be among the modifier's
    /// targets. A null command never dodges. The spec lookup runs before the Modifier2 test, so it
    /// happens once for each modifier scanned.
    /// </summary>
    bool IsAttackDodgedFromModifier(NewCombatCommand command, NewCombatActor target, NewCombatModifier modifier)
    {
        if (command == null)
        {
            return false;
        }

        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        if (cmdSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
        {
            return false;
        }

        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.DodgeAttack)
        {
            return false;
        }

        if (!command.IDTargets.Contains(target.ID))
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => target.ID == t.ID);

        return selActor != null;
    }

    public bool IsAttackDodgedFromModifiers(NewCombatCommand command, NewCombatActor target, List<NewCombatModifier> modifiers)
    {
        // FirstOrDefault stops at the first match, so later modifiers are not evaluated.
        NewCombatModifier selModifier = modifiers.FirstOrDefault(m => this.IsAttackDodgedFromModifier(command, target, m));

        return selModifier != null;
    }

    /// <summary>
    /// Searches only the attack-affecting subset, not the whole cache.
    /// </summary>
    public bool IsAttackDodged(NewCombatCommand command, NewCombatActor target)
    {
        return this.IsAttackDodgedFromModifiers( command, target, this.GetModifiersAffectingAttacks() );
    }

    /// <summary>
    /// Same tests as the dodge check, with ZeroDamage in place of DodgeAttack and a guard that also
    /// covers a null target.
    /// </summary>
    bool IsDamageZeroedFromModifier(NewCombatCommand command, NewCombatActor target, NewCombatModifier modifier)
    {
        if (command == null || target == null)
        {
            return false;
        }

        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        if (cmdSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
        {
            return false;
        }

        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.ZeroDamage)
        {
            return false;
        }

        if (!command.IDTargets.Contains(target.ID))
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => target.ID == t.ID);

        return selActor != null;
    }

    public bool IsDamageZeroedFromModifiers(NewCombatCommand command, NewCombatActor target, List<NewCombatModifier> modifiers)
    {
        NewCombatModifier selModifier = modifiers.FirstOrDefault(m => this.IsDamageZeroedFromModifier(command, target, m));
        return selModifier != null;
    }

    /// <summary>
    /// Also searches only the attack-affecting subset.
    /// </summary>
    public bool IsDamageZeroed(NewCombatCommand command, NewCombatActor target)
    {
        return this.IsDamageZeroedFromModifiers(command, target, this.GetModifiersAffectingAttacks());
    }

    /// <summary>
    /// For an attack whose issuer is among the modifier's targets, yields the one status type in
    /// Parameters[0]. Anything else yields an empty list.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToRemoveOnSelfOnAttackFromModifier(NewCombatCommand command, NewCombatModifier modifier)
    {
        List<NewCombatStatusSpec.StatusType> statusClean = new List<NewCombatStatusSpec.StatusType>();

        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        if (cmdSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
        {
            return statusClean;
        }
        
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.RemoveStatusOnSelfWhileAttacking)
        {
            return statusClean;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => command.IDIssuer == t.ID);

        if (selActor == null)
        {
            return statusClean;
        }

        statusClean.Add((NewCombatStatusSpec.StatusType)modifier.Parameters[0]);

        return statusClean;
    }

    /// <summary>
    /// Concatenates the results in modifier order. Repeats are kept.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToRemoveOnSelfOnAttackFromModifiers(NewCombatCommand command, List<NewCombatModifier> modifiers)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();

        modifiers.ForEach(m =>
        {
            statuses.AddRange(GetStatusesToRemoveOnSelfOnAttackFromModifier(command, m));
        }
        );

        return statuses;
    }

    public List<NewCombatStatusSpec.StatusType> GetStatusesToRemoveOnSelfOnAttack(NewCombatCommand command)
    {
        // This method should be called before begin attack, so all statuses.
        return GetStatusesToRemoveOnSelfOnAttackFromModifiers(command, GetAllModifiers());
    }

    /// <summary>
    /// Matches on Modifier2 alone, with no actor or parameter check.
    /// </summary>
    bool AreRandomConditionCardsDisabledFromModifier(NewCombatModifier modifier)
    {
        return (modifier.Modifier2 == NewCombatModifier.ModifierType2.DisableRandomConditionCards);
    }

    public bool AreRandomConditionCardsDisabledFromModifiers(List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => AreRandomConditionCardsDisabledFromModifier(m)) > 0;
    }

    /// <summary>
    /// The condition argument plays no part: any DisableRandomConditionCards modifier in the cache
    /// returns true.
    /// </summary>
    public bool IsRandomConditionCardDisabled(NewCombatConditionSpec.ConditionType condition)
    {
        return
            this.AreRandomConditionCardsDisabledFromModifiers( GetAllModifiers() );
    }

    /// <summary>
    /// Makes every actor reached by the modifier's targets untargetable, whatever its statuses.
    /// </summary>
    public bool GetActorCantBeTargetedFromAttacksFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantBeTargeted)
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    public bool GetActorCantBeTargetedFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => this.GetActorCantBeTargetedFromAttacksFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// The reached actor stays untargetable unless it has the status in Parameters[0]. Example: a
    /// modifier naming status S protects its actors until S is applied to them.
    /// </summary>
    bool GetActorCantBeTargetedExceptStatusFromAttacksFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantBeTargetedExceptStatus)
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        if (selActor == null)
        {
            return false;
        }

        NewCombatStatusSpec.StatusType selStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];

        return !Manager.HasStatus(selStatus, selActor.ID);
    }

    public bool GetActorCantBeTargetedExceptStatusFromAttacksFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => this.GetActorCantBeTargetedExceptStatusFromAttacksFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// Opposite of the previous rule: the reached actor becomes untargetable only while it has the
    /// status in Parameters[0].
    /// </summary>
    bool GetActorCantBeTargetedIfHasStatusFromAttacksFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantBeTargetedIfHasStatus)
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        if (selActor == null)
        {
            return false;
        }

        NewCombatStatusSpec.StatusType selStatus = (NewCombatStatusSpec.StatusType)modifier.Parameters[0];

        return Manager.HasStatus(selStatus, selActor.ID);
    }

    public bool GetActorCantBeTargetedIfHasStatusFromAttacksFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => this.GetActorCantBeTargetedIfHasStatusFromAttacksFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// Any of the three targeting rules alone makes the actor untargetable.
    /// </summary>
    public bool GetActorCantBeTargetedFromAttacksFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
            GetActorCantBeTargetedFromModifiers(actor, modifiers)
            || GetActorCantBeTargetedExceptStatusFromAttacksFromModifiers(actor, modifiers)
            || GetActorCantBeTargetedIfHasStatusFromAttacksFromModifiers(actor, modifiers);
    }

    public bool GetActorCantBeTargetedFromAttacks(NewCombatActor actor)
    {
        List<NewCombatModifier> modifiers = GetAllModifiers();

        return
            this.GetActorCantBeTargetedFromAttacksFromModifiers(actor, modifiers);
    }

    /// <summary>
    /// Forces an attacker to attack only actors carrying a status it or its group caused. The
    /// attacker test uses List.Contains, so it relies on the actor type's equality rather than on
    /// ID like the other checks. If no status of type Parameters[0] was caused by an actor in the
    /// modifier's targets, nothing is forced. Example: the attacker caused that status on X, so
    /// attacking Y returns true (blocked) and attacking X returns false.
    /// </summary>
    bool IsCauserForcedToAttackAnotherStatusTargetFromModifier(NewCombatActor attacker, NewCombatActor target, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CauserCanAttackOnlyStatusTarget)
        {
            return false;
        }
        
        List<NewCombatActor> modTargets = this.GetModifierTargets( modifier );
        if ( ! modTargets.Contains( attacker ) )
        {
            return false;
        }

        List<NewCombatStatus> statuses = Manager.Statuses.Where(s => 
            (int)s.Status == modifier.Parameters[0] 
            && modTargets.FirstOrDefault(t => t.ID == s.IDCauser) != null
        ).ToList();
        
        if ( statuses.Count == 0 )
        {
            return false;
        }
        
        return statuses.Count( s => target.ID == s.IDTarget ) == 0;
    }

    /// <summary>
    /// True when any modifier forces the attacker away from this target.
    /// </summary>
    public bool IsCauserForcedToAttackAnotherStatusTargetFromModifiers( NewCombatActor attacker, NewCombatActor target, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => this.IsCauserForcedToAttackAnotherStatusTargetFromModifier(attacker, target, m)) > 0;
    }

    /// <summary>
    /// Repeats the three target restrictions and adds the forced-target rule, which depends on the
    /// attacker as well.
    /// </summary>
    public bool CantAttack(NewCombatActor attacker, NewCombatActor target)
    {
        List<NewCombatModifier> modifiers = GetAllModifiers();

        return
            // Target restrictions.
            this.GetActorCantBeTargetedFromModifiers( target, modifiers ) 
            || this.GetActorCantBeTargetedExceptStatusFromAttacksFromModifiers( target, modifiers )
            || this.GetActorCantBeTargetedIfHasStatusFromAttacksFromModifiers( target, modifiers )
            // Target not forced.
            || this.IsCauserForcedToAttackAnotherStatusTargetFromModifiers( attacker, target, modifiers);
    }

    /// <summary>
    /// Blocks rolling for actors reached by the modifier's targets. No Parameters are read.
    /// </summary>
    bool GetActorCantRollFromModifier( NewCombatActor actor, NewCombatModifier modifier )
    {
        if ( modifier.Modifier2 != NewCombatModifier.ModifierType2.CantRollDice )
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    public bool GetActorCantRollFromModifiers( NewCombatActor actor, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count( m => this.GetActorCantRollFromModifier(actor, m) ) > 0;
    }

    /// <summary>
    /// True when any cached modifier stops this actor from rolling.
    /// </summary>
    public bool GetActorCantRoll( NewCombatActor actor )
    {
        return
            this.GetActorCantRollFromModifiers( actor, this.GetAllModifiers() );
    }

    /// <summary>
    /// Marks the reached actors as out of combat. No Parameters are read.
    /// </summary>
    bool GetActorOutOfCombatFromModifier(NewCombatActor actor, NewCombatModifier modifier)
    {
        if ( modifier.Modifier2 != NewCombatModifier.ModifierType2.OutOfCombat )
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => t.ID == actor.ID);

        return selActor != null;
    }

    public bool GetActorOutOfCombatFromModifiers(NewCombatActor actor, List<NewCombatModifier> modifiers)
    {
        return
            modifiers.Count(m => this.GetActorOutOfCombatFromModifier(actor, m)) > 0;
    }

    /// <summary>
    /// True when any cached modifier puts this actor out of combat.
    /// </summary>
    public bool GetActorOutOfCombat( NewCombatActor actor )
    {
        return
            this.GetActorOutOfCombatFromModifiers( actor, this.GetAllModifiers() );
    }


    /// <summary>
    /// For an attack command whose issuer is among the modifier's targets, yields the status in
    /// Parameters[0] to put on the attack's target.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnTargetOnAttackFromModifier(NewCombatCommand command, NewCombatModifier modifier)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();
        
        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        if (cmdSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
        {
            return statuses;
        }
        
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AddStatusOnTargetOnAttack)
        {
            return statuses;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => command.IDIssuer == t.ID);

        if (selActor == null)
        {
            return statuses;
        }
        
        statuses.Add((NewCombatStatusSpec.StatusType)modifier.Parameters[0]);

        return statuses;
    }

    /// <summary>
    /// Concatenates in modifier order. Two modifiers naming the same status give that status twice.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnTargetOnAttackFromModifiers(NewCombatCommand command, List<NewCombatModifier> modifiers)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();

        modifiers.ForEach(m =>
        {
            statuses.AddRange(GetStatusesToAddOnTargetOnAttackFromModifier(command, m));
        }
        );

        return statuses;
    }

    /// <summary>
    /// Like the plain form, but only while the encounter type, cast to int, equals Parameters[1].
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnTargetOnAttackInEncounterFromModifier(NewCombatCommand command, NewCombatModifier modifier)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();

        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        if (cmdSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
        {
            return statuses;
        }

        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AddStatusOnTargetOnAttackInEncounter)
        {
            return statuses;
        }

        if ((int)CombatUtils.GetEncounterType() != modifier.Parameters[1])
        {
            return statuses;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => command.IDIssuer == t.ID);

        if (selActor == null)
        {
            return statuses;
        }

        statuses.Add((NewCombatStatusSpec.StatusType)modifier.Parameters[0]);

        return statuses;
    }

    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnTargetOnAttackInEncounterFromModifiers(NewCombatCommand command, List<NewCombatModifier> modifiers)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();

        modifiers.ForEach(m =>
        {
            statuses.AddRange(GetStatusesToAddOnTargetOnAttackInEncounterFromModifier(command, m));
        }
        );

        return statuses;
    }

    /// <summary>
    /// Plain matches come first, then encounter matches. Duplicates are kept, and the second
    /// GetAllModifiers call reuses the cache.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnTargetOnAttack(NewCombatCommand command)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();

        statuses.AddRange(GetStatusesToAddOnTargetOnAttackFromModifiers(command, GetAllModifiers()));
        statuses.AddRange(GetStatusesToAddOnTargetOnAttackInEncounterFromModifiers(command, GetAllModifiers()));

        return statuses;
    }

    /// <summary>
    /// When a status of type Parameters[0] lands on an actor among the modifier's targets, yields
    /// the extra status in Parameters[1].
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnStatusAddedFromModifier(NewCombatStatus status, NewCombatModifier modifier)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();
        
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AddStatusOnStatusAdded)
        {
            return statuses;
        }

        if ((int)status.Status != modifier.Parameters[0])
        {
            return statuses;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => status.IDTarget == t.ID);

        if (selActor == null)
        {
            return statuses;
        }
        
        statuses.Add((NewCombatStatusSpec.StatusType)modifier.Parameters[1]);

        return statuses;
    }

    /// <summary>
    /// Concatenates the extra statuses from every matching modifier, in modifier order.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnStatusAddedFromModifiers(NewCombatStatus status, List<NewCombatModifier> modifiers)
    {
        List<NewCombatStatusSpec.StatusType> statuses = new List<NewCombatStatusSpec.StatusType>();

        modifiers.ForEach(m =>
        {
            statuses.AddRange(GetStatusesToAddOnStatusAddedFromModifier(status, m));
        }
        );

        return statuses;
    }

    /// <summary>
    /// The caller decides whether the returned statuses are added and whether adding them triggers
    /// this again.
    /// </summary>
    public List<NewCombatStatusSpec.StatusType> GetStatusesToAddOnStatusAdded(NewCombatStatus status)
    {
        return GetStatusesToAddOnStatusAddedFromModifiers(status, GetAllModifiers());
    }

    /// <summary>
    /// When an attack command targets any actor among the modifier's targets, the attack is
    /// redirected to the modifier's owner. Non-attack and null commands give null.
    /// </summary>
    public NewCombatActor GetAttackRedirectTargetFromModifier(NewCombatCommand command, NewCombatActor targetActor, NewCombatModifier modifier)
    {
        if (command == null)
        {
            return null;
        }
        
        NewCombatCommandSpec cmdSpec = Specs.CommandSpecs.First(c => c.Command == command.CommandType);
        if (cmdSpec.Category != NewCombatCommandCategorySpec.CommandCategory.Attack)
        {
            return null;
        }
        
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.AttackRedirect)
        {
            return null;
        }
        
        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selTargetActor = selTargets.FirstOrDefault(t => command.IDTargets.Contains(t.ID));

        if (selTargetActor == null)
        {
            return null;
        }

        // First throws when the owner is not in Manager.Actors.
        NewCombatActor actor = Manager.Actors.First(a => (a.ID == modifier.IDOwner));

        return actor;
    }

    /// <summary>
    /// The first modifier in list order that yields an actor wins, so the gathering order of
    /// GetAllModifiers decides between competing redirects.
    /// </summary>
    public NewCombatActor GetAttackRedirectTargetFromModifiers(NewCombatCommand command, NewCombatActor target, List<NewCombatModifier> modifiers)
    {
        foreach(NewCombatModifier modifier in modifiers)
        {
            NewCombatActor modActor = GetAttackRedirectTargetFromModifier(command, target, modifier);
            if (modActor != null)
            {
                return modActor;
            }
        }

        return null;
    }

    /// <summary>
    /// Null means no redirect applies.
    /// </summary>
    public NewCombatActor GetAttackRedirectTarget(NewCombatCommand command, NewCombatActor target)
    {
        return
            this.GetAttackRedirectTargetFromModifiers(command, target, GetAllModifiers());
    }

    /// <summary>
    /// Blocks healing for actors reached by the modifier's targets. No Parameters are read.
    /// </summary>
    bool CantBeHealedFromModifier(NewCombatActor target, NewCombatModifier modifier)
    {
        if (modifier.Modifier2 != NewCombatModifier.ModifierType2.CantBeHealed)
        {
            return false;
        }

        List<NewCombatActor> selTargets = GetModifierTargets(modifier);
        NewCombatActor selActor = selTargets.FirstOrDefault(t => target.ID == t.ID);

        return selActor != null;
    }

    public bool CantBeHealedFromModifiers( NewCombatActor target, List<NewCombatModifier> modifiers )
    {
        return
            modifiers.Count(m => this.CantBeHealedFromModifier(target, m)) > 0;
    }

    /// <summary>
    /// True when any cached modifier forbids healing this target.
    /// </summary>
    public bool CantBeHealed(NewCombatActor target)
    {
        return
            this.CantBeHealedFromModifiers(target, GetAllModifiers());
    }
}
