/*
 * Cycles a renderer's material color from StartColor to EndColor every TotalTime seconds, shaped
 * by Curve.
 */
using UnityEngine;

public class LerpMaterialColor : MonoBehaviour
{
    public Color StartColor;
    public Color EndColor;
    public AnimationCurve Curve;
    public float TotalTime;
    public string MaterialPropertyName;

    public float DEBUG;
    public float DEBUG2;

    private Material curMaterial;

    // Use this for initialization
    void Awake ()
    {
        // Renderer.material gives this renderer its own material instance, so objects that share
        // the material are not recolored.
        curMaterial = GetComponent<Renderer>().material;
    }
	
	// Update is called once per frame
	void Update () {
        // For example, a TotalTime of 2 at time 5 gives 1, so lerpVal is 0.5.
        float timeWithinCycle = Time.time % TotalTime;
        float lerpVal = timeWithinCycle / TotalTime;
        DEBUG = lerpVal;
        var color = Color.Lerp(StartColor, EndColor, Curve.Evaluate(lerpVal));
        DEBUG2 = Curve.Evaluate(lerpVal);
        curMaterial.SetColor(MaterialPropertyName, color);
	}
}
