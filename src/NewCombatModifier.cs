/*
 * Describes one combat modifier: a kind from either of two enums, plus target, source, owner, a
 * turn window and integer parameters. The copy constructors take a template modifier, give it a
 * new owner, turn and source, and clone its parameter list. IsAffectingAttack classifies kinds
 * from the first enum only.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class NewCombatModifier
{
	/// <summary>
	/// Members take implicit values from 0 upward in declaration order, so inserting or reordering
	/// one changes the integer of every later member and of anything stored by number.
	/// </summary>
	public enum ModifierType
	{
		MissAttackOnTarget,
		ReturnDamage,
		DiceSideDisabled,
		BonusOnAttackRoll,
		CantRollDice,
		BonusOnRoll,
		CantBeTargeted,
		CanRerollAttack,
		CanRerollDefense,
		CanRerollEnemyAttack,
		CantIssueCommand,
		DamageBonusPercOnTargetWithStatus,
		RevealDefenses,
		RevealInspiration,
		DisableInspiration,
		DisableDefense,
		DamageReductionPerc,
		ImmuneToStatus,
		DamageBonusPerc,
		OutOfCombat,
		BonusOnEscapingPhasesWithStatus,
		DamageBonusPercRealIssuer,
		DieOnFallingOnSea
	}

	public enum ModifierType2
	{
		CantAddCommandCategory,
		CantAddCommand,
		CantTargetCategoryCommandCategory,
		CantBeTargeted,
		CantRollDice,
		SideTypeDisabled,
		OutOfCombat,
		DamageBonusPercCategory,
		DamageBonusPercOnFeedingAreas,
		DamageBonusPercOnMigrationRoutes,
		DamageBonusPercOnMatesOfLevelAtMost,
		DamageBonusPercOnTargetAlreadyAttacked,
		CantAddStatus,
		CantAddStatusType,
		AbilitiesDisabledCategory,
		AutoRevealCommandsCategory,
		DodgeAttack,
		ImmuneToAllStatuses,
		ZeroDamage,
		RemoveStatusOnSelfWhileAttacking,
		DisableRandomConditionCards,
		SideIndexDisabled,
		CantCauseStatus,
		CauserCanAttackOnlyStatusTarget,
		AddStatusOnTargetOnAttack,
		AutoRevealCommandTarget,
		DamageBonusPercOnMatingAreas,
		StatusDamageBonusPerc,
		DamageBonusPerc,
		AttackRedirect,
		CantBeTargetedExceptStatus,
		AddStatusOnStatusAdded,
		CantBeTargetedIfHasStatus,
		DamageBonusPercOnHit,
		DamageBonusPercOnFirstRound,
		DamageBonusPercOnTargetHPAtMost,
		CantBeHealed,
		DamageBonusAddEncounterType,
		AddStatusOnTargetOnAttackInEncounter,
		CantAddStatusInEncounterType
	}

	public NewCombatModifier.ModifierType Modifier;

	public NewCombatModifier.ModifierType2 Modifier2;

	public NewCombatTargetSpec.CombatTarget Target;

	public NewCombatEffectSpec.EffectSource Source;

	public NewCombatManager.ExpireTime Expires_OLD;

	/// <summary>
	/// What each entry means depends on the modifier kind. Each copy below gets its own list, so
	/// editing one instance's parameters never changes the template's.
	/// </summary>
	public List<int> Parameters;

	public int IDOwner;

	public int TurnStarted;

	public int TurnExpires;

	public NewCombatManager.CombatSide SideStarted_OLD;

	public NewCombatModifier()
	{
	}

	/// <summary>
	/// TurnExpires keeps its default of 0; use the overload below to set it. Throws
	/// ArgumentNullException if the template's Parameters is null, because a List&lt;int&gt; cannot
	/// be built from a null collection.
	/// </summary>
	public NewCombatModifier(NewCombatModifier baseModifier, int owner, int turn, NewCombatEffectSpec.EffectSource source)
	{
		this.Modifier = baseModifier.Modifier;
		this.Modifier2 = baseModifier.Modifier2;
		this.Target = baseModifier.Target;
		// Source comes from the argument rather than the template, while Target and Expires_OLD
		// are copied.
		this.Source = source;
		this.Expires_OLD = baseModifier.Expires_OLD;
		this.Parameters = new List<int>(baseModifier.Parameters);
		this.IDOwner = owner;
		this.TurnStarted = turn;
	}

	public NewCombatModifier(NewCombatModifier baseModifier, int owner, int turn, int expires, NewCombatEffectSpec.EffectSource source)
	{
		this.Modifier = baseModifier.Modifier;
		this.Modifier2 = baseModifier.Modifier2;
		this.Target = baseModifier.Target;
		this.Source = source;
		this.Expires_OLD = baseModifier.Expires_OLD;
		this.Parameters = new List<int>(baseModifier.Parameters);
		this.IDOwner = owner;
		this.TurnStarted = turn;
		this.TurnExpires = expires;
	}

	/// <summary>
	/// True for exactly the first six ModifierType members, MissAttackOnTarget through BonusOnRoll.
	/// CantBeTargeted and every later member return false.
	/// </summary>
	public static bool IsAffectingAttack(NewCombatModifier.ModifierType mod)
	{
		return mod == NewCombatModifier.ModifierType.MissAttackOnTarget || mod == NewCombatModifier.ModifierType.ReturnDamage || mod == NewCombatModifier.ModifierType.DiceSideDisabled || mod == NewCombatModifier.ModifierType.BonusOnAttackRoll || mod == NewCombatModifier.ModifierType.CantRollDice || mod == NewCombatModifier.ModifierType.BonusOnRoll;
	}
}
