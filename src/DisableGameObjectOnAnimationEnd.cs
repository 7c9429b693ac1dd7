using UnityEngine;

/// <summary>
/// Returns the object to its parent GameObjectFactory when there is one, otherwise just deactivates
/// it.
/// </summary>
public class DisableGameObjectOnAnimationEnd : MonoBehaviour
{

    GameObjectFactory TextFactory;

    void Start()
    {
        TextFactory = GetComponentInParent<GameObjectFactory>();
    }

    public void OnAnimationEnd()
    {
        if (TextFactory != null)
            TextFactory.DestroyObject(gameObject);
        else
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Disabling runs the same cleanup so the factory gets the object back however it was hidden.
    /// </summary>
    void OnDisable()
    {
        OnAnimationEnd();
    }
}
