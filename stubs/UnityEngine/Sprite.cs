// Stand-in for the Unity engine (UnityEngine.Sprite): a rectangle of a texture with a pivot; gives its size in world units (bounds).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D spriteTexture;
        Rect spriteRect;
        Vector2 spritePivot;   // in pixels, from the rect's lower-left corner
        float spritePixelsPerUnit = 100f;

        // A blank placeholder (missing art): 100x100 pixels at 100 pixels per unit, pivot at the centre, so 1x1 units.
        public Sprite()
        {
            spriteTexture = new Texture2D(100, 100);
            spriteRect = new Rect(0f, 0f, 100f, 100f);
            spritePivot = new Vector2(50f, 50f);
        }

        // pivot is normalised (0..1) over the rect, as Sprite.Create takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            var s = new Sprite();
            s.spriteTexture = texture;
            s.spriteRect = rect;
            s.spritePivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.spritePixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            if (texture != null) s.name = texture.name;
            return s;
        }

        public Texture2D texture { get { return spriteTexture; } }
        public Rect rect { get { return spriteRect; } }
        public Rect textureRect { get { return spriteRect; } }
        public Vector2 pivot { get { return spritePivot; } }
        public float pixelsPerUnit { get { return spritePixelsPerUnit; } }

        // Local bounds in world units: the rect around the pivot.
        public Bounds bounds
        {
            get
            {
                float w = spriteRect.width / spritePixelsPerUnit;
                float h = spriteRect.height / spritePixelsPerUnit;
                float cx = (spriteRect.width * 0.5f - spritePivot.x) / spritePixelsPerUnit;
                float cy = (spriteRect.height * 0.5f - spritePivot.y) / spritePixelsPerUnit;
                return new Bounds(new Vector3(cx, cy, 0f), new Vector3(w, h, 0f));
            }
        }
    }
}
