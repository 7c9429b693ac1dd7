/*
 * An empty OnAnimatorMove keeps the Animator from applying root motion here.
 */
using UnityEngine;

public class CombatCommandCardAnimationEvents : MonoBehaviour
{
    public Combat2GUIManager GuiManager;

    private CombatSpriteGUIComponent CommandComponent;

    private void OnAnimatorMove()
    {
    }
}
