/*
 * Sets the whale model's local z during immersion and surfacing animations. The start methods turn
 * control on and record the direction, and the end methods turn it off. While control is on,
 * Update reads animator layer 1 each frame and maps the animation's normalized time through
 * zImmersionCurve to a negative depth.
 */
using System;
using UnityEngine;

public class WhaleRootController : MonoBehaviour
{
    public AnimationCurve zImmersionCurve;
    private bool immersionControl;
    private bool immerge;

    private Animator anim;

    private void OnImmersionStart()
    {
        immersionControl = true;
        immerge = true;
    }

    private void OnImmersionEnd()
    {
        immersionControl = false;
    }

    private void OnEmersionStart()
    {
        immersionControl = true;
        immerge = false;
    }

    private void OnEmersionEnd()
    {
        immersionControl = false;
    }

    private void Awake()
    {
        immersionControl = false;

        anim = GetComponent<Animator>();
    }

    private void SetImmersionZ(AnimatorStateInfo animStateInfo, bool immerge)
    {
        // At normalized time 0 the position is left unchanged.
        if (animStateInfo.normalizedTime == 0) return;

        // Immersion plays the curve forward and emersion plays it backward, so at 0.25 of the clip
        // the curve is sampled at 0.25 and 0.75 respectively. The value is then scaled to the last
        // key's time.
        float frameTime = immerge ? animStateInfo.normalizedTime : 1f - animStateInfo.normalizedTime;

        float Z = -zImmersionCurve.Evaluate(frameTime * zImmersionCurve.keys[zImmersionCurve.length - 1].time);
        transform.localPosition = new Vector3(0.0f, 0.0f, Z);
    }

    void Update()
    {
        if (immersionControl)
        {
            AnimatorStateInfo currentState = anim.GetCurrentAnimatorStateInfo(1);
            AnimatorStateInfo nextState = anim.GetNextAnimatorStateInfo(1);
            AnimatorClipInfo[] nextClipInfo = anim.GetCurrentAnimatorClipInfo(1);

            // The next state's timing is used unless the current clip's name ends in Immersion or
            // Surfacing, i.e. until the animator has entered that clip.
            bool isTransitioning = true;

            foreach (AnimatorClipInfo clip in nextClipInfo)
            {
                if (clip.clip.name.EndsWith("Immersion") || clip.clip.name.EndsWith("Surfacing"))
                {
                    isTransitioning = false;
                }
            }

            SetImmersionZ(isTransitioning ? nextState : currentState, immerge);
        }
    }
}
