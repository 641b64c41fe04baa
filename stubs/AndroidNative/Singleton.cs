// Plain stand-in for the SA Android Native plugin's singleton base (device plugin, not rebuilt): finds the component or makes one that survives scene loads.
using UnityEngine;

namespace SA.Common.Pattern
{
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = FindObjectOfType<T>();
					if (s_instance == null)
						s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(s_instance.gameObject);
				}
				return s_instance;
			}
		}
	}
}
