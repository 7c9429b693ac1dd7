/*
 * A combat effect that ties its entity to a whale by a rope. OnStartSimulation connects the
 * entity's DistanceJoint2D to the whale's Rigidbody2D and switches the entity to colliding,
 * non-kinematic physics. OnPostUpdate turns the entity towards the rope at up to angularVelocity
 * degrees per second. OnEndSimulation deals half the base harpoon damage to the whale and makes
 * the body kinematic again, and OnRemove also clears the joint's connected body. GetFutureBox
 * predicts the entity's position by pulling it to within maxDistance of the centre of the whale's
 * predicted box.
 */
using UnityEngine;

public class TiedCombatEffect : CombatEffect {

	public TiedCombatEffect(CombatEntity en) : base(en) {
		maxDistance = 2.0f;
		angularVelocity = 180;
		// This point is in the entity's local space, 0.56 along its local x axis, and is where the
		// rope attaches.
		ropeAnchor = new Vector2(0.56f, 0f);
	}

	public override CombatManager.Effect GetEffectType() {
		return CombatManager.Effect.Tied;
	}
	public override string GetEffectName() {
		return "Tied";
	}

	public WhaleCombatEntity TiedWhale;

	public Vector2 GetHarpoonDir() {
		// Returns the unit vector from the whale's position to the anchor in world space;
		// OnPostUpdate turns the entity to face the opposite way, towards the whale.
		return ((Vector2)entity.transform.TransformPoint(ropeAnchor) - (Vector2)TiedWhale.transform.position).normalized;
	}

	public float maxDistance;
	public float angularVelocity;
	public Vector2 ropeAnchor;

	public override Vector2[] GetFutureBox(float time) {
		Vector2[] boxWhale = TiedWhale.GetFutureBox(time);
		Vector2 averagePointWhale = Utils.GetAveragePoint(boxWhale);
		Vector2 averagePointAttacker = Utils.GetTrasformedPointWithOffset(ropeAnchor, entity.StartTurnPosition, entity.StartTurnDirection);
		Vector2 diffPoint = averagePointAttacker - averagePointWhale;
		float diff = diffPoint.sqrMagnitude;
		Vector2 startPoint = entity.transform.position;
		Vector2 dirBackward = -diffPoint.normalized;
		// Squared lengths are compared so no square root is needed. With maxDistance 2, a gap of 3
		// (9 > 4) places the start point 2 units from the whale's centre along the same line; a
		// gap of 1 keeps the entity's current position.
		if (diff > Mathf.Pow(maxDistance, 2)) {			
			startPoint = averagePointWhale + (diffPoint.normalized * maxDistance);
		}
		return entity.gameObject.GetTransformedCollider(startPoint, dirBackward);
	}
	public override float GetDistanceForDamageCalculation() {
		return TiedWhale.GetDistanceForDamageCalculation();
	}

	public override void OnAdd() {
		NotifyLog();
	}
	public override void OnRemove() {		
		DistanceJoint2D distanceJoint = entity.GetComponent<DistanceJoint2D>();
		distanceJoint.connectedBody = null;

		entity.SetPhysicsCollision(false);
		entity.GetComponent<Rigidbody2D>().isKinematic = true;
	}

	public override void OnStartSimulation() {
		DistanceJoint2D distanceJoint = entity.GetComponent<DistanceJoint2D>();
		distanceJoint.connectedBody = TiedWhale.GetComponent<Rigidbody2D>();

		entity.SetPhysicsCollision(true);
		entity.GetComponent<Rigidbody2D>().isKinematic = false;
	}
	public override void OnUpdate(float time) {

	}
	public override void OnPostUpdate(float time) {
		// RotateTowards limits how far the entity turns each update: with an UpdateTime of 0.1 and
		// 180 degrees per second, it turns at most 18 degrees.
		Vector3 v = Vector3.RotateTowards(
			entity.Direction,
			-GetHarpoonDir(),
			entity.UpdateTime * angularVelocity * Mathf.Deg2Rad,
			1.0F);

		float newAngleInRads = Vector2.right.AngleCCW(v);
		Vector3 euler = entity.transform.eulerAngles;
		euler.z = newAngleInRads;
		entity.transform.eulerAngles = euler;
	
	}

	public override void OnEndSimulation() {
		// Half of HarpoonBaseDamage is dealt once per simulation, when the simulation ends.
		TiedWhale.DealDamage(entity, Singleton<CombatConfig>.Instance.HarpoonBaseDamage * 0.5f);

		entity.SetPhysicsCollision(false);
		entity.GetComponent<Rigidbody2D>().isKinematic = true;
	}
}
