/*
 * Moves with the mouse each frame and runs a two-state drag and drop. While idle, a left click
 * over a DragDropComponent calls its OnDragStart. The state changes only when DragCallback is
 * called with a sprite and a source. While dragging, the sprite's bounds set the area searched for
 * the closest drop target, which gets OnDragOver while the button is held. On release, the
 * target's OnDrop decides whether the source gets OnDragSuccessful or OnDragCancelled.
 * DropCallback clears the drag and returns to idle.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class DragDropManager : MonoBehaviour
{
    public enum DragDropState
    {
        NoDrag,
        Dragging,

        /// <summary>
        /// Count of states, not a state itself.
        /// </summary>
        DragDropState_Count
    };

    public LayerMask DraggableLayer;

    DragDropState state = DragDropState.NoDrag;
    GameObject dragSource;
    SpriteRenderer spriteRend;

    void Start()
    {
        spriteRend = GetComponent<SpriteRenderer>();
    }

    GameObject GetPointedDraggableObject()
    {
        return gameObject.FindObjectInPositionWithComponent<DragDropComponent>(transform.position, DraggableLayer);
    }

    GameObject GetDraggedOverObject()
    {
        // With no sprite nothing is being dragged, so there is no target.
        if (spriteRend.sprite == null)
            return null;

        var spriteSize = spriteRend.sprite.bounds.size;
        float boxWidth = spriteSize.x;
        float boxHeight = spriteSize.y;

        // The y half-size is negated to get corners in y-up world space. A 2×1 sprite at (0,0)
        // gives top-left (-1, 0.5) and bottom-right (1, -0.5).
        Vector2 boxSize = new Vector2(boxWidth * 0.5f, -boxHeight * 0.5f);

        Vector2 topLeftCorner = (Vector2)transform.position - boxSize;
        Vector2 bottomRightCorner = (Vector2)transform.position + boxSize;

        var colls = Singleton<ColliderManager>.Instance.GetTopColliders(topLeftCorner, bottomRightCorner, DraggableLayer);

        // Picks the DragDropComponent whose centre is nearest this cursor; on a tie the first one
        // found is kept.
        float distClosest = float.MaxValue;
        GameObject objClosest = null;
        foreach (Collider2D c in colls)
        {
            if (c.gameObject.GetComponent<DragDropComponent>() != null)
            {
                float d = Vector2.Distance(c.transform.position, transform.position);
                if (d < distClosest)
                {
                    distClosest = d;
                    objClosest = c.gameObject;
                }
            }
        }

        return objClosest;
    }

    void Update()
    {
        transform.position = Camera.main.MouseToWorldPoint();

        if (state == DragDropState.NoDrag)
        {
            GameObject obj = GetPointedDraggableObject();
            if (obj != null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    DragDropComponent ddc = obj.GetComponent<DragDropComponent>();
                    // The return value is ignored. Dragging starts only once something calls
                    // DragCallback.
                    ddc.OnDragStart();
                }
            }
        }
        else if (state == DragDropState.Dragging)
        {
            GameObject obj = GetDraggedOverObject();

            if (Input.GetMouseButton(0))
            {
                if (obj != null)
                {
                    DragDropComponent ddc = obj.GetComponent<DragDropComponent>();
                    ddc.OnDragOver();
                }
            }
            else
            {
                // Update never resets the state on release; the drag ends only when DropCallback
                // is called.
                var ddc = dragSource.GetComponent<DragDropComponent>();

                if (obj == null)
                    ddc.OnDragCancelled();
                else
                {
                    DragDropComponent ddc2 = obj.GetComponent<DragDropComponent>();

                    if (ddc2.OnDrop())
                        ddc.OnDragSuccessful();
                    else
                        ddc.OnDragCancelled();
                }                
            }
        }
    }
    
    public void DragCallback(Sprite s, GameObject dragSrc)
    {
        dragSource = dragSrc;
        spriteRend.sprite = s;
        state = DragDropState.Dragging;
    }
    
    public void DropCallback()
    {
        dragSource = null;
        spriteRend.sprite = null;
        state = DragDropState.NoDrag;
    }

    public Sprite GetDraggedSprite()
    {
        return spriteRend.sprite;
    }
}
