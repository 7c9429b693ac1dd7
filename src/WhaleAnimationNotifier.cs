/*
 * Forwards whale animation callbacks to the WhaleCombatEntity on the parent transform, which is
 * looked up once in Awake. AttackDetection is on between the start and end of an attack.
 */
using UnityEngine;

public class WhaleAnimationNotifier : MonoBehaviour {
    private WhaleCombatEntity entity;
    public WhaleAnimationNotifier() {
    }
    private void Awake() {
        // Needs a WhaleCombatEntity on the parent object, or every later callback will fail.
        entity = base.transform.parent.GetComponent<WhaleCombatEntity>();
    }
    private void OnAnimImmersed() {
        entity.OnAnimImmersed();
    }
    private void OnAnimEmerged() {
        entity.OnAnimEmerged();
    }
    private void OnAttackStart() {
        entity.AttackDetection = true;
    }
    private void OnAttackEnd() {
        entity.AttackDetection = false;
    }
    private void OnAnimReady() {
        entity.OnAnimReady();
    }
}
