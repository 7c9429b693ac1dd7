/*
 * Draws an IMGUI debug panel every GUI pass while the CombatManager can play. It shows editable
 * combat and camera values, camera readouts and a restart button. Widget values are read every
 * pass but written back only when GUI.changed, and text that fails to parse is ignored. After any
 * change, the camera is moved so the ground point under screenCenter stays at the same distance.
 */
using UnityEngine;

public class CombatDebugGUI : MonoBehaviour {

    public GameObject Sea;
    public GameObject MainCamera;
    private WhaleCombatEntity whale;
    private CombatManager manager;

    /// <summary>
    /// Set once in Start, so it does not follow later resolution changes. At 1920x1080 it is
    /// (633.6, 540).
    /// </summary>
    private Vector2 screenCenter;
    /// <summary>
    /// Index order matches whale.ease in the Toolbar: 0 is Start, 1 is Mid and 2 is End.
    /// </summary>
    private string[] accelStrings = { "Start", "Mid",  "End" };

    void Start() {
        manager = GetComponent<CombatManager>();
        screenCenter = new Vector2(Screen.width * 0.33f, Screen.height * 0.5f);
    }

    void OnGUI() {
        if (manager.CanPlay())
        {
            // The search repeats every GUI pass until a whale exists. Until then, nothing is
            // drawn.
            if (whale == null) {
                whale = FindObjectOfType<WhaleCombatEntity>();
            }
            
            if (whale != null) {
                GUI.Box (new Rect(Screen.width - 300, 10, 280, Screen.height - 10), "<b>Debug Log</b>");

                GUI.Label(new Rect(Screen.width - 295, 60, 120, 30), "SecondsPerTurn");
                string s_SecondsPerTurn = GUI.TextField (new Rect(Screen.width - 150, 60, 50, 30), Singleton<CombatConfig>.Instance.SecondsPerTurn.ToString());

                GUI.Label(new Rect(Screen.width - 295, 110, 200, 30), "AccelerationType");
                int selectedAccelerationIndex = GUI.Toolbar (new Rect(Screen.width - 295, 140, 250, 30), whale.ease, accelStrings);

                GUI.Label(new Rect(Screen.width - 295, 200, 160, 30), "AngleThreshold2Phases");
                string s_AngleThreshold2Phases = GUI.TextField (new Rect(Screen.width - 110, 200, 50, 30), whale.AngleThreshold2Phases.ToString());
                
                bool toggle_Sea = GUI.Toggle (new Rect(Screen.width - 295, 250, 60, 30), Sea.activeInHierarchy, "Sea");

                GUI.Label(new Rect(Screen.width - 295, 300, 160, 30), "Camera X Rotation");
                string s_CameraXRotation = GUI.TextField (new Rect(Screen.width - 110, 300, 50, 30), MainCamera.transform.eulerAngles.x.ToString());

                GUI.Label(new Rect(Screen.width - 295, 350, 160, 30), "Camera Position: ");
                GUI.Label(new Rect(Screen.width - 295, 380, 280, 30), MainCamera.transform.position.ToLogString());

                Camera camera = MainCamera.GetComponent<Camera>();
                // Captured before any edit is applied, so it acts as the pivot used to restore the
                // camera below.
                Vector3 groundPoint = camera.ScreenToWorldPointZ0 (screenCenter);
                float cameraDistance = Vector3.Distance (camera.transform.position, groundPoint);
                GUI.Label(new Rect(Screen.width - 295, 420, 160, 30), "Camera Distance: " + cameraDistance.ToString("#0.00"));

                if(GUI.Button(new Rect(Screen.width - 295, 460, 120, 30), "Restart Combat")) {
                    LevelManager.Instance.ReloadLevel();
                }

                // When any widget changed, every value is written back, including ones the user
                // did not touch.
                if (GUI.changed) {
                    if (float.TryParse (s_SecondsPerTurn, out float new_SecondsPerTurn)) {
                        Singleton<CombatConfig>.Instance.SecondsPerTurn = new_SecondsPerTurn;
                    }

                    whale.ease = selectedAccelerationIndex;

                    if (float.TryParse (s_AngleThreshold2Phases, out float new_AngleThreshold2Phases)) {
                        whale.AngleThreshold2Phases = new_AngleThreshold2Phases;
                    }

                    Sea.SetActive (toggle_Sea);

                    // Parsed as an int, so fractional text such as "30.5", which eulerAngles.x can
                    // display, fails and leaves the rotation unchanged.
                    if (int.TryParse (s_CameraXRotation, out int new_CameraXRotation)) {
                        MainCamera.transform.eulerAngles = new Vector3 (new_CameraXRotation, MainCamera.transform.eulerAngles.y, MainCamera.transform.eulerAngles.z);
                    }

                    // Fix camera position using screen point, because rotating the camera change the pivot
                    Ray ray = camera.ScreenPointToRay (screenCenter);
                    // This runs after every change, not only after a rotation. Stepping back along
                    // the new ray from groundPoint by the old distance puts that point back under
                    // screenCenter.
                    MainCamera.transform.position = groundPoint - ray.direction * cameraDistance;
                }
            }
        }
    }

}
