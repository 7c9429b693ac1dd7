/*
 * Forwards hover and left clicks on this object to the manager, tagged with TextIndex; a click
 * counts only while the pointer is inside.
 */
using UnityEngine;

public class FinalSplashScreenTextController : MonoBehaviour 
{
    public FinalSplashScreenTextManager Manager;

    public int TextIndex;

    bool inside = false;

    void OnMouseEnter()
    {
        Manager.OnMouseEnterText(TextIndex);
        inside = true;
    }
    void OnMouseExit()
    {
        Manager.OnMouseExitText();
        inside = false;
    }

    void Update()
    {

        if(inside && Input.GetMouseButtonDown(0))
            Manager.OnClick(TextIndex);

    }
}
