/*
 * When its animation ends, hands this object back to a GameObjectFactory found in a parent, or
 * just deactivates it if there is none. Being disabled any other way also hands it back. The
 * returning flag stops OnDisable from calling OnAnimationEnd again if DestroyObject disables the
 * object.
 */
using UnityEngine;

public class DisableGameObjectOnAnimationEnd : MonoBehaviour
{

    GameObjectFactory TextFactory;

    bool returning;

    void Start()
    {
        TextFactory = GetComponentInParent<GameObjectFactory>();
    }

    public void OnAnimationEnd()
    {
        if (TextFactory != null)
        {
            returning = true;
            TextFactory.DestroyObject(gameObject);
            returning = false;
        }
        else
            gameObject.SetActive(false);
    }

    void OnDisable()
    {
        if (!returning && TextFactory != null)
            OnAnimationEnd();
    }
}
