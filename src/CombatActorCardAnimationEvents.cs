/*
 * Defining an empty OnAnimatorMove stops the Animator from applying root motion to this object.
 */
using UnityEngine;

public class CombatActorCardAnimationEvents : MonoBehaviour
{
    public Combat2GUIManager GuiManager;

    private CombatTextGUIComponent ActorComponent;

    private void OnAnimatorMove()
    {
    }
}
