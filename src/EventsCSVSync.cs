using System.Xml.Serialization;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class EventsCSVSync : MonoBehaviour
{
    public string LastDateCheck;

    public void OnSceneChanged()
    {
    }
}
