using UnityEngine;

/// <summary>
/// Base of the scene singletons (managers and GUI holders). Instance is the object of type T that
/// the scene holds: it is looked up once and kept until that object is destroyed, after which the
/// next call looks it up again (so each loaded level finds its own). Subclasses keep a protected
/// constructor so that they come only from the scene.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed object compares equal to null, so a stale instance is looked up again.
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					Debug.LogError("Singleton: no object of type " + typeof(T).Name + " in the scene");
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// True when the scene holds an object of type T (does not log when it does not).
	/// </summary>
	public static bool IsInstantiated
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
			}
			return instance != null;
		}
	}
}
