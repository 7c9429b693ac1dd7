/*
 * Drives the visible harpoon. It spawns a harpoon model in a man's right hand, flies it from there
 * to an end point picked by the throw outcome, and then either fixes it onto the whale or removes
 * it. A plain harpoon and a rope harpoon each have their own slot, and isRopeThrownThisTurn
 * selects which one the later calls move. Calls go CreateHarpoon, ThrowHarpoon,
 * UpdateHarpoonPosition, then HarpoonHit or HarpoonDestroy. The rope's line renderer stays on from
 * a rope throw until the rope harpoon is destroyed.
 */
using UnityEngine;

public class HarpoonController : MonoBehaviour
{
    public Transform HarpoonObject;

    public LineRenderer RopeObject;
    public GameObject HarpoonBoatPivot;

    GameObject HarpoonThrown;
    GameObject HarpoonRopeThrown;

    Vector3 HarpoonStartPos;
    Vector3 HarpoonEndPos;

    bool HasRope;
    bool isRopeThrownThisTurn;

    GameObject Target;

    void Awake()
    {
        HarpoonThrown = null;
    }

    public void CreateHarpoon(CombatEntity man, bool withRope)
    {
        Transform harpoon = Instantiate(HarpoonObject);
        GameObject harpoonObj = harpoon.gameObject;

        // The harpoon is parented with zero local offset and rotation, so it follows the hand
        // until it is thrown.
        harpoonObj.transform.parent = man.RightHandSocket.transform;
        harpoonObj.transform.localPosition = Vector3.zero;
        harpoonObj.transform.localEulerAngles = Vector3.zero;

        if (withRope)
            HarpoonRopeThrown = harpoonObj;
        else
            HarpoonThrown = harpoonObj;

    }

    public void ThrowHarpoon(CombatEntity man, CombatEntity target, bool includeRope, HarpoonOutcome harpoonOutcome, float endTime)
    {
        HarpoonStartPos = includeRope ? HarpoonRopeThrown.transform.position : HarpoonThrown.transform.position;
        // HasRope stays true across later plain throws until HarpoonDestroy removes the rope.
        HasRope |= includeRope;
        isRopeThrownThisTurn = includeRope;

        Vector2[] targetBox = target.GetFutureBox(endTime);

        switch (harpoonOutcome)
        {
            case HarpoonOutcome.Miss:
                Vector2 endPos = targetBox[0];

                // Steps from the whale's current position back toward the start in tenths and
                // lands on the first point outside the whale's predicted box, so a miss falls just
                // short of the whale. If every step is inside the box, the box's first corner is
                // used.
                for (float step = 1; step > 0; step -= 0.1f)
                {
                    Vector2 point1 = Vector2.Lerp(HarpoonStartPos, target.transform.position, step);
                    if (!Utils.IsPointInBox(targetBox, point1))
                    {
                        endPos = point1;
                        break;
                    }
                }

                Target = null;
                HarpoonEndPos = endPos;
                break;

            case HarpoonOutcome.Hit:
                HarpoonTargetController htc = target.GetComponent<HarpoonTargetController>();
                // Reserves the attachment point nearest the throw start, then maps its place in
                // the current box onto the predicted box, so the harpoon ends where that point
                // will be at endTime.
                Target = htc.ReserveHarpoonTarget(HarpoonStartPos);
                Vector2[] boTargetBox = target.GetCurrentBox();
                Vector2 normalizedCoords = Utils.GetNormalizedCoords(boTargetBox, Target.transform.position);

                Vector2 point = Utils.GetPointInBox(targetBox, normalizedCoords);

                HarpoonEndPos = point;
                HarpoonEndPos.z = Target.transform.position.z;

                WhaleCombatEntity whale = (WhaleCombatEntity)target;

                // An immersing or immersed whale pushes the end point one unit further along z.
                if ((target.CurrentCommand != null && target.CurrentCommand.GetCommand() == CombatManager.Command.AI_Immerse) || whale.Immersed)
                    HarpoonEndPos.z += 1;

                break;

            case HarpoonOutcome.HitOther:
                HarpoonEndPos = target.transform.position;
                break;
        }

        if (includeRope)
        {
            HarpoonRopeThrown.transform.parent = null;
            HarpoonRopeThrown.transform.right = (HarpoonEndPos - HarpoonStartPos).normalized;
            // The same line renderer is handed to the boat pivot's LinePointController and to the
            // harpoon's, and it gets two vertices for the rope.
            RopeObject.gameObject.SetActive(true);
            RopeObject.SetVertexCount(2);
            HarpoonBoatPivot.GetComponent<LinePointController>().Line = RopeObject;
            HarpoonRopeThrown.GetComponent<LinePointController>().Line = RopeObject;
        }
        else
        {
            HarpoonThrown.transform.parent = null;
            HarpoonThrown.transform.right = (HarpoonEndPos - HarpoonStartPos).normalized;
        }
    }

    public void UpdateHarpoonPosition(float t)
    {
        if (isRopeThrownThisTurn)
            HarpoonRopeThrown.transform.position = Vector3.Lerp(HarpoonStartPos, HarpoonEndPos, t);
        else
            HarpoonThrown.transform.position = Vector3.Lerp(HarpoonStartPos, HarpoonEndPos, t);
    }

    public void CutRope()
    {
        HarpoonDestroy(true);
    }

    /// <summary>
    /// Target is set only by a Hit outcome, so this call must follow a hit.
    /// </summary>
    public void HarpoonHit()
    {
        if (isRopeThrownThisTurn)
        {
            HarpoonRopeThrown.transform.parent = Target.transform;
            HarpoonRopeThrown.transform.localPosition = Vector3.zero;
        }
        else
        {
            HarpoonThrown.transform.parent = Target.transform;
            HarpoonThrown.transform.localPosition = Vector3.zero;
        }
    }

    public void HarpoonDestroy(bool rope)
    {
        if (rope)
            Destroy(HarpoonRopeThrown);
        else
            Destroy(HarpoonThrown);

        // Destroy takes effect at the end of the frame, so the rope harpoon's component is still
        // reachable here.
        if (HasRope && rope)
        {
            HarpoonBoatPivot.GetComponent<LinePointController>().Line = null;
            HarpoonRopeThrown.GetComponent<LinePointController>().Line = null;
            RopeObject.SetVertexCount(0);
            RopeObject.gameObject.SetActive(false);
            HasRope = false;
        }
    }
}
