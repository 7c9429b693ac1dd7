using UnityEngine;

// overboard just chains another effect, so we can override the turn neccessities of the main class
public class CapsizedCombatEffect : OverboardCombatEffect
{
  // max yaw angle
  public float MaxYawAngle;
  public float CollisionResponseDuration;

  float EndTime;

  Quaternion startRotation;
  Quaternion endRotation;

  bool firstTurn;

  public CapsizedCombatEffect(CombatEntity en) : base(en)
  {
    this.firstTurn = true;
    this.MaxYawAngle = 45.0f;
    this.CollisionResponseDuration = 0.3f;
  }

  public override CombatManager.Effect GetEffectType()
  {
    return CombatManager.Effect.Capsized;
  }

  public override string GetEffectName()
  {
    return "Capsized";
  }

  // apply preview rotation only when first shown, this should avoid glitched boxes on starting effects
  public override Vector2[] GetFutureBox( float time )
  {
    if( firstTurn )
    {
      // Fraction in 0..1 of the StartTime to EndTime window. Example: start 0.2 and end 0.5 at
      // time 0.35 gives 0.5.
      float currentFactor  = Mathf.Clamp01((time - StartTime)/(EndTime-StartTime));
      Vector3 rotatedPoint = Vector3.Lerp(StartPosition,EndPosition, currentFactor);
      var rotatedVec = Vector2.right.Rotate(Quaternion.Slerp(startRotation,endRotation,currentFactor).eulerAngles.z);

      return entity.gameObject.GetTransformedCollider((Vector2)rotatedPoint,(Vector2)rotatedVec);
    }
    else
    {
      // After the first turn the preview uses the unrotated starting box.
      return entity.GetStartingBox();
    }
  }

  public override void OnStartSimulation()
  {
    this.firstTurn = false;
  }

  public override void OnAdd()
  {
    base.OnAdd();

    // record start rotation
    startRotation = entity.transform.localRotation;

    // calculate rotation
    var rotation = startRotation.eulerAngles; // keep RHS rotation here

    // randomly rotate along yaw axis
    rotation.z += Random.Range(-MaxYawAngle,MaxYawAngle);

    endRotation = Quaternion.Euler(rotation);

    // EndTime is capped at 1, so a StartTime above 0.7 shortens the window.
    EndTime = Mathf.Min(1.0f, this.StartTime + CollisionResponseDuration);
  }

  public override void OnUpdate( float time )
  {
    if( firstTurn )
    {
      // obtain current local percentage factor (should be in 0..1 range) and pass to the accelCurve anim curve to apply position acceleration
      float currentFactor  = Mathf.Clamp01((time - StartTime)/(EndTime-StartTime));
      // The curve reshapes the linear fraction before it is used to interpolate.
      currentFactor = Singleton<CombatConfig>.Instance.AccelOnStart.Evaluate(currentFactor);

      // interpolate using a linear curve
      var currentLocalPoint = Vector3.Lerp(StartPosition,EndPosition, currentFactor);
      entity.transform.position = currentLocalPoint;

      // interpolate using slerp to avoid weird rotations
      entity.transform.localRotation = Quaternion.Slerp(startRotation,endRotation, currentFactor);
    }
  }

  public override void OnEndSimulation()
  {}
}
