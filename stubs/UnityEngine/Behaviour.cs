// Stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be enabled or disabled (OnEnable/OnDisable follow).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (gameObject != null) EngineLoop.SyncComponent(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal void SetEnabledSilently(bool value) { enabledFlag = value; }
    }
}
