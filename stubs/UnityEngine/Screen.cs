// Stand-in for the Unity engine (UnityEngine.Screen): a virtual 1920x1080 screen whose size the game or host may change with SetResolution.
namespace UnityEngine
{
    public static class Screen
    {
        static int w = 1920, h = 1080;

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen { get; set; } = true;
        public static float dpi { get { return 96f; } }

        /// <summary>Modes the (virtual) display offers, smallest first, as Unity lists them.</summary>
        public static Resolution[] resolutions
        {
            get
            {
                int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1280, 1024 }, { 1366, 768 },
                                 { 1440, 900 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 } };
                var list = new Resolution[sizes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                    list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 };
                return list;
            }
        }

        /// <summary>In full screen the current mode; in a window Unity reports the desktop, here the same virtual screen.</summary>
        public static Resolution currentResolution
        {
            get { return new Resolution { width = w, height = h, refreshRate = 60 }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0) w = width;
            if (height > 0) h = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }
    }
}
