/*
 * Editor context-menu commands that batch-edit the renderers, materials, GUI components and layers
 * under this object, driven by the public fields set in the inspector. Most commands gather
 * components from the whole child hierarchy through GetAllComponentsInChildren. The commands
 * driven by class names close that generic method over a type resolved at runtime and read or
 * write each found component through reflection. The GUI type commands shift stored GUIType values
 * so they stay aligned after an entry is inserted into, or removed from, the type enum.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class GUIInspectorUtilities : MonoBehaviour
{
    public string SortingLayer;
    public string ShaderName;
    /// <summary>
    /// Added to the sortingOrder of every child renderer, so a negative value moves them all back
    /// by the same amount.
    /// </summary>
    public int zOrderChange;
    /// <summary>
    /// Type names read by the reflection commands; any name that does not resolve to a type is
    /// skipped without a message.
    /// </summary>
    public string[] componentClasses;
    public int uiIndexChange;
    /// <summary>
    /// Enum position where a GUI type was inserted or is about to be removed; the fix commands
    /// shift stored IDs relative to it.
    /// </summary>
    public ShipwrightGUIManager.ShipwrightGUIType changedGuiType;

    public string VariableName;
    public float VariableValue;

    public LayerMask Layer;
    public LayerMask LayerToChange;

    [ContextMenu("Change Sorting Layer of Children")]
    private void ChangeChildrenSortingLayer()
    {
        Renderer[] allChildren = gameObject.GetAllComponentsInChildren<Renderer>();
        allChildren.ToList().ForEach(r => r.sortingLayerName = SortingLayer);
    }

    [ContextMenu("Change Shader to Sprite Material")]
    private void ChangeShaderToSpriteMaterial()
    {
        Shader newShader = Shader.Find(ShaderName);
        if (newShader == null)
        {
            Debug.LogError("Unable to find shader: " + ShaderName);
            return;
        }

        // Only this object's own SpriteRenderer is changed, not those of its children.
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        renderer.material.shader = newShader;
    }

    [ContextMenu("Add Change to Z-Order")]
    private void AddToZOrder()
    {
        Renderer[] allChildren = gameObject.GetAllComponentsInChildren<Renderer>();
        allChildren.ToList().ForEach(r => r.sortingOrder += zOrderChange);
    }

    [ContextMenu("Set Change to UI Index")]
    private void SetAllUIIndex()
    {
        foreach (string className in componentClasses)
        {
            Type componentType = Type.GetType(className);
            if (componentType == null)
            {
                continue;
            }

            // The extension method is generic, so it is fetched open and closed over componentType
            // to call it with a type known only at runtime; Invoke gets null as target because the
            // method is static, and gameObject as its extended argument.
            MethodInfo nonGenericMethod = typeof(ExtensionMethods).GetMethod("GetAllComponentsInChildren", BindingFlags.Static | BindingFlags.Public);
            MethodInfo method = nonGenericMethod.MakeGenericMethod(componentType);

            object[] comps = (object[])method.Invoke(null, new object[] { gameObject });
            // Each listed type must declare a public instance field named UIIndex holding an int,
            // because it is written and read here by name.
            FieldInfo indexField = componentType.GetField("UIIndex");

            foreach (object comp in comps)
            {
                indexField.SetValue(comp, uiIndexChange);
            }
        }
    }

    [ContextMenu("Add Change to UI Index")]
    private void AddToUIIndex()
    {
        foreach (string className in componentClasses)
        {
            Type componentType = Type.GetType(className);
            if (componentType == null)
            {
                continue;
            }

            MethodInfo nonGenericMethod = typeof(ExtensionMethods).GetMethod("GetAllComponentsInChildren", BindingFlags.Static | BindingFlags.Public);
            MethodInfo method = nonGenericMethod.MakeGenericMethod(componentType);

            object[] comps = (object[])method.Invoke(null, new object[] { gameObject });
            FieldInfo indexField = componentType.GetField("UIIndex");

            foreach (object comp in comps)
            {
                // The value is unboxed as int, so the field must be an int; for example UIIndex 3
                // with uiIndexChange -1 becomes 2.
                int value = (int)indexField.GetValue(comp);
                indexField.SetValue(comp, value + uiIndexChange);
            }

        }
    }

    [ContextMenu("Fix GUI Components on GUI Type added")]
    private void FixComponentsOnAddedGUIType()
    {
        GUIComponent[] comps = gameObject.GetAllComponentsInChildren<GUIComponent>();

        foreach (GUIComponent c in comps)
        {
            // Uses >= because the new type takes the slot at changedGuiType: inserting at 4 moves
            // IDs 4 and 5 to 5 and 6, while 3 keeps its value. Only the three Shipwright component
            // kinds below are rewritten; other GUIComponents are left unchanged.
            if (c.GetGuiID() >= (int)changedGuiType)
            {
                ShipwrightSpriteGUIComponent spriteComp = c as ShipwrightSpriteGUIComponent;
                if (spriteComp != null)
                {
                    spriteComp.GUIType = (ShipwrightGUIManager.ShipwrightGUIType)(c.GetGuiID() + 1);
                    continue;
                }

                ShipwrightButtonGUIComponent buttonComp = c as ShipwrightButtonGUIComponent;
                if (buttonComp != null)
                {
                    buttonComp.GUIType = (ShipwrightGUIManager.ShipwrightGUIType)(c.GetGuiID() + 1);
                    continue;
                }

                ShipwrightTextGUIComponent textComp = c as ShipwrightTextGUIComponent;
                if (textComp != null)
                {
                    textComp.GUIType = (ShipwrightGUIManager.ShipwrightGUIType)(c.GetGuiID() + 1);
                    continue;
                }
            }
        }
    }

    [ContextMenu("Fix GUI Components on GUI Type to be removed")]
    private void FixComponentsOnRemovedGUIType()
    {
        GUIComponent[] comps = gameObject.GetAllComponentsInChildren<GUIComponent>();

        foreach (GUIComponent c in comps)
        {
            // Uses a strict > so the component on the removed type keeps its value: with
            // changedGuiType 4, ID 5 becomes 4 and ID 4 is left as is.
            if (c.GetGuiID() > (int)changedGuiType)
            {
                ShipwrightSpriteGUIComponent spriteComp = c as ShipwrightSpriteGUIComponent;
                if (spriteComp != null)
                {
                    spriteComp.GUIType = (ShipwrightGUIManager.ShipwrightGUIType)(c.GetGuiID() - 1);
                    continue;
                }

                ShipwrightButtonGUIComponent buttonComp = c as ShipwrightButtonGUIComponent;
                if (buttonComp != null)
                {
                    buttonComp.GUIType = (ShipwrightGUIManager.ShipwrightGUIType)(c.GetGuiID() - 1);
                    continue;
                }

                ShipwrightTextGUIComponent textComp = c as ShipwrightTextGUIComponent;
                if (textComp != null)
                {
                    textComp.GUIType = (ShipwrightGUIManager.ShipwrightGUIType)(c.GetGuiID() - 1);
                    continue;
                }
            }
        }
    }

    [ContextMenu("Remove all Components of Specified Types")]
    private void RemoveComponentsOfInputTypes()
    {
        foreach (string className in componentClasses)
        {
            Type componentType = Utils.ParseType(className);
            if (componentType == null)
            {
                continue;
            }

            MethodInfo nonGenericMethod = typeof(ExtensionMethods).GetMethod("GetAllComponentsInChildren", BindingFlags.Static | BindingFlags.Public);
            MethodInfo method = nonGenericMethod.MakeGenericMethod(componentType);

            object[] comps = (object[])method.Invoke(null, new object[] { gameObject });

            foreach (object comp in comps)
            {
                // DestroyImmediate removes the components at once, which a context-menu command in
                // edit mode needs because Destroy is not allowed outside play mode.
                DestroyImmediate((Component)comp);
            }
        }
    }

    [ContextMenu("Set Float Value to Material")]
    private void SetFloatToMaterial()
    {
        Renderer rend = GetComponent<Renderer>();
        if (rend == null)
        {
            return;
        }

        // Accessing material rather than sharedMaterial gives this renderer its own material
        // instance, so other renderers using the same material keep their value.
        rend.material.SetFloat(VariableName, VariableValue);
    }

    [ContextMenu("Print All GUIManagers with Layer")]
    private void PrintAllGUIManagersWithGUILayer()
    {
        GUIManager[] mans = FindObjectsOfType<GUIManager>();
        foreach (GUIManager man in mans)
        {
            // Both sides are cast to int, so a manager matches only when its value equals the mask
            // value exactly, not when the two merely share a layer bit.
            if ((int)man.GUILayer == (int)Layer)
            {
                Debug.Log("GUI Manager found " + man.gameObject.name, man.gameObject);
            }
        }
    }

    [ContextMenu("Replace Layer In Children")]
    private void ReplaceLayer()
    {
        GUIComponent[] comps = gameObject.GetAllComponentsInChildren<GUIComponent>();
        // Layer holds the layer to assign and LayerToChange the layer to replace; only objects
        // carrying a GUIComponent that sit on the old layer are moved.
        int newLayer = Layer.ToIndex();
        int oldLayer = LayerToChange.ToIndex();
        foreach (GUIComponent comp in comps)
        {
            if (comp.gameObject.layer == oldLayer)
            {
                comp.gameObject.layer = newLayer;
            }
        }
    }

}
