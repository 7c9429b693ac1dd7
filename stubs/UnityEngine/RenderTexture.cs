// Stand-in for the Unity engine (UnityEngine.RenderTexture): a render target; only its size is held (nothing is rendered).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }
    }
}
