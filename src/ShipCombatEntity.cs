/*
 * Combat entity for the ship. It reports the Ship type and gives an ordered list of commands,
 * which here is always empty. After the base collision handling it plays a hit animation.
 */
using System.Collections.Generic;
using System.Linq;

public class ShipCombatEntity : CombatEntity {
    public ShipCombatEntity() {
    }
    public override CombatManager.Entity GetEntityType() {
        return CombatManager.Entity.Ship;
    }
    public override List<CombatManager.Command> GetAvailableCommands() {
        List<CombatManager.Command> cands = new List<CombatManager.Command>();

        // Orders the commands by their enum value.
        return cands.OrderBy(c => (int)c).ToList();
    }
    public override void OnHit(CombatEntity collided, CollisionRule.MovementReactions Reaction) {
        base.OnHit(collided, Reaction);
        // A man overboard touching the ship does not trigger the hit animation.
        if (collided.GetEntityType() != CombatManager.Entity.ManOverBoard) {
            this.TriggerAnimation(CombatEntity.HitHash);
        }
    }
}
