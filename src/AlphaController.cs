/*
 * Greys out the listed objects while the simulation is paused and restores them on resume. Awake
 * finds the SimulationEventManager in the scene, and OnEnable then registers the pause and resume
 * handlers on it, which relies on Unity running Awake before OnEnable. Each handler sets
 * AlphaApplied and pushes it to every renderer's material as the _Desaturation float: 1 when
 * paused, 0 when resumed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaController : MonoBehaviour
{
    public List<GameObject> Objects;
    public float AlphaLevel;
    public bool AlphaApplied;

    SimulationEventManager EventManager;

    void OnEnable()
    {
        this.EventManager.RegisterTo(OnSimulationPause, SimulationEvent.Paused);
        this.EventManager.RegisterTo(OnSimulationResume, SimulationEvent.Resumed);
    }

    void OnDisable()
    {
        this.EventManager.UnregisterTo(OnSimulationResume, SimulationEvent.Resumed);
        this.EventManager.UnregisterTo(OnSimulationPause, SimulationEvent.Paused);
    }

    void OnSimulationPause()
    {
        AlphaApplied = true;
        ApplyGreyScale();
    }

    void OnSimulationResume()
    {
        AlphaApplied = false;
        ApplyGreyScale();
    }

    void Awake()
    {
        this.EventManager = (SimulationEventManager)FindObjectOfType(typeof(SimulationEventManager));
    }

    void ApplyAlpha()
    {
        // Faded objects take AlphaLevel; otherwise alpha goes back to a fully opaque 1.
        var appliedAlpha = AlphaApplied ? AlphaLevel : 1.0f;

        foreach (var obj in Objects)
        {
            var spriteRenderers = obj.GetComponentsInChildren<SpriteRenderer>();
            foreach (var render in spriteRenderers)
            {
                var color = render.color;
                color.a = appliedAlpha;
                render.color = color;
            }
        }
    }

    void ApplyGreyScale()
    {
        var value = AlphaApplied ? 1.0f : 0.0f;

        foreach (var obj in Objects)
        {
            // Passing true includes renderers on inactive children, so objects hidden during a
            // pause still receive the current desaturation value.
            var renderers = obj.GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers) {
                if (renderer.material != null)
                {
                    renderer.material.SetFloat("_Desaturation", value);
                }
            }
        }
    }
}
