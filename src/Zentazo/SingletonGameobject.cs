/*
 * Gives each subclass T one instance: instance finds an existing T, else creates a persistent
 * GameObject named "_" plus the type name. Awake destroys any other GameObject carrying a second
 * copy.
 */
using UnityEngine;

namespace Zentazo
{
	public abstract class SingletonGameobject<T> : MonoBehaviour where T : MonoBehaviour
	{
		protected static T _instance;

		protected SingletonGameobject () { }
		
		public static T instance
		{
			get
			{
				if (!_instance)
				{
					_instance = FindObjectOfType<T> ();
				}
				
				if (!_instance)
				{
					GameObject container = new GameObject ("_" + typeof (T).ToString ());
					DontDestroyOnLoad (container);
					_instance = container.AddComponent<T> ();
				}
				
				return (T)_instance;
			}
		}

		void Awake()
		{
			// During AddComponent in instance, _instance is still unassigned, so the new object
			// survives.
			if (_instance != null && _instance.gameObject != gameObject)
			{
				Destroy(gameObject);
			}
		}
	}
}
