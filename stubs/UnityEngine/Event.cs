// Stand-in for the Unity engine (UnityEngine.Event): the GUI event being processed; each OnGUI pass here is one Repaint event.
namespace UnityEngine
{
    public class Event
    {
        /// <summary>The event of the running OnGUI pass; null outside OnGUI.</summary>
        public static Event current { get; internal set; }

        public EventType type { get; set; }
        /// <summary>Mouse position in GUI coordinates (origin top-left, y down).</summary>
        public Vector2 mousePosition { get; set; }

        public Event() { }

        internal Event(EventType type, Vector2 mousePosition)
        {
            this.type = type;
            this.mousePosition = mousePosition;
        }
    }
}
