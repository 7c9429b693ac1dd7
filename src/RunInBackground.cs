/*
 * Lets the app keep running while unfocused, either always or, with OnlyInDebug set, only in debug
 * builds.
 */
using UnityEngine;

public class RunInBackground : MonoBehaviour
{
	public bool OnlyInDebug;

    void Awake()
    {
        Application.runInBackground = !OnlyInDebug || Debug.isDebugBuild;
    }
}
