/*
 * Shows TextRoot for a set time, and DoAction runs the listeners in Action.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TextEffectHandler : MonoBehaviour {

    public UnityEvent Action;
    public GameObject TextRoot;

    public void DoAction()
    {
        Action.Invoke();
    }

    public void Action_AppearForSeconds(float seconds)
    {
        TextRoot.SetActive(true);
        // Each call starts its own coroutine, so overlapping calls hide the text at the earliest
        // pending deadline.
        StartCoroutine(SetGameObjectInactiveDelayed(seconds));
    }

    IEnumerator SetGameObjectInactiveDelayed(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        TextRoot.SetActive(false);
    }
}
