/*
 * Decides whether a navigation modifier's tooltip may appear, finding the modifier in the game
 * database by the ID on the sibling NavigationModifierComponent.
 */
using UnityEngine;
using System.Linq;
using HeavyDutyInspector;
using System;

public class ModifierTooltipComponent : TooltipComponent
{
    NavigationModifierComponent modifierComp;
    GameDB gameDB;
	GameStaticDB gameStaticDB;

    void Awake()
    {
        modifierComp = GetComponent<NavigationModifierComponent>();
        gameDB = LevelManager.Instance.gameDB;
		gameStaticDB = LevelManager.Instance.gameStaticDB;
    }

    public override bool CanShowTooltip()
    {
        // First throws when no modifier has this ID. Whaling areas also require the whale filter,
        // and the debug show-all flag overrides every check.
        Modifier curModifier = gameDB.Modifiers.Modifiers.First(m => m.ID == modifierComp.ModifierID);
        bool whalingAreasEnabled = true;
        if (ModifierInfo.IsWhalingArea(curModifier.Type))
        {
            whalingAreasEnabled = gameDB.GUIConfig.WhalesFilterActive;
        }
        return ((curModifier.Visible && curModifier.FogOfWarVisible && whalingAreasEnabled) || gameStaticDB.Debug.ShowAllModifiers);
    }
}
