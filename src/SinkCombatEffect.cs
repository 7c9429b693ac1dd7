/*
 * Effect that sinks a whaleboat. It logs when added, and it removes itself at the end of the
 * simulation while hiding the boat's oars, helm and sinking hull.
 */
using UnityEngine;

public class SinkCombatEffect : CombatEffect {
    public SinkCombatEffect(CombatEntity en) : base(en) {
    }
    public override CombatManager.Effect GetEffectType() {
        return CombatManager.Effect.Sink;
    }
    public override string GetEffectName() {
        return "Sink";
    }
    public override Vector2[] GetFutureBox(float time) {
        // The future box is the entity's collider at its current place with no offset.
        return entity.gameObject.GetTransformedCollider(Vector2.zero);
    }
    public override float GetDistanceForDamageCalculation() {
        return 0f;
    }
    public override void OnAdd() {
        NotifyLog();
    }
    public override void OnRemove() {
    }
    public override void OnStartSimulation() {
    }
    public override void OnUpdate(float time) {
    }
    public override void OnPostUpdate(float time) {
    }
    public override void OnEndSimulation() {
        // The effect removes itself first. The cast that follows assumes the entity is a
        // WhaleboatCombatEntity.
        entity.RemoveEffect(GetEffectType());

        WhaleboatCombatEntity whaleboat = (WhaleboatCombatEntity)entity;
        whaleboat.OarsController.gameObject.SetActive(false);
        whaleboat.HelmController.gameObject.SetActive(false);
        whaleboat.SinkHullController.gameObject.SetActive(false);
    }
}
