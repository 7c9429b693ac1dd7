// Stand-in for the Unity Standard Assets image effects (ImageEffectBase): base component of a camera effect
// that renders through a material made from its shader. No rendering happens here; the material is a holder.
using UnityEngine;

[RequireComponent(typeof(Camera))]
[AddComponentMenu("")]
public class ImageEffectBase : MonoBehaviour
{
    /// <summary>Shader of the effect; without one the effect turns itself off.</summary>
    public Shader shader;

    private Material m_Material;

    protected virtual void Start()
    {
        if (shader == null)
            enabled = false;
    }

    /// <summary>The effect's material, made from shader on first use and not saved with the scene.</summary>
    protected Material material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = new Material(shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }

    protected virtual void OnDisable()
    {
        if (m_Material != null)
        {
            DestroyImmediate(m_Material);
            m_Material = null;
        }
    }
}
