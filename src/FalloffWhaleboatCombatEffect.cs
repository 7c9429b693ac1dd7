/*
 * Effect that throws a crew member off his whaleboat. When added, it plays the fall animation for
 * the man's crew position, detaches him from the boat and sets his heading from the boat's. At the
 * end of the simulation the effect removes itself and passes the man, his position and his facing
 * to the combat manager's OverboardMan.
 */
using UnityEngine;

public class FallOffWhaleboatCombatEffect : CombatEffect
{

    static int FalloffHarpoonerHash = Animator.StringToHash("FallOff_Harpooner");
    static int FalloffOarsmanHash = Animator.StringToHash("FallOff_Oarsman");
    static int FalloffHelmsmanHash = Animator.StringToHash("FallOff_Helmsman");

    Vector3 ManOverBoardRotation;

    public FallOffWhaleboatCombatEffect(CombatEntity en) : base(en)
    {
        ManOverBoardRotation = new Vector3(0.0f, 90.0f, 270.0f);
    }

    public override CombatManager.Effect GetEffectType()
    {
        return CombatManager.Effect.FallOffWhaleboat;
    }

    public override string GetEffectName()
    {
        return "Fall off whaleboat";
    }

    public override Vector2[] GetFutureBox(float time)
    {
        return null;
    }


    public override float GetDistanceForDamageCalculation()
    {
        return 0.0f;
    }

    public override void OnAdd()
    {
        ManOnBoardCombatEntity man = (ManOnBoardCombatEntity)entity;

        float angle = 0.0f;
        switch (man.position)
        {
            case ManOnBoardCombatEntity.CrewType.Harpooner:
                entity.TriggerAnimation(FalloffHarpoonerHash);
                angle = man.Whaleboat.transform.eulerAngles.z;
                break;
            case ManOnBoardCombatEntity.CrewType.Oarsman:
                entity.TriggerAnimation(FalloffOarsmanHash);
                // The oarsman's angle is the boat's heading plus 180 degrees; a boat at 30 gives
                // 210.
                angle = man.Whaleboat.transform.eulerAngles.z + 180.0f;
                break;
            case ManOnBoardCombatEntity.CrewType.Helmsman:
                entity.TriggerAnimation(FalloffHelmsmanHash);
                angle = man.Whaleboat.transform.eulerAngles.z;
                break;
        }

        // Once detached he no longer moves with the boat, and the world z angle set below fixes
        // his heading.
        entity.transform.parent = null;
        entity.EntityObject.transform.localEulerAngles = ManOverBoardRotation;
        entity.transform.eulerAngles = new Vector3(0.0f, 0.0f, angle);
        NotifyLog();
    }

    public override void OnRemove()
    {
        return;
    }

    public override void OnStartSimulation()
    {
        return;
    }

    public override void OnUpdate(float time)
    {
        return;
    }

    public override void OnPostUpdate(float time)
    {
        return;
    }

    public override void OnEndSimulation()
    {
        entity.RemoveEffect(GetEffectType());
        ManOnBoardCombatEntity man = (ManOnBoardCombatEntity)entity;
        // The direction is Vector2.right rotated by the man's current z angle, which is the one
        // set in OnAdd unless it was changed since.
        entity.Manager.OverboardMan(man, entity.transform.position, Vector2.right.Rotate(entity.transform.eulerAngles.z));
    }

}
