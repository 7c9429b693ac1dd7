using UnityEngine;

/// <summary>
/// Base of the scene objects that hold a screen's sprites, strings and colours: a singleton that
/// the screen's manager and components read through Instance.
/// </summary>
public class GUIResourceLoader<T> : Singleton<T> where T : MonoBehaviour
{
}
