/*
 * Applies statuses to actors with the same field pattern as the AI handler: SetParams stores
 * target, parameter and turn and clears out_Applied, then a parameterless apply method reads those
 * fields and reports through out_Applied.
 */
using System.Linq;
using UnityEngine;

public class CombatActorStatusHandler : MonoBehaviour
{
    private CombatState State;
    private CombatUtils CombatUtils;

    public bool out_Applied;

    private CombatActor in_Target;
    private int in_Parameter;
    private int in_Turn;

    public void Init(CombatUtils utils)
    {
        CombatUtils = utils;
        State = utils.State;
    }

    public void SetParams(CombatActor issuer, CombatActor target, int param, int turn)
    {
        in_Target = target;
        in_Parameter = param;
        in_Turn = turn;

        out_Applied = false;
    }

    //status methods

    //HPDOWN
    public void HPDown_Apply()
    {
        // No lower bound, so HP can go negative.
        in_Target.HP -= in_Parameter;
        out_Applied = true;
    }

    //HPUP
    public void HPUp_Apply()
    {
        // Healing is capped at the actor's maximum: HP 8 with parameter 5 and a maximum of 10
        // gives 10.
        in_Target.HP = Mathf.Min(in_Target.HP + in_Parameter, CombatUtils.GetMaxHealth(in_Target));
        out_Applied = true;
    }

    //BLEEDING
    public void Bleeding_Apply()
    {
        // Bleeding only takes effect from the turn after it was added, and only while the Enemy
        // side is attacking.
        if (State.Turn > in_Turn && State.AttackingSide == CombatState.CombatSide.Enemy)
        {
            in_Target.HP -= in_Parameter;
            out_Applied = true;
        }
        else out_Applied = false;
    }

    //ESCAPING
    public void Escaping_Apply()
    {
        if (State.AttackingSide == CombatState.CombatSide.Enemy)
        {
            CombatUtils.EscapeFromCombat(in_Target);
            out_Applied = true;
        }
        else out_Applied = false;
    }

    //DESTROYED
    public void Destroyed_Apply()
    {
        CombatUtils.EscapeFromCombat(in_Target);
        out_Applied = true;
    }

}
