/*
 * Supplies per-component update callbacks for the combat screen. Each callback takes one GUI
 * component and sets its sprite, text, color, material, visibility or tooltip from combat manager
 * state and from GUI settings held in singletons. The end-of-combat popup pieces share the cached
 * currentSpec field: whichever of the name, title, description or back callbacks runs first after
 * the result leaves Deployment and Going picks a results spec, and the others reuse it so every
 * piece shows the same popup. The overlay, radial mask and icon callbacks all build the actor's
 * shown statuses with GetStatusesWithOverlay, then pick a layout from the status count and the
 * component's UIIndex.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Smooth.Slinq;
using UnityEngine;

public partial class Combat2GUIManager : GUIManager {

    /// <summary>
    /// The empty slot box uses the highlight sprite when it is the static highlight object or when
    /// its UIIndex equals ParentActorSelected; otherwise it uses the idle sprite.
    /// </summary>
    private void UpdateDeckActorSlotBox(CombatSpriteGUIComponent guiComp) {
        guiComp.Change(StaticObjectHighlight == guiComp.gameObject || ParentActorSelected == guiComp.UIIndex ? Singleton<CombatGUISingleton>.Instance.DeploymentCrewSlotEmptyBoxHighlight : Singleton<CombatGUISingleton>.Instance.DeploymentCrewSlotEmptyBoxIdle);
        guiComp.SetTooltipText(GetTooltip(tp_COMBATDEPLOYMENTSLOT_01));
    }

    private void UpdatePhaseName(CombatTextGUIComponent guiComp) {
        // The first phase element whose Phase equals the current combat result supplies the name;
        // when none matches, the text is set to empty.
        CombatPhaseGUIElements guiSpec = Singleton<CombatGUISingleton>.Instance.CombatPhaseElements.Slinq().FirstOrDefault(p => p.Phase == CombatManager.Result);
        if (guiSpec == null) {
            guiComp.Change(string.Empty);
            return;
        }
        guiComp.Change(guiSpec.Name);
    }

    /// <summary>
    /// A spec qualifies when at least one entry in its EnemyCategories or EnemyActors is present
    /// among the enemy-side actors, and its Victories and Results lists both contain the current
    /// values. For example, with a single enemy whose only category is SeaCreature, a spec listing
    /// SeaCreature with the matching victory and result qualifies even if its EnemyActors list is
    /// empty. One qualifying spec is then chosen at random.
    /// </summary>
    private CombatResultsSpec GetEndPopupResult() {
        List<NewCombatActorSpec.ActorCategory> enemyCategories = new List<NewCombatActorSpec.ActorCategory>();
        CombatManager.Actors.Slinq().Where(a => a.Side == NewCombatManager.CombatSide.Enemy).ToList()
            .ForEach(a => enemyCategories.AddRange(CombatUtils.GetActorCategories(a)));
        // Several enemies can share a category, so the gathered list is de-duplicated before
        // matching.
        enemyCategories = enemyCategories.Slinq().Distinct().ToList();
        List<NewCombatActorSpec.ActorType> enemyActors = CombatManager.Actors.Slinq().Where(a => a.Side == NewCombatManager.CombatSide.Enemy).Select(a => a.Actor).ToList();
        List<CombatResultsSpec> allowedSpecs = Singleton<CombatGUISingleton>.Instance.CombatResultsSpecs.Slinq().Where(s =>
            (s.EnemyCategories.Slinq().Count(c => enemyCategories.Contains(c)) > 0 || s.EnemyActors.Slinq().Count(c => enemyActors.Contains(c)) > 0) &&
            s.Victories.Slinq().Contains(CombatManager.Victory) && s.Results.Slinq().Contains(CombatManager.Result)
        ).ToList();
        // When no spec qualifies, a warning is logged and the first configured spec is used
        // instead; First throws if CombatResultsSpecs is empty.
        if (allowedSpecs.Count == 0) {
            Debug.LogWarning("Unable to find popup for end result");
            return Singleton<CombatGUISingleton>.Instance.CombatResultsSpecs.Slinq().First();
        }
        return Utils.GetRandomListElement(allowedSpecs);
    }

    /// <summary>
    /// A spec is picked only while currentSpec is null and the combat has left Deployment and
    /// Going. The caching keeps one random choice stable across frames and across all popup
    /// components.
    /// </summary>
    private void PickEndPopupResult() {
        if (currentSpec == null && CombatManager.Result != NewCombatManager.CombatResult.Deployment && CombatManager.Result != NewCombatManager.CombatResult.Going) {
            currentSpec = GetEndPopupResult();
        }
    }

    private void UpdateEndPopupName(CombatTextGUIComponent guiComp) {
        // The name component is hidden during deployment and while combat is still going.
        guiComp.gameObject.SetActive(CombatManager.Result != NewCombatManager.CombatResult.Deployment && CombatManager.Result != NewCombatManager.CombatResult.Going);
        PickEndPopupResult();
        if (currentSpec != null) guiComp.Change(currentSpec.EndPopupName);
    }

    private void UpdateEndPopupTitle(CombatTextGUIComponent guiComp) {
        PickEndPopupResult();
        if (currentSpec != null) guiComp.Change(currentSpec.EndPopupTitle);
    }

    private void UpdateEndPopupDescription(CombatTextGUIComponent guiComp) {
        PickEndPopupResult();
        if (currentSpec != null) guiComp.Change(currentSpec.EndPopupDescription);
    }

    private void UpdateEndPopupCloseBack(CombatSpriteGUIComponent guiComp) {
        guiComp.Change(StaticObjectHighlight == guiComp.gameObject ? Singleton<PostCombatGUISingleton>.Instance.CloseBackgroundSelected : Singleton<PostCombatGUISingleton>.Instance.CloseBackgroundUnselected);
    }

    private void UpdateEndPopupCloseOverlay(CombatSpriteGUIComponent guiComp) {
        // The blinking overlay is shown only when the parent close button is not the highlighted
        // object and BlinkCloseVictoryPopup is set.
        guiComp.gameObject.SetActive(StaticObjectHighlight != guiComp.transform.parent.gameObject && BlinkCloseVictoryPopup);
    }

    private void UpdateEndPopupCloseText(CombatTextGUIComponent guiComp) {
        guiComp.ChangeColor(StaticObjectHighlight == guiComp.gameObject ? Singleton<CombatGUISingleton>.Instance.SelectedColor : Singleton<CombatGUISingleton>.Instance.UnselectedColor);
    }

    private void UpdateEndPopupBack(CombatSpriteGUIComponent guiComp) {
        PickEndPopupResult();
        if (currentSpec != null) guiComp.Change(currentSpec.EndPopupBack);
    }

    /// <summary>
    /// Returns the actor's statuses whose GUI element has an Overlay or BigOverlay and is marked as
    /// a full overlay, in StatusElements order.
    /// </summary>
    private List<NewCombatStatusSpec.StatusType> GetStatusesWithFullOverlay(NewCombatActor actor) {
        List<StatusGUIElements> allowedSpecs = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq()
            .Where(s => (s.Overlay != null || s.BigOverlay != null) && CombatManager.HasStatus(s.Status2, actor.ID) && s.IsFullOverlay)
            .ToList();
        return allowedSpecs.Slinq().Select(s => s.Status2).ToList();
    }

    /// <summary>
    /// Same filter as the full-overlay helper above, but keeps only elements that are not full
    /// overlays.
    /// </summary>
    private List<NewCombatStatusSpec.StatusType> GetStatusesWithImageOverlay(NewCombatActor actor) {
        List<StatusGUIElements> allowedSpecs = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq()
            .Where(s => (s.Overlay != null || s.BigOverlay != null) && CombatManager.HasStatus(s.Status2, actor.ID) && !s.IsFullOverlay)
            .ToList();
        return allowedSpecs.Slinq().Select(s => s.Status2).ToList();
    }

    /// <summary>
    /// Collects every status the actor has whose element defines an overlay. If any of them is a
    /// full overlay, all non-full ones are removed, so the two kinds are never shown together. For
    /// example, statuses A (full) and B (image) give [A], while B and C (both image) give [B, C].
    /// </summary>
    private List<NewCombatStatusSpec.StatusType> GetStatusesWithOverlay(NewCombatActor actor) {
        List<StatusGUIElements> allowedSpecs = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq()
            .Where(s => (s.Overlay != null || s.BigOverlay != null) && CombatManager.HasStatus(s.Status2, actor.ID)).ToList();
        if (allowedSpecs.Slinq().Count(s => s.IsFullOverlay) > 0) {
            allowedSpecs.RemoveAll(s => !s.IsFullOverlay);
        }
        return allowedSpecs.Slinq().Select(s => s.Status2).ToList();
    }

    /// <summary>
    /// Actors in the SeaCreature or Indigenous category use the big card, and therefore the Big
    /// overlay materials.
    /// </summary>
    private bool IsBigActorCard(NewCombatActor actor) {
        var actorCategories = CombatUtils.GetActorCategories(actor).Slinq();
        return actorCategories.Count(c => c == NewCombatActorSpec.ActorCategory.SeaCreature || c == NewCombatActorSpec.ActorCategory.Indigenous) > 0;
    }

    private void UpdateStatusOverlay(CombatSpriteGUIComponent guiComp) {
        var actor = GetActorFromComponent(guiComp);
        // With no actor, the collider is also disabled so the hidden overlay cannot respond to the
        // pointer.
        if (actor == null) {
            guiComp.gameObject.SetActive(false);
            guiComp.SetTooltipText(string.Empty);
            guiComp.GetComponent<BoxCollider2D>().enabled = false;
            return;
        }
        guiComp.gameObject.SetActive(true);
        var statuses = GetStatusesWithOverlay(actor);
        // One status uses its own overlay material. Two or three statuses use a shared split
        // material whose color slots are filled per status. Zero or more than three statuses hide
        // the overlay.
        if (statuses.Count == 1) {
            var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
            guiComp.ChangeMaterial(IsBigActorCard(actor) ? guiSpec.BigOverlay : guiSpec.Overlay);
        } else {
            bool doColorChange = false;
            if (statuses.Count == 2) {
                guiComp.ChangeMaterial(IsBigActorCard(actor) ? Singleton<CombatGUISingleton>.Instance.BigStatusOverlay2Split : Singleton<CombatGUISingleton>.Instance.StatusOverlay2Split);
                doColorChange = true;
            } else if (statuses.Count == 3) {
                guiComp.ChangeMaterial(IsBigActorCard(actor) ? Singleton<CombatGUISingleton>.Instance.BigStatusOverlay3Split : Singleton<CombatGUISingleton>.Instance.StatusOverlay3Split);
                doColorChange = true;
            } else {
                if (statuses.Count > 3) {
                    Debug.LogWarning("More than 3 statuses with overlay!");
                }
                guiComp.gameObject.SetActive(false);
            }
            if (doColorChange) {
                // Slot i takes the color of statuses[i], so OverlayParamNames must hold at least
                // three names for the three-way split.
                for (int i = 0; i < statuses.Count; ++i) {
                    var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[i]);
                    guiComp.ChangeColorProperty(OverlayParamNames[i], guiSpec.OverlayColor);
                }
            }
        }
        // The collider is enabled whenever the actor has at least one overlay status.
        guiComp.GetComponent<BoxCollider2D>().enabled = statuses.Count > 0;
        StringBuilder sb = new StringBuilder(200);
        // Tooltip lines are built only during Deployment or Going; after that the tooltip is set
        // to empty. The output is a header line followed by one line per status with its italic
        // name and description.
        if (CombatManager.Result == NewCombatManager.CombatResult.Deployment || CombatManager.Result == NewCombatManager.CombatResult.Going) {
            if (statuses.Count > 0) {
                sb.AppendLine(GetTooltip(tp_COMBATSTATUS_01));
            }
            for (int i = 0; i < statuses.Count; ++i) {
                // First throws if a shown status has no entry in StatusSpecs.
                var spec = CombatSpecs.StatusSpecs.Slinq().First(s => s.Status == statuses[i]);
                sb.AppendLine(GetFilledTooltip(tp_COMBATSTATUS_00, spec.Name.ToItalic(), spec.Description));
            }
        }
        // TrimEnd drops the newline left by the last AppendLine.
        guiComp.SetTooltipText(sb.TrimEnd().ToString());
    }

    private void UpdateStatusOverlayTop(CombatSpriteGUIComponent guiComp) {
        var actor = GetActorFromComponent(guiComp);
        if (actor == null) {
            guiComp.gameObject.SetActive(false);
            return;
        }
        // The top layer is shown only for player actors that are not highlighted, and only while
        // BlinkPlayerStatuses is set.
        guiComp.gameObject.SetActive(actor.Side == NewCombatManager.CombatSide.Player && !IsActorHighlight(actor) && BlinkPlayerStatuses);
    }

    private void UpdateStatusRadialMask(CombatSpriteGUIComponent guiComp) {
        // The mask is hidden at the start of each update and re-enabled below only for the slot
        // that matches the current layout.
        guiComp.gameObject.SetActive(false);
        var actor = GetActorFromComponent(guiComp);
        if (actor == null) {
            return;
        }
        var statuses = GetStatusesWithOverlay(actor);
        if (statuses.Count == 1) {
            var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
            // Slot mapping: UIIndex 0 is used for a single full overlay, 1 for a single image
            // overlay, 2 and 3 for two statuses, and 4 to 6 for three statuses. For example, with
            // two statuses, UIIndex 3 shows the second status's radial mask.
            if (guiComp.UIIndex == 0 && guiSpec.IsFullOverlay || guiComp.UIIndex == 1 && !guiSpec.IsFullOverlay) {
                guiComp.ChangeMaterial(guiSpec.RadialMask);
                guiComp.gameObject.SetActive(true);
            }
        } else if (statuses.Count == 2) {
            if (guiComp.UIIndex == 2) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
                guiComp.ChangeMaterial(guiSpec.RadialMask);
                guiComp.gameObject.SetActive(true);
            } else if (guiComp.UIIndex == 3) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[1]);
                guiComp.ChangeMaterial(guiSpec.RadialMask);
                guiComp.gameObject.SetActive(true);
            }
        } else if (statuses.Count == 3) {
            if (guiComp.UIIndex == 4) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
                guiComp.ChangeMaterial(guiSpec.RadialMask);
                guiComp.gameObject.SetActive(true);
            } else if (guiComp.UIIndex == 5) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[1]);
                guiComp.ChangeMaterial(guiSpec.RadialMask);
                guiComp.gameObject.SetActive(true);
            } else if (guiComp.UIIndex == 6) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[2]);
                guiComp.ChangeMaterial(guiSpec.RadialMask);
                guiComp.gameObject.SetActive(true);
            }
        }
    }

    private void UpdateStatusIcon(CombatSpriteGUIComponent guiComp) {
        var actor = GetActorFromComponent(guiComp);
        if (actor == null) {
            // The cast to Sprite selects the Change overload that takes a sprite.
            guiComp.Change((Sprite)null);
            return;
        }
        // Uses the same UIIndex slot mapping as the radial mask. Slots that do not match the
        // current layout are given a null sprite rather than being deactivated.
        var statuses = GetStatusesWithOverlay(actor);
        if (statuses.Count == 1) {
            var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
            if (guiComp.UIIndex == 0 && guiSpec.IsFullOverlay || guiComp.UIIndex == 1 && !guiSpec.IsFullOverlay) {
                guiComp.Change(guiSpec.Icon);
                // The icon tint comes from the status element, so icons sharing one sprite can
                // still be told apart by color.
                guiComp.ChangeColor(guiSpec.IconColor);
            } else {
                guiComp.Change((Sprite)null);
            }
        } else if (statuses.Count == 2) {
            if (guiComp.UIIndex == 2) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
                guiComp.Change(guiSpec.Icon);
                guiComp.ChangeColor(guiSpec.IconColor);
            } else if (guiComp.UIIndex == 3) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[1]);
                guiComp.Change(guiSpec.Icon);
                guiComp.ChangeColor(guiSpec.IconColor);
            } else {
                guiComp.Change((Sprite)null);
            }
        } else if (statuses.Count == 3) {
            if (guiComp.UIIndex == 4) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[0]);
                guiComp.Change(guiSpec.Icon);
                guiComp.ChangeColor(guiSpec.IconColor);
            } else if (guiComp.UIIndex == 5) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[1]);
                guiComp.Change(guiSpec.Icon);
                guiComp.ChangeColor(guiSpec.IconColor);
            } else if (guiComp.UIIndex == 6) {
                var guiSpec = Singleton<CombatGUISingleton>.Instance.StatusElements.Slinq().FirstOrDefault(e => e.Status2 == statuses[2]);
                guiComp.Change(guiSpec.Icon);
                guiComp.ChangeColor(guiSpec.IconColor);
            } else {
                guiComp.Change((Sprite)null);
            }
        } else {
            // No overlay status, or more than three, leaves every icon slot empty.
            guiComp.Change((Sprite)null);
        }
    }

    private void UpdateHelp(CombatSpriteGUIComponent guiComp) {
        // When tutorial popups cannot be shown, the button uses the disabled sprite and the
        // matching tooltip. Otherwise it switches between the highlight and idle sprites according
        // to StaticObjectHighlight.
        if (!SimEventManager.CanShowTutorialPopup()) {
            guiComp.Change(Singleton<TutorialPopupGUISingleton>.Instance.HelpDisabled);
            guiComp.SetTooltipText(GetTooltip(tp_HELP_01));
        } else {
            guiComp.Change(StaticObjectHighlight == guiComp.gameObject ? Singleton<TutorialPopupGUISingleton>.Instance.HelpHighlight : Singleton<TutorialPopupGUISingleton>.Instance.HelpIdle);
            guiComp.SetTooltipText(GetTooltip(tp_HELP_00));
        }
    }

}
