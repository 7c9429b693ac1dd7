/*
 * Maps combat GUI components to the combat objects they show and to the transforms their visuals
 * should sit under, and switches the combat backgrounds on or off. Command components resolve to
 * card-slot transforms picked from the issuer's side, its targets and the command's place in a
 * target's offensive list; the same place also selects a z-order. Actor components resolve through
 * their parent background and name components: the background's GUI index picks an actor category,
 * and the name's GUI index is a position in that category's actor list. Parent components and
 * actors are memoized in actorComponentCache and actorCache, and InvalidateActorCache forces
 * actors to be looked up again. Every index computation removes out-of-combat enemies from the
 * Indigenous, SeaCreature and PirateGuard lists, so all of these methods must filter the same way
 * for positions to line up.
 */
using System.Collections.Generic;
using UnityEngine;
using Smooth.Slinq;
using System;

public partial class Combat2GUIManager : GUIManager
{
    /// <summary>
    /// Returns the dice tooltip for tooltip components; otherwise returns the active object of a
    /// card slot. Player-issued commands use the issuer's assignable slot. Commands aimed at any
    /// card of the issuer's own side use the issuer's defensive slot. Any other command uses an
    /// offensive slot on the first target's card. Returns null when there is no command, no target,
    /// or the command is missing from the target's offensive list.
    /// </summary>
    private Transform GetCommandParentTransformFromGUIComponent(GUIComponent guiComp)
    {
        bool tooltip;
        NewCombatCommand command = GetCommandFromGUIComponent(guiComp, out tooltip);
        if (command == null)
        {
            return null;
        }

        if (tooltip)
        {
            return DiceTooltip.transform;
        }

        // First expects the issuer to still be present in CombatManager.Actors.
        NewCombatActor commandIssuer = CombatManager.Actors.Slinq().First(a => a.ID == command.IDIssuer);
        NewCombatActor commandIssuerParent = CombatUtils.GetActorOrParent(commandIssuer.ID);
        // The card index comes from the issuer's parent, so a child actor shares its parent's
        // card.
        int issuerCardIndex = CombatUtils.GetActorCardIndex(commandIssuerParent);
        bool onSea = CombatUtils.IsCombatOnSea();

        if (commandIssuer.Side == NewCombatManager.CombatSide.Player)
        {
            List<NewCombatActor> playerActorAndSiblings = CombatUtils.GetActorAndSiblings(commandIssuer);
            // The issuer's position among its siblings selects which assignable slot on that card
            // it uses.
            int issuerIndex = playerActorAndSiblings.IndexOf(commandIssuer);
            // OnDeck == !onSea picks the slot set for the current layout, deck or sea.
            var issuerCardSlot = CardSlots.Slinq().First(s => s.Type == CardSlot.SlotType.AssignableSlot
                && s.ActorIndex == issuerCardIndex
                && s.Index == issuerIndex
                && s.OnDeck == !onSea);
            // A slot can hold several objects; the first one active in the hierarchy is the one
            // the current layout shows.
            return issuerCardSlot.SlotObjects.Slinq().First(s => s.activeInHierarchy).transform;
        }

        // Holds the IDs of the issuer's own side's cards, so a target found here sends the command
        // to a defensive slot.
        List<int> enemyActorIDs = CombatUtils.GetActorCards(commandIssuer.Side).Slinq().Select(a => a.ID).ToList();
        if (command.IDTargets.Slinq().Count(t => enemyActorIDs.Contains(t)) > 0)
        {
            var issuerCardSlot = CardSlots.Slinq().First(s => s.Type == CardSlot.SlotType.DefensiveSlot
                && s.ActorIndex == issuerCardIndex
                && s.OnDeck == !onSea);
            return issuerCardSlot.SlotObjects.Slinq().First(s => s.activeInHierarchy).transform;
        }

        if (command.IDTargets.Count > 0)
        {
            NewCombatActor target = CombatUtils.GetActorOrParent(CombatManager.Actors.Slinq().First(a => a.ID == command.IDTargets[0]));
            int targetCardIndex = CombatUtils.GetActorCardIndex(target);

            List<NewCombatCommand> targetOffensiveCommands = GetOffensiveCommandsToTarget(target);
            // The slot index is the command's position among the commands aimed at this target.
            // For example, the second command aimed at a target goes to offensive slot index 1.
            int commandIndex = targetOffensiveCommands.IndexOf(command);
            if (commandIndex == -1)
            {
                Debug.LogError("Offensive command error");
                return null;
            }

            CardSlot targetedCardSlot = CardSlots.Slinq().First(s => s.Type == CardSlot.SlotType.OffensiveSlot
                && s.ActorIndex == targetCardIndex
                && s.Index == commandIndex
                && s.OnDeck == !onSea);

            return targetedCardSlot.SlotObjects.Slinq().First(s => s.activeInHierarchy).transform;
        }

        return null;
    }

