// Stand-in for the Unity engine (UnityEngine.MeshRenderer): renders the object's mesh; bounds come from a TextMesh on the object.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        protected override bool GetLocalBounds(out Bounds local)
        {
            var text = GetComponent<TextMesh>();
            if (text != null) return text.GetLocalBounds(out local);
            local = new Bounds(Vector3.zero, Vector3.zero);
            return false;
        }
    }
}
