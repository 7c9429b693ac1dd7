/*
 * Exposes one GameObject reference, RopePivot, as a serialized field.
 */
using UnityEngine;

public class HarpoonObject : MonoBehaviour
{
    public GameObject RopePivot;
}
