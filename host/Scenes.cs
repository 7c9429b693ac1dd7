using UnityEngine;

namespace Host
{
    /// <summary>
    /// One builder per level index: each creates the objects of its level as the scene held them,
    /// with the public fields that the scene set. LevelManager.Levels maps the levels to these indices.
    /// </summary>
    public static class Scenes
    {
        public const int Start = 0;

        public static void RegisterAll()
        {
            EngineLoop.RegisterScene(Start, "Start", BuildStart);
        }

        /// <summary>The first scene: the cameras that every level draws through.</summary>
        static void BuildStart()
        {
            var cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            Camera camera = cam.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5.4f;
            cam.transform.position = new Vector3(0, 0, -10);
        }
    }
}
