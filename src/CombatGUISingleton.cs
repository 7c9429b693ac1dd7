/*
 * Holds the combat screen's sprites, materials, colours and texts as serializable records edited
 * in the Unity inspector and gathered on one CombatGUISingleton. Many records carry a pair of
 * keys, one from each of two enum families (Condition and Condition2, Actor and Actor2, and so
 * on), so one entry can be matched under either. Three getters build a value on first read and
 * cache it: two hash tooltip strings into int IDs, and one collects the distinct dice switcher
 * parameter names. The class holds no lookup logic of its own beyond these cached getters.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;


/// <summary>
/// System.Serializable lets Unity save these records and edit them inline in inspector arrays. Each
/// entry pairs one value from each condition enum with the image to show.
/// </summary>
[System.Serializable]
public class RandomConditionGUIElements {
	public CombatRandomCondition.ConditionType Condition;
	public NewCombatConditionSpec.ConditionType Condition2;
	public Sprite Image;
}

[System.Serializable]
public class SpecialActorImage {
	public int Level;
	public Sprite CardImage;
}

[System.Serializable]
public class ActorGUIElements {
	public CombatActorSpec.ActorType Actor;
	public NewCombatActorSpec.ActorType Actor2;
	public Sprite CardImage;
	public Sprite BigCardImage;
	public Sprite Silhouette;
	/// <summary>
	/// Each entry gives the card image to use at one Level for this actor.
	/// </summary>
	public SpecialActorImage[] SpecialCardImages; 
}

[System.Serializable]
public class StatusGUIElements {
	public CombatActorStatus.ActorStatusType Status;
	public NewCombatStatusSpec.StatusType Status2;
	public Sprite StatusOverlay;
	public Sprite StatusBigOverlay;
	public Sprite StatusCrewBack;
	public Sprite StatusBack;
	public string StatusString;
	public bool HasStaticImage;
	public Material Overlay;
	public Material BigOverlay;
	public bool IsFullOverlay;
	public Material RadialMask;
	public Sprite Icon;
	public Color IconColor;
	public Color OverlayColor;
	public int TooltipID;
}

[System.Serializable]
public class CommandEffectGUIElements {
    public Material NoiseMaterial;
	public Sprite Icon;
    /// <summary>
    /// IconScale keeps (1, 1, 1) unless it is set in the inspector.
    /// </summary>
    public Vector3 IconScale = Vector3.one;
    public Sprite OptionalIconDeck;
    public CommandEffectValueString.CommandEffectValueType ValueType;
    public string TooltipID;

    /// <summary>
    /// The getter treats -1 as "not computed yet". If the string's hash happens to be -1, it is
    /// recomputed on every read, but the value returned is still correct.
    /// </summary>
    private int tooltipID = -1;
    public int Tooltip {
        get {
            if ( tooltipID == -1 ) {
                // The tooltip id is derived from the string's hash. string.GetHashCode is not
                // guaranteed to be the same across runtimes or processes, so the result is only
                // comparable with hashes made in the same run.
                tooltipID = TooltipID.GetHashCode();
            }
            return tooltipID;
        }
    }
}

[System.Serializable]
public class CommandGUIElements {
	public NewCombatCommandSpec.CommandType Command2;
	public Material PanelMaterial;
	public CommandEffectGUIElements[] EffectElements;
}

[System.Serializable]
public class CommandEffectValueString
{
    public enum CommandEffectValueType
    {
        None,
        Damage,
        Heal,
    }

    public CommandEffectValueType ValueType;
    /// <summary>
    /// Effects lists the effect types this entry applies to, and StringPattern is the text used for
    /// its ValueType.
    /// </summary>
    public NewCombatEffectSpec.EffectType2[] Effects;
    public string StringPattern;
}

[System.Serializable]
public class DiceGUIElements {
	public CombatAttackDice.FaceType FaceType;
	public NewCombatDice.FaceType FaceType2;
	public Sprite DiceSide;
	public Sprite DiceSideShadowed;
	public Sprite DiceSideHighlight;
    public Sprite SmallDiceSide;
    public Sprite SmallDiceSideHighlight;
}

[System.Serializable]
public class SpecialAbilityGUIElements {
	public CombatAbilitySpec.AbilityType Ability;
	public NewCombatAbilitySpec.AbilityType Ability2;
	public Sprite DiceSide;
	public Sprite DiceSideShadowed;
	public Sprite DiceSideHighlight;
    public Sprite SmallDiceSide;
    public Sprite SmallDiceSideHighlight;
    public Sprite CardIcon;
    public Sprite HighlightEffectSprite;
    public Material ContourMaterial;
    public NewCombatCommandPrerequisite[] Prerequisites;
}

[System.Serializable]
public class CommandScrollGUIElements {
	public bool Left;
	public Sprite Inactive;
	public Sprite Active;
}

[System.Serializable]
public class CombatRoundGUIElements {
	public NewCombatManager.CombatRound Round;
	public string ExecuteText;
    public string ExecuteTooltipID;

    /// <summary>
    /// Same lazy hash as CommandEffectGUIElements.Tooltip: -1 means "not computed yet", and the
    /// value is only valid within one run.
    /// </summary>
    private int ExecuteTooltipHash = -1;
    public int ExecuteTooltip {
        get {
            if ( ExecuteTooltipHash == -1 ) {
                ExecuteTooltipHash = ExecuteTooltipID.GetHashCode();
            }
            return ExecuteTooltipHash;
        }
    }
}

[System.Serializable]
public class CombatPhaseGUIElements {
	public NewCombatManager.CombatResult Phase;
	public string Name;
	public string EndPopupName;
	public string EndPopupTitle;
	public string EndPopupDescription;
	public Sprite EndPopupBack;
}

[System.Serializable]
public class DiceSwitcherInfo
{
    public NewCombatDice.FaceType Side;
    public string SideParamName;
}

[System.Serializable]
public class CombatResultsSpec
{
    /// <summary>
    /// These arrays are filters on the combat outcome. The end popup fields below belong to
    /// whichever spec matches.
    /// </summary>
    public NewCombatManager.CombatResult[] Results;
    /// <summary>
    /// Each array is one filter on the combat outcome, so a spec carries one list per outcome
    /// dimension.
    /// </summary>
    public NewCombatOutcomeSpec.VictoryType[] Victories;
    public NewCombatActorSpec.ActorCategory[] EnemyCategories;
    public NewCombatActorSpec.ActorType[] EnemyActors;

	// Additional specs for end gui
	public string EndPopupName;
	public string EndPopupTitle;
	public string EndPopupDescription;
	public Sprite EndPopupBack;
}

public class CombatGUISingleton : Singleton< CombatGUISingleton > {

	public int WaterBackgroundIndex;
	public int DeckBackgroundIndex;

	public Sprite DeployActorBackgroundUnselected;
	public Sprite DeployActorBackgroundSelected;
	public Sprite DeployActorBackgroundExtended;

	public RandomConditionGUIElements[] RandomConditionElements;

	/// <summary>
	/// Card backgrounds come as arrays for each side, plus a single selected sprite per side.
	/// </summary>
	public Sprite[] CombatCardBackgroundsLeft;
	public Sprite[] CombatCardBackgroundsRight;
	public Sprite CombatCardBackgroundSelectedLeft;
	public Sprite CombatCardBackgroundSelectedRight;

	public ActorGUIElements[] ActorsElements;

	public Sprite CrewLevelBackground;
	public Sprite EnemyLevelBackground;

	public Sprite DiceCrewUnselected;
	public Sprite DiceCrewSelected;

	public Sprite SwapCrewUnselected;
	public Sprite SwapCrewSelected;

	public Sprite[] BoatPositionIcons;

	// Status images
	[HeavyDutyInspector.ReorderableList(true)]
	public List<StatusGUIElements> StatusElements;
	public Sprite StatusCrewBackDefault;
	public Material StatusOverlay2Split;
	public Material StatusOverlay3Split;
	public Material BigStatusOverlay2Split;
	public Material BigStatusOverlay3Split;

	// Actor and Command background
	public Sprite LeftDefaultActorBackUnselected;
	public Sprite LeftDefaultActorBackSelected;
	public Sprite LeftEmptyActorBackUnselected;
	public Sprite LeftEmptyActorBackSelected;
	public Sprite RightDefaultActorBackUnselected;
	public Sprite RightDefaultActorBackSelected;
	public Sprite RightEmptyActorBackUnselected;
	public Sprite RightEmptyActorBackSelected;

	public Sprite LeftDefaultBigActorBackUnselected;
	public Sprite LeftDefaultBigActorBackSelected;
	public Sprite RightDefaultBigActorBackUnselected;
	public Sprite RightDefaultBigActorBackSelected;
	public Sprite EmptyBigActorBack;

	public Sprite DefaultCreatureActorBackUnselected;
	public Sprite DefaultCreatureActorBackSelected;

	public CommandGUIElements[] CommandsElements;

	public CommandEffectValueString[] CommandEffectValueStrings;

	public Sprite CommandSlotUnselected;
	public Sprite CommandSlotSelected;
	public string CommandSlotAttack;
	public string CommandSlotDefense;
	public string CommandSlotSupport;
	public Sprite[] LeftAttackCommandCardBackgrounds;
	public Sprite[] RightAttackCommandCardBackgrounds;
	public Sprite[] LeftNormalCommandCardBackgrounds;
	public Sprite[] RightNormalCommandCardBackgrounds;
	public Sprite AttackCommandCardSelectedBackground;
	public Sprite NormalCommandCardSelectedBackground;
	public Sprite CommandDamageIcon;
	public Sprite CommandEffectIcon;
	public Sprite CancelCommandUnselected;
	public Sprite CancelCommandSelected;

	public DiceGUIElements[] DiceElements;
	public SpecialAbilityGUIElements[] SpecialAbilityElements;
	public Sprite DiceValueBackground;
	public Sprite OptionsUnselected;
	public Sprite OptionsSelected;
	public Sprite RetreatUnselected;
	public Sprite RetreatSelected;
	public Sprite ExecuteUnselected;
	public Sprite ExecuteSelected;
	public Sprite ExecuteDisabled;

	public string PlayerAttacking;
	public string EnemyAttacking;
	public string DamageText;
	public string PlayerAttacking2;
	public string EnemyAttacking2;
	
	public string HPString;
	public string ChanceDeckLabel;
	public string NoSkillDeckLabel;
	public string NoDiceDeckLabel;
	public string EndTurnDeploymentText;
	public string EndTurnCombatText;
	public string CurrentlyPlayingText;
	public string DeploymentText;
	public string RoundNumberText;
	public string RandomConditionText;
	
	// Round / Phase screen texts
	public CombatRoundGUIElements[] PhaseElements;
	public CombatPhaseGUIElements[] CombatPhaseElements;
	public CombatResultsSpec[] CombatResultsSpecs;
	public string DefaultExecuteText;

	public Color DisabledColor;
	public Color SelectedColor;
	public Color UnselectedColor;

	public Sprite AssignUnselected;
	public Sprite AssignSelected;
	public Sprite AssignDisabled;
	public DiceSwitcherInfo[] DiceSwitchers;
    public Color DefaultSpriteColor;
    public Color ShadedSpriteColor;
    public Sprite DeploymentCrewSlotEmptyBoxIdle;
    public Sprite DeploymentCrewSlotEmptyBoxHighlight;
    public Sprite PirateClassIcon;
    public string RetreatSeaText;
	public string RetreatDeckText;

	/// <summary>
	/// Built once and cached. Changing DiceSwitchers afterwards is not reflected until the cache is
	/// cleared.
	/// </summary>
	private string[] allDiceSwitcherNames;
	public string[] AllDiceSwitcherNames {
		get {
			if ( allDiceSwitcherNames == null ) {
				// Several faces can share one parameter name, so names are de-duplicated. Order
				// follows the first occurrence in DiceSwitchers.
				allDiceSwitcherNames = DiceSwitchers.Select( i => i.SideParamName ).Distinct().ToArray();
			}
			return allDiceSwitcherNames;
		}
	}
}
