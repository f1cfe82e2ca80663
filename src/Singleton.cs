/*
 * Generic lazy singleton for MonoBehaviours. Instance first searches the scene for an existing T.
 * If there is none, it creates a GameObject carrying T that survives scene loads. The static
 * fields are separate for each T.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;
	private static object _lock = new object();

	private static bool applicationIsQuitting = false;
	public static T Instance
	{
		get
		{
			if (applicationIsQuitting)
			{
				return null;
			}
			
			lock(_lock)
			{
				if (_instance == null)
				{
					_instance = (T)FindObjectOfType(typeof(T));
					
					// With more than one T in the scene, the first one found is returned, and no
					// object is created or kept across loads.
					if (FindObjectsOfType(typeof(T)).Length > 1)
					{					
						return _instance;
					}
					
					if (_instance == null)
					{
						GameObject singleton = new GameObject();
						_instance = singleton.AddComponent<T>();
						singleton.name = "(singleton) "+ typeof(T).ToString();
						
						DontDestroyOnLoad(singleton);
					}
				}
				return _instance;
			}
		}
	}
	
	/// <summary>
	/// Destroying any instance sets the flag, and from then on Instance returns null for this T.
	/// </summary>
	public void OnDestroy()
	{
		applicationIsQuitting = true;
	}
}
