/*
 * Runs the player's deployment for a combat and defines the GUI component kinds, input cases and
 * overlay positions the manager works with. Units move between two lists: CombatManager.Actors
 * holds what is in combat and DeployableActors is the pool still to place. Clear, last-used,
 * auto-assign and predeploy each take units out of combat and back into the pool, or look units up
 * in the pool, then hand them to DeployWhaleboats at sea or DeployDeck on land. After the lists
 * change they call InvalidateActorCache. LateUpdate clears hover highlights, fires pending
 * animator triggers and can skip deployment by calling Continue once the combat is idle.
 */
#region

using System;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

#endregion

public partial class Combat2GUIManager : GUIManager
{
    /// <summary>
    /// Kinds of GUI component; SetComponentsDirty takes one of these so only components of that
    /// kind are redrawn.
    /// </summary>
    public enum CombatGUIType
    {
        CombatBackground,
        RandomConditionName,
        RandomConditionDescription,
        VictoryConditionDescription,
        RoundDescription,
        EndPopupCloseButton,
        CommandButton,
        ActorDiceButton,
        ActorDiceSideButton,
        CommandBackground,
        CommandBack,
        CommandName,
        CommandDescription,
        StatusOverlay,
        ActorBackground,
        ActorName,
        ActorImage,
        ActorSilhouette,
        ActorClass,
        ActorAge,
        ActorHealthBar,
        ActorHealth,
        ActorAbilityIcon,
        ActorAbilityName,
        ActorAbilityDescription,
        ActorClassIcon,
        ActorLevelBack,
        ActorLevel,
        ActorAbilityBack,
        ActorDiceSide,
        CommandButton_OLD,
        ActorDiceIcon,
        ContinueButton,
        ContinueBack,
        ContinueText,
        MenuButton,
        MenuBack,
        MenuText,
        RetreatButton,
        RetreatBack,
        RetreatText,
        ActorButton,
        DeployActorBackground,
        DeployActorName,
        DeployActorClass,
        DeployActorLevel,
        DeployActorHealthLong,
        DeployActorHealth,
        DeployActorHealthBar,
        DeployActorButton,
        DeploymentWindow,
        AssignButton,
        AssignBack,
        AssignText,
        UnassignButton,
        UnassignBack,
        UnassignText,
        AutoAssignButton,
        AutoAssignBack,
        AutoAssignText,
        ClearButton,
        ClearBack,
        ClearText,
        ActorSlotText,
        PhaseName,
        OverlayBack,
        ConditionPopupBack,
        VictoryConditionPopupBack,
        RollingDice,
        HitTextStart,
        EndPopupBack,
        EndPopupName,
        EndPopupTitle,
        EndPopupDescription,
        EndPopupCloseBack,
        EndPopupCloseText,
        StatusOverlay_OLD,
        StatusRadialMask,
        StatusIcon,
        StaticStatusIcon,
        DeckActorSlotButton,
        DeckActorSlotBox,
        DeployActorOverlay,
        ActorSlotOverlay,
        ContinueOverlay,
        ActorOverlay,
        StatusOverlayTop,
        ActorDiceOverlay,
        CommandOverlay,
        EndPopupCloseOverlay,
        AssignOverlay,
        HelpButton,
        HelpIcon,
        LockedActorOverlay,
        CommandEffectNoise,
        CommandEffectIcon,
        CommandEffectValue,
        ActorTransformParent,
        FastenRope,
        FastenRopeHandle,
        ActorContour,
        RandomConditionHighlight,
        LightningEffect,
        ActorAbilityHighlight,
        StatusHighlight,
        LastUsedButton,
        LastUsedBack,
        LastUsedText
    }

    public enum SpecialInputCaseType
    {
        None,
        ClickOnDiceSide
    }

    public enum OverlayIconPosition
    {
        FullCard,
        OnlyImage,
        FirstSplit2,
        SecondSplit2,
        FirstSplit3,
        SecondSplit3,
        ThirdSplit3
    }

    #region Public Methods

