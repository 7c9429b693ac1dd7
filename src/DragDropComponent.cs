/*
 * Abstract hooks that DragDropManager calls on draggable objects: OnDragStart on click, OnDragOver
 * and OnDrop on the target, and OnDragSuccessful or OnDragCancelled on the source.
 */
using UnityEngine;

public abstract class DragDropComponent : MonoBehaviour 
{
    public DragDropManager Manager;

    public abstract bool OnDragStart();
    public abstract void OnDragOver();
    public abstract void OnDragSuccessful();
    public abstract bool OnDrop();
    public abstract void OnDragCancelled();
}
