// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): the uGUI input dispatcher; only the current one and the selected object are held.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        // No uGUI elements exist here, so the pointer is never over one.
        public bool IsPointerOverGameObject() { return false; }
    }
}