    /// <summary>
    /// Tooltip components are never selectable for z-ordering, even when their command would be.
    /// </summary>
    private bool IsCommandSelectableForZOrder(GUIComponent guiComp)
    {
        bool tooltip;
        NewCombatCommand command = GetCommandFromGUIComponent(guiComp, out tooltip);

        return !tooltip && IsCommandSelectableForZOrder(command);
    }

    /// <summary>
    /// True only during deck combat, for enemy-issued commands that hit at least one player actor
    /// and that appear in the offensive list of the first target or its parent. GetCommandZOrder
    /// relies on this check, so that commandIndex is a valid slot position.
    /// </summary>
    private bool IsCommandSelectableForZOrder(NewCombatCommand command)
    {
        if (command == null)
        {
            return false;
        }

        if (CombatUtils.IsCombatOnSea())
        {
            return false;
        }

        NewCombatActor issuer = CombatManager.Actors.Slinq().First(a => a.ID == command.IDIssuer);
        if (issuer.Side == NewCombatManager.CombatSide.Player)
        {
            return false;
        }

        List<NewCombatActor> targets = CombatManager.Actors.Slinq().Where(a => command.IDTargets.Contains(a.ID)).ToList();
        if (targets.Count == 0 || targets.Slinq().FirstOrDefault(t => t.Side == NewCombatManager.CombatSide.Player) == null)
        {
            return false;
        }

        // This uses the first target, which need not be the player target found just above.
        NewCombatActor target = CombatUtils.GetActorOrParent(CombatManager.Actors.Slinq().First(a => a.ID == command.IDTargets[0]));
        List<NewCombatCommand> command3s = GetOffensiveCommandsToTarget(target);
        int commandIndex = command3s.IndexOf(command);
        if (commandIndex == -1)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// This overload passes on only the command and drops the tooltip flag.
    /// </summary>
    private int GetCommandZOrder(GUIComponent guiComp)
    {
        bool tooltip;
        NewCombatCommand command = GetCommandFromGUIComponent(guiComp, out tooltip);
        return GetCommandZOrder(command);
    }

    /// <summary>
    /// Returns 0 for commands that cannot be selected and 3 while the command is being resolved.
    /// Otherwise it returns the configured z-order for the command's slot position under the
    /// currently selected offensive slot.
    /// </summary>
    private int GetCommandZOrder(NewCombatCommand command)
    {
        if (command == null)
        {
            return 0;
        }

        if (!IsCommandSelectableForZOrder(command))
        {
            return 0;
        }

        if (CombatManager.IsCommandBeingResolved(command))
        {
            return 3;
        }

        NewCombatActor target = CombatUtils.GetActorOrParent(CombatManager.Actors.Slinq().First(a => a.ID == command.IDTargets[0]));
        List<NewCombatCommand> command3s = GetOffensiveCommandsToTarget(target);
        int commandIndex = command3s.IndexOf(command);

        // For example, with OffensiveCommandSelectedIndex 1 and the command at position 0, this
        // returns ZOrders[0] of the entry whose IndexSelected is 1. Each entry's ZOrders must
        // cover every slot position.
        CommandZOrder zOrderEntry = CommandZOrders.Slinq().First(c => c.IndexSelected == OffensiveCommandSelectedIndex);
        return zOrderEntry.ZOrders[commandIndex];
    }

    /// <summary>
    /// Finds the anchor for one effect element of a command. The CommandTransformAnchors component
    /// above the GUI element holds entries keyed by element index and by how many effect elements
    /// the command type shows, so the same element index can have different anchors for different
    /// effect counts. Returns null with no command, no anchors, or an element index past the effect
    /// count.
    /// </summary>
    private Transform GetCommandEffectParentTransformFromGUIComponent(GUIComponent guiComp)
    {
        bool tooltip;
        NewCombatCommand command = GetCommandFromGUIComponent(guiComp, out tooltip);
        if (command == null)
        {
            return null;
        }

        var anchors = guiComp.gameObject.GetComponentInParents<CommandTransformAnchors>();
        if (anchors == null)
        {
            return null;
        }

        // First expects a CommandGUIElements entry for every command type that reaches this
        // method.
        CommandGUIElements guiElems = Singleton<CombatGUISingleton>.Instance.CommandsElements.Slinq().First(c => c.Command2 == command.CommandType);
        if (guiComp.GetGuiIndex() >= guiElems.EffectElements.Length)
        {
            return null;
        }

        CommandTransformEntry transformEntry = anchors.Entries.Slinq().First(e => e.Index == guiComp.GetGuiIndex() && e.Count == guiElems.EffectElements.Length);
        return transformEntry.Anchor.transform;
    }

    /// <summary>
    /// Memoizes the nearest parent sprite with the ActorBackground type for each component. The
    /// cache list is searched linearly. A null ParentBackground is searched for again on every
    /// call, so components without such a parent repeat the parent search each time.
    /// </summary>
    private CombatSpriteGUIComponent GetActorBackgroundComponentFromComponent(GUIComponent guiComp)
    {
        ActorComponentCache componentCache = actorComponentCache.Slinq().FirstOrDefault(c => c.Component == guiComp);
        if (componentCache == null)
        {
            componentCache = new ActorComponentCache();
            componentCache.Component = guiComp;
            actorComponentCache.Add(componentCache);
        }
        if (componentCache.ParentBackground == null)
        {
            var comps = guiComp.gameObject.GetComponentsInParents<CombatSpriteGUIComponent>();
            componentCache.Component = guiComp;
            componentCache.ParentBackground = comps.Slinq().FirstOrDefault(c => c.GUIType == CombatGUIType.ActorBackground);
        }

        return componentCache.ParentBackground;
    }

    /// <summary>
    /// Follows the same caching pattern as the background lookup, for the parent ActorName text
    /// component.
    /// </summary>
    private CombatTextGUIComponent GetActorNameComponentFromComponent(GUIComponent guiComp)
    {
        ActorComponentCache componentCache = actorComponentCache.Slinq().FirstOrDefault(c => c.Component == guiComp);
        if (componentCache == null)
        {
            componentCache = new ActorComponentCache();
            componentCache.Component = guiComp;
            actorComponentCache.Add(componentCache);
        }
        if (componentCache.ParentName == null)
        {
            var comps = guiComp.gameObject.GetComponentsInParents<CombatTextGUIComponent>();
            componentCache.Component = guiComp;
            componentCache.ParentName = comps.Slinq().FirstOrDefault(c => c.GUIType == CombatGUIType.ActorName);
        }

        return componentCache.ParentName;
    }

    /// <summary>
    /// Follows the same caching pattern as the background lookup, for the parent ActorButton
    /// component.
    /// </summary>
    private CombatButtonGUIComponent GetActorButtonComponentFromComponent(GUIComponent guiComp)
    {
        ActorComponentCache componentCache = actorComponentCache.Slinq().FirstOrDefault(c => c.Component == guiComp);
        if (componentCache == null)
        {
            componentCache = new ActorComponentCache();
            componentCache.Component = guiComp;
            actorComponentCache.Add(componentCache);
        }
        if (componentCache.ParentButton == null)
        {
            var comps = guiComp.gameObject.GetComponentsInParents<CombatButtonGUIComponent>();
            componentCache.Component = guiComp;
            componentCache.ParentButton = comps.Slinq().FirstOrDefault(c => c.GUIType == CombatGUIType.ActorButton);
        }

        return componentCache.ParentButton;
    }

    public NewCombatActor GetActorFromComponent(GUIComponent guiComp)
    {
        bool tmp;
        return GetActorFromComponent(guiComp, out tmp);
    }

    /// <summary>
    /// Keeps the cache entries, which are keyed by background and name component, but clears their
    /// actors and marks them invalid, so the next GetActorFromComponent call recomputes them.
    /// </summary>
    public void InvalidateActorCache()
    {
        actorCache.Slinq().ForEach(a =>
        {
            a.Actor = null;
            a.Invalid = true;
        });
    }

    /// <summary>
    /// The result is cached per background/name pair. A cached actor is returned directly. A null
    /// actor with Invalid false means an earlier lookup found no actor, so null is returned without
    /// recomputing. On any cache hit onDeploymentWindow stays false, because only a fresh lookup
    /// sets it.
    /// </summary>
    public NewCombatActor GetActorFromComponent(GUIComponent guiComp, out bool onDeploymentWindow)
    {
        onDeploymentWindow = false;
        var actorBackComp = GetActorBackgroundComponentFromComponent(guiComp);
        if (actorBackComp == null)
        {
            return null;
        }
        var actorNameComp = GetActorNameComponentFromComponent(guiComp);
        if (actorNameComp == null)
        {
            return null;
        }

        ActorCache component = actorCache.Slinq().FirstOrDefault(c => c.ParentBackground == actorBackComp && c.ParentName == actorNameComp);
        if (component == null)
        {
            component = new ActorCache();
            component.ParentBackground = actorBackComp;
            component.ParentName = actorNameComp;
            component.Invalid = true;
            actorCache.Add(component);
        }
        if (component.Actor != null)
        {
            return component.Actor;
        }
        else if (component.Invalid == false)
        {
            return null;
        }
        // The entry is marked valid before the lookup, so every null result below stays cached
        // until InvalidateActorCache runs.
        component.Invalid = false;

        // The background's GUI index picks the category through ActorCategories, and First expects
        // a mapping for it.
        NewCombatActorSpec.ActorCategory category = ActorCategories.Slinq().First(c => c.GuiIndex == actorBackComp.GetGuiIndex()).Category;
        List<NewCombatActor> actors = CombatUtils.GetActorsOfCategory(category);
        if (category == NewCombatActorSpec.ActorCategory.Indigenous
            || category == NewCombatActorSpec.ActorCategory.SeaCreature
            || category == NewCombatActorSpec.ActorCategory.PirateGuard)
        {
            // During deployment these enemy categories show no actor, and this null result is
            // cached.
            if (CombatManager.Result == NewCombatManager.CombatResult.Deployment)
            {
                component.Actor = null;
                return null;
            }
            List<NewCombatActor> outOfCombat = CombatUtils.GetActorsOutOfCombat(NewCombatManager.CombatSide.Enemy);
            actors.RemoveAll(a => outOfCombat.Contains(a));
        }
        // A name index one past the last actor is the extra deployment slot. For example, with
        // three crew members at indices 0 to 2, the name component at index 3 shows the actor
        // selected for deployment. Indices further out have no actor.
        if (actorNameComp.GetGuiIndex() > actors.Count)
        {
            component.Actor = null;
            return null;
        }
        else if (actorNameComp.GetGuiIndex() == actors.Count)
        {
            if (CombatManager.Result == NewCombatManager.CombatResult.Deployment
                && category == NewCombatActorSpec.ActorCategory.CrewMember)
            {
                // A DeployActorSelected of -1 means the selection is the actor whose ID is
                // ActorSelected, and it is accepted only if that actor is a crew member.
                if (DeployActorSelected == -1)
                {
                    NewCombatActor actor = CombatManager.Actors.Slinq().FirstOrDefault(a => a.ID == ActorSelected);
                    if (actor != null && CombatUtils.GetActorCategories(actor).Contains(NewCombatActorSpec.ActorCategory.CrewMember))
                    {
                        onDeploymentWindow = true;
                        component.Actor = actor;
                        return actor;
                    }
                    else
                    {
                        component.Actor = null;
                        return null;
                    }
                }
                else if (DeployActorSelected < DeployableActors.Count)
                {
                    onDeploymentWindow = true;
                    component.Actor = DeployableActors[DeployActorSelected];
                    return DeployableActors[DeployActorSelected];
                }
            }
            return null;
        }

        NewCombatActor res = actors[actorNameComp.GetGuiIndex()];
        component.Actor = res;
        return res;
    }

    /// <summary>
    /// Uses the same selection rule as the deployment slot in GetActorFromComponent, but without
    /// the crew-member check on ActorSelected.
    /// </summary>
    public NewCombatActor GetDeploymentSelectedActor()
    {
        if (DeployActorSelected == -1)
        {
            return CombatManager.Actors.Slinq().FirstOrDefault(a => a.ID == ActorSelected);
        }
        else if (DeployActorSelected < DeployableActors.Count)
        {
            return DeployableActors[DeployActorSelected];
        }
        return null;
    }

    /// <summary>
    /// Does the reverse of GetActorFromComponent. It takes the first of the actor's categories
    /// whose filtered list contains the actor. It then finds the name components under backgrounds
    /// with that category's GUI index, and returns the one whose GUI index equals the actor's
    /// position. A crew member missing from the list during deployment maps to the extra slot at
    /// index Count.
    /// </summary>
    public GameObject GetActorGameObjectFromActor(NewCombatActor actor)
    {
        NewCombatActorSpec.ActorCategory actorCategory = CombatUtils.GetActorCategories(actor).Slinq().First(c =>
        {
            var list = CombatUtils.GetActorsOfCategory(c);
            if (c == NewCombatActorSpec.ActorCategory.Indigenous
            || c == NewCombatActorSpec.ActorCategory.SeaCreature
            || c == NewCombatActorSpec.ActorCategory.PirateGuard)
            {
                List<NewCombatActor> outOfCombat = CombatUtils.GetActorsOutOfCombat(NewCombatManager.CombatSide.Enemy);
                list.RemoveAll(a => outOfCombat.Contains(a));
            }

            return list.Contains(actor);
        });
            int actorBackCompGuiIndex = ActorCategories.Slinq().First(a => a.Category == actorCategory).GuiIndex;
        List<NewCombatActor> actorsInCategory = CombatUtils.GetActorsOfCategory(actorCategory);
        if (actorCategory == NewCombatActorSpec.ActorCategory.Indigenous
            || actorCategory == NewCombatActorSpec.ActorCategory.SeaCreature
            || actorCategory == NewCombatActorSpec.ActorCategory.PirateGuard)
        {
            List<NewCombatActor> outOfCombat = CombatUtils.GetActorsOutOfCombat(NewCombatManager.CombatSide.Enemy);
            actorsInCategory.RemoveAll(a => outOfCombat.Contains(a));
        }
        // This also fills actorComponentCache for every ActorName component it checks.
        List<GUIComponent> actorNameComps = GetGUIComponentsByID((int)CombatGUIType.ActorName, false).Slinq().Where(c => GetActorBackgroundComponentFromComponent(c.component).GetGuiIndex() == actorBackCompGuiIndex).Select(c => c.component).ToList();

        int index = actorsInCategory.IndexOf(actor);
        if (CombatManager.Result == NewCombatManager.CombatResult.Deployment
            && actorCategory == NewCombatActorSpec.ActorCategory.CrewMember
            && index == -1)
        {
            index = actorsInCategory.Count;
        }
        // First expects a name component at that index in the current layout.
        var guiComp = actorNameComps.Slinq().First(c => c.GetGuiIndex() == index);
        return guiComp.gameObject;
    }

    /// <summary>
    /// Resolves the actor's parent transform in the same order GetActorFromComponent resolves the
    /// actor. The extra deployment slot uses DeploymentSelectedActorBase. A child actor uses the
    /// ChildActorTransforms entry for its card index and sibling position. A player actor during
    /// deck deployment uses the three-card parent layout. Any other actor uses the layout entry
    /// matching its side's card count.
    /// </summary>
    private Transform GetActorParentTransform(GUIComponent guiComp)
    {
        var actorBackComp = GetActorBackgroundComponentFromComponent(guiComp);
        if (actorBackComp == null)
        {
            return null;
        }
        var actorNameComp = GetActorNameComponentFromComponent(guiComp);
        if (actorNameComp == null)
        {
            return null;
        }

        NewCombatActorSpec.ActorCategory category = ActorCategories.Slinq().First(c => c.GuiIndex == actorBackComp.GetGuiIndex()).Category;
        List<NewCombatActor> actors = CombatUtils.GetActorsOfCategory(category);
        if (category == NewCombatActorSpec.ActorCategory.Indigenous
            || category == NewCombatActorSpec.ActorCategory.SeaCreature
            || category == NewCombatActorSpec.ActorCategory.PirateGuard)
        {
            List<NewCombatActor> outOfCombat = CombatUtils.GetActorsOutOfCombat(NewCombatManager.CombatSide.Enemy);
            actors.RemoveAll(a => outOfCombat.Contains(a));
        }
        // These index checks mirror GetActorFromComponent, so the extra slot resolves here without
        // going through the actor cache.
        if (actorNameComp.GetGuiIndex() > actors.Count)
        {
            return null;
        }
        int whichChoosen = actorNameComp.GetGuiIndex();
        if (whichChoosen == actors.Count)
        {
            if (CombatManager.Result == NewCombatManager.CombatResult.Deployment
                && category == NewCombatActorSpec.ActorCategory.CrewMember)
            {
                return DeploymentSelectedActorBase.transform;
            }
            return null;
        }

        bool onSea = CombatUtils.IsCombatOnSea();
        NewCombatActor actor = GetActorFromComponent(guiComp);
        if (actor == null)
        {
            return null;
        }

        // An IDParentActor other than -1 marks a child actor, which is placed relative to its
        // parent's card.
        if (actor.IDParentActor != -1)
        {
            int parentIndex = CombatUtils.GetActorCardIndex(actor);
            List<NewCombatActor> children = CombatUtils.GetActorAndSiblings(actor);
            int childIndex = children.IndexOf(actor);

            GameObject childGameObject = ChildActorTransforms.Slinq().First(t => t.parentIndex == parentIndex && t.childIndex == childIndex).Object;
            return childGameObject.transform;
        }
        else if (CombatManager.Result == NewCombatManager.CombatResult.Deployment
            && actor.Side == NewCombatManager.CombatSide.Player
            && !onSea)
        {
            int parentIndex = CombatUtils.GetActorCardIndex(actor);
            // During deck deployment, player cards always use the layout entry with parentsCount
            // 3, whatever their actual number.
            GameObject deployStageObject = ParentActorTransforms.Slinq().First(t => t.parentIndex == parentIndex && t.parentsCount == 3 && t.onSea == onSea && t.side == actor.Side).Object;
            return deployStageObject.transform;
        }
        else
        {
            int parentIndex = CombatUtils.GetActorCardIndex(actor);
            // For example, with two enemy cards this looks up the entry whose parentsCount is 2
            // for the enemy side and current terrain.
            int parentCount = CombatUtils.GetActorCards(actor.Side).Count;
            GameObject parentObject = ParentActorTransforms.Slinq().First(t => t.parentIndex == parentIndex && t.parentsCount == parentCount && t.onSea == onSea && t.side == actor.Side).Object;
            return parentObject.transform;
        }
    }

    /// <summary>
    /// Unlike the actor lookups, this parent search is not cached.
    /// </summary>
    private CombatSpriteGUIComponent GetDeployActorComponentFromComponent(GUIComponent guiComp)
    {
        var comps = guiComp.gameObject.GetComponentsInParents<CombatSpriteGUIComponent>();
        return comps.Slinq().FirstOrDefault(c => c.GUIType == CombatGUIType.DeployActorBackground);
    }

    /// <summary>
    /// Maps the GUI index of the nearest DeployActorBackground parent directly into
    /// DeployableActors. Returns null outside deployment, without such a parent, or when the index
    /// is past the end of the list.
    /// </summary>
    private NewCombatActor GetDeployActorFromComponent(GUIComponent guiComp)
    {
        if (CombatManager.Result != NewCombatManager.CombatResult.Deployment)
        {
            return null;
        }

        var comp = GetDeployActorComponentFromComponent(guiComp);
        if (comp == null)
        {
            return null;
        }

        if (comp.GetGuiIndex() >= DeployableActors.Count)
        {
            return null;
        }

        NewCombatActor res = DeployableActors[comp.GetGuiIndex()];
        return res;
    }

    /// <summary>
    /// Shows this component only if its UIIndex equals the water or deck background index that
    /// matches the current terrain. Then it activates only the CombatBackground objects whose
    /// terrain and condition both match the current combat and hides all the others.
    /// </summary>
    private void UpdateBackground(CombatSpriteGUIComponent guiComp)
    {
        bool onSea = CombatUtils.IsCombatOnSea();
        int background = onSea ? Singleton<CombatGUISingleton>.Instance.WaterBackgroundIndex : Singleton<CombatGUISingleton>.Instance.DeckBackgroundIndex;
        guiComp.gameObject.SetActive(background == guiComp.UIIndex);

        foreach(CombatBackground b in BackgroundObjects)
        {
            b.GameObject.SetActive(b.OnSea == onSea && CombatManager.ConditionPot == b.Condition);
        }
    }
}