    /// <summary>
    /// Empties the current player deployment into the pool, then lets AutoassignHelper choose units
    /// and deploys its choice; includeCaptain false keeps captains out of that choice only.
    /// </summary>
    public void AutoAssign(bool includeCaptain)
    {
        //elimino dal combattimento le carte dei giocatori

        List<NewCombatActor> toRemove = new List<NewCombatActor>();


        // At sea a deployed unit is one attached to a parent (IDParentActor != -1); on land it is
        // any actor on side 0. Both skip UndeployableActors, so those stay in combat.
        if (CombatUtils.IsCombatOnSea())
        {
            toRemove.AddRange(CombatManager.Actors.Slinq().Where(a => a.IDParentActor != -1 && !UndeployableActors.Contains(a)).ToList());
        }
        else
        {
            toRemove.AddRange(CombatManager.Actors.Slinq().Where(a => a.Side == 0 && !UndeployableActors.Contains(a)).ToList());
        }

        // Detaching here stops these units from matching the sea filter above as deployed once
        // they are back in the pool.
        toRemove.ForEach(
            a => { a.IDParentActor = -1; }
        );


        CombatManager.Actors.RemoveAll(a => toRemove.Contains(a));

        DeployableActors.AddRange(toRemove);

        //preparo la lista di quelli assegnabili
        var _deployableActors = new List<NewCombatActor>(DeployableActors);

        // Captains are removed from the copy only, so they remain in DeployableActors and can
        // still be placed by hand.
        if (!includeCaptain)
        {
            _deployableActors.RemoveAll(a => a.Actor == NewCombatActorSpec.ActorType.Captain);
        }

        //lo invio ad autoassign
        if (CombatUtils.IsCombatOnSea())
        {
            // The number of Whaleboat actors now in combat tells the helper how many groups it may
            // fill.
            var assignedUnits = AutoassignHelper.GetAutoAssignWhaleboats(_deployableActors, CombatManager.Actors.Slinq().Count(a => a.Actor == NewCombatActorSpec.ActorType.Whaleboat));

            DeployWhaleboats(assignedUnits);
        }
        else
        {
            var assignedUnits = AutoassignHelper.GetAutoAssignDeck(_deployableActors);

            DeployDeck(assignedUnits);
        }


        InvalidateActorCache();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Undeploys through the card at ParentActorSelected and returns false if CanClearDeployment
    /// refuses. At sea every unit whose parent is that card goes back to the pool and the card
    /// itself stays; on land only that card goes back.
    /// </summary>
    private bool OnClearClick(CombatButtonGUIComponent guiComp)
    {
        var playerCards = CombatUtils.GetActorCards(NewCombatManager.CombatSide.Player);

        if (!CanClearDeployment())
        {
            return false;
        }

        var unit = playerCards[ParentActorSelected];

        var toRemove = new List<NewCombatActor>();


        if (CombatUtils.IsCombatOnSea())
        {
            //in caso di combat navale devo eliminare tutte le unita che appartengono al giocatore
            toRemove.AddRange(CombatManager.Actors.Slinq().Where(a => a.IDParentActor == playerCards[ParentActorSelected].ID).ToList());
        }
        else
        {
            //prendo solo quella scelta
            toRemove.Add(unit);
        }

        toRemove.ForEach(
            a =>
            {
                // Unlike AutoAssign this also sets ID to -1, so the unit no longer matches any
                // IDParentActor lookup made by ID.
                a.IDParentActor = -1;
                a.ID = -1;
            }
        );

        CombatManager.Actors.RemoveAll(a => toRemove.Contains(a));

        DeployableActors.AddRange(toRemove);

        // The selected actor may just have left combat, so the selection is dropped.
        ActorSelected = -1;

        InvalidateActorCache();

        SetAllComponentsDirty();

        return true;
    }

    /// <summary>
    /// Hands the end of combat to NavCombatManager, then marks every component for redraw.
    /// </summary>
    private bool OnEndPopupCloseClick(CombatButtonGUIComponent guiComp)
    {
        NavCombatManager.OnCombatFinished2();

        SetAllComponentsDirty();

        return true;
    }

    /// <summary>
    ///     Preleva dal db l'ultimo setup. Se ci sono toglie i presenti
    ///     poi deployia
    /// </summary>
    /// <param name="guiComp"></param>
    /// <returns></returns>
    private bool OnLastUsedClick(CombatButtonGUIComponent guiComp)
    {
        // Empties the current deployment as AutoAssign does, with no captain filter, then
        // redeploys the saved setup.
        if (!CanDeployLastUsed())
        {
            return false;
        }


        //togli i deployati e refresha le carte
        List<NewCombatActor> toRemove = new List<NewCombatActor>();

        if (CombatUtils.IsCombatOnSea())
        {
            toRemove.AddRange(CombatManager.Actors.Slinq().Where(a => a.IDParentActor != -1 && !UndeployableActors.Contains(a)).ToList());
        }
        else
        {
            toRemove.AddRange(CombatManager.Actors.Slinq().Where(a => a.Side == 0 && !UndeployableActors.Contains(a)).ToList());
        }

        toRemove.ForEach(
            a => { a.IDParentActor = -1; }
        );


        CombatManager.Actors.RemoveAll(a => toRemove.Contains(a));

        DeployableActors.AddRange(toRemove);

        // The group count passed in is the whaleboat count at sea and 1 on land. The result is one
        // list of IDRef values per group.
        var lastDeployment = Singleton<DBUtils>.Instance.LoadLastDeployment(DeployableActors, CombatUtils.GetEncounterType(),
            CombatUtils.IsCombatOnSea() ? Singleton<DBUtils>.Instance.GetWhaleboatCount() : 1);

        //deploya
        if (CombatUtils.IsCombatOnSea())
        {
            // Each saved IDRef becomes the first pool actor with that IDRef, keeping the saved
            // grouping for DeployWhaleboats.
            var res = lastDeployment.Slinq().Select(wh => wh.Slinq().Select(id => DeployableActors.Slinq().First(a => a.IDRef == id)).ToList()).ToList();

            DeployWhaleboats(res);
        }
        else
        {
            // On land only the first saved group is used, matching the single group requested
            // above.
            var deck = lastDeployment[0].Slinq().Select(id => DeployableActors.Slinq().First(a => a.IDRef == id)).ToList();

            DeployDeck(deck);
        }

        InvalidateActorCache();

        SetAllComponentsDirty();

        return true;
    }

    private bool OnActorDoubleClick(CombatButtonGUIComponent guiComp)
    {
        return true;
    }

    private bool OnDeployActorDoubleClick(CombatButtonGUIComponent guiComp)
    {
        return true;
    }

    /// <summary>
    /// Drops every animation instance tied to the component, so LateUpdate no longer tracks it.
    /// </summary>
    public void OnAnimationEnd(GUIComponent component)
    {
        AnimationInstances.RemoveAll(i => i.Component == component);
    }

    public void OnEffectStartAnimationEnd(NewCombatEffect effect)
    {
        SetAllComponentsDirty();
    }

    public void OnEffectEndAnimationEnd(NewCombatEffect effect)
    {
        SetAllComponentsDirty();
    }

    /// <summary>
    /// Splits the IDRef list in order into groups of at most three and deploys them as whaleboat
    /// crews. For example 7 ids give groups of 3, 3 and 1. curIdx starts at -1, so the first id
    /// always opens a new group.
    /// </summary>
    public List<List<NewCombatActor>> PredeploySea(int[] actors)
    {
        var groups = new List<List<NewCombatActor>>();

        int curIdx = -1;

        for (var i = 0; i < actors.Length; i++)
        {
            if (curIdx < 0 || curIdx >= groups.Count || groups[curIdx].Count == 3)
            {
                //aggiungi non ce;
                groups.Add(new List<NewCombatActor>());
                curIdx++;
            }

            // Looks up the pool actor with this IDRef; if an id repeats, the same actor is added
            // again.
            var actor = DeployableActors.Slinq().First(a => a.IDRef == actors[i]);

            groups[curIdx].Add(actor);
        }

        DeployWhaleboats(groups);

        InvalidateActorCache();

        return groups;
    }

    /// <summary>
    /// Like PredeploySea but puts every listed actor into a single deck group, in the order given.
    /// </summary>
    public List<NewCombatActor> PredeployDeck(int[] actors)
    {
        var deploymentgroup = new List<NewCombatActor>();

        for (var i = 0; i < actors.Length; i++)
        {
            var actor = DeployableActors.Slinq().First(a => a.IDRef == actors[i]);

            deploymentgroup.Add(actor);
        }

        DeployDeck(deploymentgroup);

        InvalidateActorCache();

        return deploymentgroup;
    }

    /// <summary>
    /// Removes from the pool each actor whose IDRef is in the list.
    /// </summary>
    public void RemoveDeployableActors(int[] actors)
    {
        DeployableActors.RemoveAll(a => actors.Slinq().Contains(a.IDRef));
    }

    /// <summary>
    /// Replaces the whole pool with actors built from the hired members.
    /// </summary>
    public void InitDeployingActors()
    {
        DeployableActors = CombatUtils.GetActorsFromHiredMembers();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Resets selection, highlight and animation state for a new combat. The value -1 means nothing
    /// is selected or highlighted. DiceHighlightTime uses float.MaxValue to mean no dice timer.
    /// </summary>
    protected override void Init()
    {
        AssignableTargets = new List<int>();
        CantAssign = false;
        // In a tutorial no deploy actor starts selected; otherwise the first one does.
        DeployActorSelected = gameDB.Tutorial ? -1 : 0;
        // On land, under the CaptainMustBeDeployed rule, selection starts on the card at index 1
        // instead of 0.
        ParentActorSelected = !CombatUtils.IsCombatOnSea() && CombatManager.SpecialRules.Contains(NewCombatSpecialRuleSpec.SpecialRule.CaptainMustBeDeployed) ? 1 : 0;
        ActorSelected = -1;
        DeployActorHighlight = -1;
        ActorHighlight = -1;
        ActorBeingHovered = null;
        ActorDiceSideHighlight = -1;
        CommandBeingHovered = null;
        CommandHighlight = -1;
        DiceHighlightTime = float.MaxValue;

        UndeployableActors = new List<NewCombatActor>();

        // The pool is filled from hired members only during the deployment phase; in any other
        // phase it starts empty.
        if (CombatManager.Result == NewCombatManager.CombatResult.Deployment)
        {
            InitDeployingActors();
        }
        else
        {
            DeployableActors = new List<NewCombatActor>();
        }

        AnimationInstances = new List<NewCombatAnimationInstance>();

        currentSpec = null;

        InvalidateActorCache();

        SetAllComponentsDirty();
    }

    /// <summary>
    /// Clears the actor and dice-side highlights and redraws only the component kinds they affect.
    /// </summary>
    protected override void OnHoverNothing()
    {
        // This block also sets ActorDiceSideHighlight to -1, so when an actor was highlighted the
        // block below is skipped and the command components are not redrawn.
        if (ActorHighlight != -1)
        {
            ActorHighlight = -1;
            ActorDiceSideHighlight = -1;
            ActorBeingHovered = null;
            SetComponentsDirty(CombatGUIType.ActorBackground);
            SetComponentsDirty(CombatGUIType.ActorOverlay);
            SetComponentsDirty(CombatGUIType.ActorDiceSide);
        }

        if (ActorDiceSideHighlight != -1)
        {
            ActorDiceSideHighlight = -1;
            SetComponentsDirty(CombatGUIType.ActorBackground);
            SetComponentsDirty(CombatGUIType.ActorDiceSide);
            SetComponentsDirty(CombatGUIType.CommandBack);
            SetComponentsDirty(CombatGUIType.CommandBackground);
            SetComponentsDirty(CombatGUIType.CommandOverlay);
            SetComponentsDirty(CombatGUIType.CommandName);
            SetComponentsDirty(CombatGUIType.CommandEffectIcon);
            SetComponentsDirty(CombatGUIType.CommandEffectValue);
            SetComponentsDirty(CombatGUIType.CommandEffectNoise);
        }
    }

    /// <summary>
    /// LateUpdate runs after the frame's Update calls. Every highlight is reset here, so a
    /// highlight lasts only while something sets it again each frame.
    /// </summary>
    private void LateUpdate()
    {
        // A right click cancels the command being assigned while the GUI is shown, unless
        // CantCancelCommand blocks it.
        if (IsShown() && Input.GetMouseButtonDown(1) && !CantCancelCommand)
        {
            HideArrow();
            ClearCommandBeingAssigned();
            SetAllComponentsDirty();
        }

        if (CommandHighlight != -1)
        {
            CommandHighlight = -1;
            CommandBeingHovered = null;
            SetComponentsDirty(CombatGUIType.CommandBack);
            SetComponentsDirty(CombatGUIType.CommandBackground);
            SetComponentsDirty(CombatGUIType.CommandOverlay);
            SetComponentsDirty(CombatGUIType.ActorBackground);
            SetComponentsDirty(CombatGUIType.ActorOverlay);
            SetComponentsDirty(CombatGUIType.ActorImage);
            SetComponentsDirty(CombatGUIType.ActorHealthBar);
            SetComponentsDirty(CombatGUIType.ActorHealth);
        }

        // The dice timer is stopped once no dice side is highlighted.
        if (DiceHighlightTime != float.MaxValue && ActorDiceSideHighlight == -1)
        {
            DiceHighlightTime = float.MaxValue;
            SetComponentsDirty(CombatGUIType.ActorDiceSide);
        }

        if (DeployActorHighlight != -1)
        {
            DeployActorHighlight = -1;
            SetComponentsDirty(CombatGUIType.DeployActorBackground);
            SetComponentsDirty(CombatGUIType.DeployActorOverlay);
        }

        if (StaticObjectHighlight != null)
        {
            StaticObjectHighlight = null;
            SetStaticButtonsDirty();
        }

        //gestione animazioni unity3d
        if (AnimationInstances != null)
        {
            foreach (var Instance in AnimationInstances)
            {
                // The Started flag makes each trigger fire only once. The instance stays in the
                // list until OnAnimationEnd removes it.
                if (!Instance.Started)
                {
                    var anim = Instance.Component.GetComponent<Animator>();

                    anim.SetTrigger(Instance.TriggerName);

                    Instance.Started = true;
                }
            }

            // Effect steps advance only while the animation list exists, which Init always sets
            // up.
            UpdateEffectsStep();
        }


        // Skipping waits for the deployment phase to be idle: no busy animation and no effect
        // being resolved or waiting. The flag is cleared first so Continue runs once.
        if (SkipDeployment
            && CombatManager.Result == NewCombatManager.CombatResult.Deployment
            && !IsAnimationBusy()
            && CombatManager.GetEffectsBeingResolved().Count == 0
            && CombatManager.GetEffectsToResolve().Count == 0)
        {
            SkipDeployment = false;
            Continue();
        }
    }



    #endregion

}
