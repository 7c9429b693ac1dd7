/*
 * Shows the string for the hovered entry in one TextMesh, goes back to Strings[0] on exit, and on
 * click invokes the UnityEvent at that same index.
 */
using UnityEngine;

public class FinalSplashScreenTextManager : MonoBehaviour 
{
    [TextArea]
    public string[] Strings;

    public TextMesh Text;

    public UnityEngine.Events.UnityEvent[] Events;


    int curIndex = 0;
    
    public void OnMouseEnterText(int index)
    {
        Text.text = Strings[index];
    }

    public void OnMouseExitText()
    {
        Text.text = Strings[0];
    }

    public void OnClick(int index)
    {
        Events[index].Invoke();
    }

    public void OpenURL(string URL)
    {
        Application.OpenURL(URL);
    }
    
}
