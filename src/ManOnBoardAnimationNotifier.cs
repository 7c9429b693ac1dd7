/*
 * Holds handlers for a man's throw, jump-out and rope-cut moments; the man entity is taken from
 * the parent object in Awake. The throw handlers turn the man toward the boat's target, within a
 * maximum angle, and then reset him. The toss, jump and cut handlers pass the event on to the
 * boat's ThrowHarpoon effect or current command.
 */
using UnityEngine;

public class ManOnBoardAnimationNotifier : MonoBehaviour
{
    private ManOnBoardCombatEntity entity;

    public float HarpoonerThrowMaxAngle = 45f;

    void Awake()
    {
        entity = base.transform.parent.GetComponent<ManOnBoardCombatEntity>();
    }

    void OnThrowStart()
    {
        Vector2 dir = (entity.Whaleboat.GetTarget() - (Vector2)entity.transform.position).normalized;
        float angle = Vector2.Angle(entity.Direction, dir);
        float angleCCW = entity.Direction.AngleCCW(dir);

        // Beyond the max angle, the turn is replaced by the max angle, with its sign taken
        // from whether the CCW angle exceeds 180.
        if (angle > HarpoonerThrowMaxAngle)
        {
            // With the default of 45, a CCW angle of 300 becomes 315 and one of 90 becomes 45.
            angleCCW = angleCCW > 180 ? 360 - HarpoonerThrowMaxAngle : HarpoonerThrowMaxAngle;
        }

        entity.gameObject.transform.localEulerAngles = new Vector3(0, 0, -angleCCW);
    }

    void OnThrowEnd()
    {
        entity.gameObject.transform.localEulerAngles = new Vector3(0, 0, 0);
    }

    void OnTossHarpoon()
    {
        ThrowHarpoonCombatEffect effect = (ThrowHarpoonCombatEffect)entity.Whaleboat.GetEffect(CombatManager.Effect.ThrowHarpoon);
        effect.OnHarpoonThrow();
    }

    void OnJumpOutStart()
    {
        // The null check only covers a boat with no current command.
        AbandonWhaleboatCombatCommand jump = (AbandonWhaleboatCombatCommand)entity.Whaleboat.CurrentCommand;
        if (jump != null)
        {
            jump.OnJumpStart(entity);
        }
    }

    void OnCutRopeStart()
    {
        CutRopeCombatCommand cut = (CutRopeCombatCommand)entity.Whaleboat.CurrentCommand;
        if (cut != null)
        {
            cut.OnRopeCut();
        }
    }
}
