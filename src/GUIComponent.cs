using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

/// <summary>
/// Base for interface elements; enabling registers with Manager under GetGuiID and GetGuiIndex.
/// Manager must be assigned before OnEnable or that call fails.
/// </summary>
public abstract class GUIComponent : MonoBehaviour
{
    public GUIManager Manager;
    public bool UnregisterOnDisable;

    private bool dirty;

    /// <summary>
    /// Editor tools read this as a value of ShipwrightGUIType and shift it when that enum changes.
    /// </summary>
    public abstract int GetGuiID();

    public abstract int GetGuiIndex();

    public virtual bool CanDrag()
    {
        return false;
    }

    public virtual bool OnDragStart()
    {
        return false;
    }

    public virtual bool OnDragOver()
    {
        return false;
    }

    public virtual void OnDragSuccessful()
    {
    }

    public virtual bool OnDrop()
    {
        return false;
    }

    public virtual void OnDragCancelled()
    {
    }

    public virtual bool OnHover()
    {
        return false;
    }

    public virtual bool OnClick(bool mainAction)
    {
        return false;
    }

    public virtual bool OnClickConfirmed(bool mainAction)
    {
        return false;
    }

    public virtual bool OnClickHold(bool mainAction)
    {
        return false;
    }

    public virtual bool OnDoubleClick(bool mainAction)
    {
        return false;
    }

    /// <summary>
    /// Determines if the deriving class has implemented a certain method
    /// </summary>
    private bool HasGuiMethod(string methodName)
    {
        // GetMethod searches public methods only, so an override is detected only when it is
        // public; an overload with the same name makes the lookup ambiguous.
        MemberInfo info = GetType().GetMethod(methodName);
        return info.DeclaringType != typeof(GUIComponent);
    }

    public bool HasClick()
    {
        return HasGuiMethod("OnClick");
    }

    public bool HasDoubleClick()
    {
        return HasGuiMethod("OnDoubleClick");
    }

    public bool HasDrag()
    {
        return HasGuiMethod("OnDragStart");
    }

    public bool HasDrop()
    {
        return HasGuiMethod("OnDrop");
    }

    public void SetDirty(bool d)
    {
        dirty = d;
    }

    public bool IsDirty()
    {
        return dirty;
    }

    /// <summary>
    /// Sets the input text for the GUI component's tooltip
    /// </summary>
    /// <param name="text"></param>
    public void SetTooltipText(string text)
    {
        TooltipComponent comp = GetComponent<TooltipComponent>();
        if (comp != null)
        {
            comp.TooltipText = text;
        }
    }

    /// <summary>
    /// call to trigger an animation with a specified delay on the gui component,
    /// since events that trigger the animation are sent to all guicomponents, it needs
    /// to be specified which componenent animation to trigger
    /// </summary>
    /// <param name="triggerHash">input animation trigger hash (sent from GUImanager)</param>
    /// <param name="delay">delay in seconds</param>
    public void TriggerAnimation(int triggerHash, float delay)
    {
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            StartCoroutine(TriggerAnimationInternal(triggerHash, delay));
        }
    }

    /// <summary>
    /// The Animator is fetched again after the wait because it may have been removed during the
    /// delay.
    /// </summary>
    private IEnumerator TriggerAnimationInternal(int triggerHash, float delay)
    {
        yield return new WaitForSeconds(delay);
        Animator anim = GetComponent<Animator>();
        anim.SetTrigger(triggerHash);
    }

    protected virtual void OnEnable()
    {
        Manager.RegisterGUIComponent(this, GetGuiID(), GetGuiIndex());
    }

    /// <summary>
    /// Unregistering happens here only when asked; OnDestroy always unregisters.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (UnregisterOnDisable)
            Manager.UnregisterGUIComponent(this);
    }

    void OnDestroy()
    {
        Manager.UnregisterGUIComponent(this);
    }
}
