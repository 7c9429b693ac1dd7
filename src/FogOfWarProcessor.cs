using System.Diagnostics;
using UnityEngine;
using System.Linq;
using System.Threading;

using Debug = UnityEngine.Debug;

/// <summary>
/// Reveals an Alpha8 fog texture by stamping a scaled ship mask at the ship position, split over
/// three calls: cache update on a worker thread, SetPixels, then Apply.
/// </summary>
public class FogOfWarProcessor : MonoBehaviour
{
    public Texture2D OutputTexture;
    public Texture2D ShipMask;

    public int TextureWidth;
    public int TextureHeight;

    // stores the original alpha values of the masktexture
    private float[] originalMaskAlphas;
    private int originalMaskWidth, originalMaskHeight;
    // properly scaled mask
    private float[] maskAlphas;
    private int maskWidth, maskHeight;

    // width and height of the actual output texture in world values
    private float textureWorldWidth, textureWorldHeight;


    // internal caches to economize size calcs
    private int[] coords, size;
    private int[] surplus, oversize;

    private Color[] OutputCache;
    private Color[] OutputTextureCache;

    // which phase of long running calculations is currently used
    private int phase;

    // parameters for the fog of war
    private Vector2 position; // position in world space
    private float scale; // scale factor of the mask
    private float oldScale; // cache for scaling mask

    // is the cache currently being updated
    private bool locked;

    // second thread used for updating cache data
    private Thread UpdateCacheThread;

    // used to initialize the processor
    private void InitInternal()
    {
        // setup texture width and height for output color manipulation
        OutputTexture = new Texture2D(TextureWidth, TextureHeight, TextureFormat.Alpha8, false);
        // Every pixel starts at alpha 0, so the whole map begins hidden.
        Color[] blankOutput = new Color[TextureWidth * TextureHeight];
        Utils.FillArray(ref blankOutput, new Color(0, 0, 0, 0));
        OutputTextureCache = blankOutput;
        OutputTexture.SetPixels(OutputTextureCache);
        OutputTexture.Apply();

        // extract pixel data
        originalMaskAlphas = ShipMask.GetPixels().Select(c => c.a).ToArray();
        originalMaskWidth = ShipMask.width;
        originalMaskHeight = ShipMask.height;

        CalcScaledMaskColors();

        // One texel maps to 0.01 world units, so a 1024 texel wide texture covers 10.24 units
        // centred on the origin.
        textureWorldWidth = TextureWidth * 0.01f;
        textureWorldHeight = TextureHeight * 0.01f;

        // cache arrays
        coords = new int[2];
        size = new int[2];

        surplus = new int[2];
        oversize = new int[2];
    }

    /// <summary>
    /// Initialize the processor with previous data
    /// </summary>
    public void Init(byte[] currentMask = null)
    {
        // A null or empty saved mask means a fresh, fully hidden start.
        bool currentMaskIsNull = currentMask == null || currentMask.Length == 0;
        if (OutputTextureCache == null || currentMaskIsNull)
        {
            InitInternal();
            if (currentMaskIsNull)
            {
                return;
            }
        }

        // Stops any running worker before the cache is overwritten, so a late UpdateCache cannot
        // mix old reveals into the restored data.
        Cancel();

        // new initialization with pre-given mask data
        for (int i = 0; i < OutputTextureCache.Length; i++)
        {
            OutputTextureCache[i].r = 0;
            OutputTextureCache[i].g = 0;
            OutputTextureCache[i].b = 0;
            // currentMask must hold at least TextureWidth * TextureHeight bytes, one alpha per
            // pixel in row order.
            OutputTextureCache[i].a = currentMask[i] / 255.0f;
        }
        OutputTexture.SetPixels(OutputTextureCache);
        OutputTexture.Apply();
    }

    private void CalcScaledMaskColors()
    {
        // Scale must make both sides at least 2, otherwise the divisions by maskWidth - 1 and
        // maskHeight - 1 below hit zero or go negative.
        maskWidth = Mathf.RoundToInt(originalMaskWidth * scale);
        maskHeight = Mathf.RoundToInt(originalMaskHeight * scale);
        maskAlphas = new float[maskWidth * maskHeight];

        for (int y = 0; y < maskHeight; y++)
        {
            for (int x = 0; x < maskWidth; x++)
            {
                // Maps the first and last scaled column onto the first and last source column,
                // e.g. width 5 gives offsets 0, 0.25, 0.5, 0.75, 1.
                float offsetX = x * 1.0f / (maskWidth - 1);
                float offsetY = y * 1.0f / (maskHeight - 1);

                float indexX = offsetX * originalMaskWidth;
                float indexY = offsetY * originalMaskHeight;

                int floorX = Mathf.FloorToInt(indexX);
                int floorY = Mathf.FloorToInt(indexY);

                float differenceX = indexX - floorX;
                float differenceY = indexY - floorY;

                // Clamping keeps floorX + 1 inside the row, and difference 1 takes the last column
                // in full; the source mask must be at least 2 texels wide and tall.
                if (floorX > originalMaskWidth - 2)
                {
                    floorX = originalMaskWidth - 2;
                    differenceX = 1f;
                }

                if (floorY > originalMaskHeight - 2)
                {
                    floorY = originalMaskHeight - 2;
                    differenceY = 1f;
                }

                float topBlend = originalMaskAlphas[(floorX + floorY * originalMaskWidth)] * (1.0f - differenceX) +
                                 originalMaskAlphas[(floorX + 1 + floorY * originalMaskWidth)] * (differenceX);

                float bottomBlend = originalMaskAlphas[(floorX + (floorY + 1) * originalMaskWidth)] * (1.0f - differenceX) +
                                    originalMaskAlphas[(floorX + 1 + (floorY + 1) * originalMaskWidth)] * (differenceX);

                maskAlphas[x + y * maskWidth] = topBlend * (1.0f - differenceY) + bottomBlend * differenceY;
            }
        }

        // The scratch buffer must match the scaled mask, so it is reallocated whenever the scale
        // changes.
        OutputCache = new Color[maskAlphas.Length];
    }

