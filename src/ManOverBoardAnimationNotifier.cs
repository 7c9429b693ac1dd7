/*
 * Receives animation events on a child object of an overboard crew member and passes them to that
 * member's current command or effect. This keeps throwing, swim hits, boarding and righting in
 * step with the animation frames.
 */
using UnityEngine;

public class ManOverBoardAnimationNotifier : MonoBehaviour
{
    private ManOverBoardCombatEntity entity;

    private void Awake()
    {
        // Every handler below uses this entity, so the parent transform must carry a
        // ManOverBoardCombatEntity.
        entity = transform.parent.GetComponent<ManOverBoardCombatEntity>();
    }

    private void OnThrowStart()
    {
        AmphibiousAttackCombatCommand command = (AmphibiousAttackCombatCommand)entity.CurrentCommand;
        // Turns the swimmer toward the amphibious attack target as the throw begins; the cast
        // expects the current command to be that attack.
        Vector2 aimPosition = ((Vector2)command.GetTarget() - (Vector2)entity.transform.position).normalized;
        entity.Direction = aimPosition;
    }

    private void OnTossHarpoon()
    {
        ThrowHarpoonCombatEffect effect = (ThrowHarpoonCombatEffect)entity.GetEffect(CombatManager.Effect.ThrowHarpoon);
        effect.OnHarpoonThrow();
    }

    private void OnSwimHitCompleted()
    {
        HitCombatEffect effect = (HitCombatEffect)entity.GetEffect(CombatManager.Effect.Hit);
        // When the swim-hit animation finishes and no Hit effect is active, nothing happens.
        if (effect != null)
            effect.OnSwimHitCompleted();
    }

    private void OnGetInStart()
    {
        GetOnBoardCombatCommand command = (GetOnBoardCombatCommand)entity.CurrentCommand;
        if (command != null)
            command.OnGetInStart();
    }

    private void OnRightStart()
    {
        RightWhaleboatCombatCommand command = (RightWhaleboatCombatCommand)entity.CurrentCommand;
        if (command != null)
            command.OnRightStart();
    }
}