    private void SetCoordsForMask()
    {
        // World position 0 maps to the texture centre: with 10.24 units width, x = 2.56 gives
        // 0.75, i.e. texel 768 of 1024.
        float mappedXPosition = position.x / textureWorldWidth + 0.5f;
        float mappedYPosition = position.y / textureWorldHeight + 0.5f;

        int maskXPos = Mathf.RoundToInt(mappedXPosition * TextureWidth);
        int maskYPos = Mathf.RoundToInt(mappedYPosition * TextureHeight);

        int firstX = maskXPos - Mathf.RoundToInt(maskWidth * 0.5f);
        int firstY = maskYPos - Mathf.RoundToInt(maskHeight * 0.5f);

        // surplus counts mask columns or rows cut off below zero, oversize those past the far
        // edge; size is what stays inside the texture.
        surplus[0] = -Mathf.Min(0, firstX);
        surplus[1] = -Mathf.Min(0, firstY);

        // start of coordinates
        coords[0] = Mathf.Max(0, firstX);
        coords[1] = Mathf.Max(0, firstY);

        oversize[0] = Mathf.Max(0, firstX + maskWidth - TextureWidth);
        oversize[1] = Mathf.Max(0, firstY + maskHeight - TextureHeight);

        // size
        size[0] = maskWidth - surplus[0] - oversize[0];
        size[1] = maskHeight - surplus[1] - oversize[1];
    }

    // updates the alphavalues according to the position and scale
    private void UpdateCache()
    {
        // Runs on a worker thread; locked keeps UpdateFogOfWar from starting another pass or
        // advancing phase while the arrays are in use.
        locked = true;
        // if the scale has changed, recalculate the scaled mask
        if (scale != oldScale)
        {
            CalcScaledMaskColors();
            oldScale = scale;
        }

        // then calculate area on the output texture to be overwritten
        SetCoordsForMask();

        // Mask texels that fall outside the texture are skipped, so stamping near an edge writes
        // only the clipped rectangle.
        for (int z = 0; z < maskAlphas.Length; z++)
        {
            // check if index is within bounds
            if (z % maskWidth >= surplus[0] && z % maskWidth < maskWidth - oversize[0] &&
                z / maskWidth >= surplus[1] && z / maskWidth < maskHeight - oversize[1])
            {
                int srcX = -surplus[0] + coords[0] + (z % maskWidth);
                int srcY = -surplus[1] + coords[1] + (z / maskWidth);

                int index = srcX + srcY * TextureWidth;

                srcX = -surplus[0] + (z % maskWidth);
                srcY = -surplus[1] + (z / maskWidth);
                // OutputCache is packed with row stride size[0], matching the clipped block that
                // SetPixels uploads.
                int cacheIndex = srcX + srcY * size[0];

                // keep the highest alpha so that already revealed areas stay revealed
                OutputCache[cacheIndex].a = Mathf.Max(maskAlphas[z], OutputTextureCache[index].a);
                OutputTextureCache[index].a = OutputCache[cacheIndex].a;
            }
        }
        phase = 1;
        locked = false;
    }

    private void SetPixels()
    {
        // Only the clipped rectangle is uploaded; this runs on the main thread because Unity
        // texture calls are not allowed on the worker.
        if (size[0] > 0 && size[1] > 0)
            OutputTexture.SetPixels(coords[0], coords[1], size[0], size[1], OutputCache);
        phase = 2;
    }

    private void ApplyTexture()
    {
        OutputTexture.Apply(false);
        phase = 0;
    }

    /// <summary>
    /// Replaces the array when its length differs, hence ref; values are truncated, so alpha 0.999
    /// becomes 254.
    /// </summary>
    public void SetOutputAlphaArray(ref byte[] alphas)
    {
        if (alphas.Length != OutputTextureCache.Length)
        {
            alphas = new byte[OutputTextureCache.Length];
        }

        for (int i = 0; i < alphas.Length; i++)
        {
            alphas[i] = (byte)(OutputTextureCache[i].a * 255.0f);
        }
    }

    /// <summary>
    /// Update the Fog of War through the different phases of calculations
    /// </summary>
    /// <param name="pos">local space position of the object carrying the mask</param>
    /// <param name="sc">scale factor of the mask</param>
    public void UpdateFogOfWar(Vector2 pos, float sc)
    {
        // While the worker runs, calls return without storing pos or sc, so those positions are
        // skipped.
        if (locked)
        {
            return;
        }

        switch (phase)
        {
            case 0:
                position = pos;
                scale = sc;

                // Each reveal step takes at least three calls: phase 0 starts the worker, 1
                // uploads pixels, 2 applies to the GPU.
                UpdateCacheThread = new Thread(UpdateCache);
                UpdateCacheThread.Start();
                break;
            case 1:
                SetPixels();
                break;
            case 2:
                ApplyTexture();
                break;
        }
    }

    // shortcut to abort current loop and initialize data for a new loop
    public void Cancel()
    {
        if (UpdateCacheThread != null && UpdateCacheThread.IsAlive)
        {
            UpdateCacheThread.Abort();
            UpdateCacheThread.Join();
        }
        locked = false;
        // Pixels already uploaded in phase 2 get applied so the texture keeps matching the cache.
        if (phase == 2)
            ApplyTexture();
        phase = 0;
    }

    public bool IsIdle()
    {
        return phase == 0;
    }

    public bool HasToApplyTextureChanges()
    {
        return phase == 2;
    }
}
