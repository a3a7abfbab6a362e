// Stand-in for the SwissArmyKnife library (not its code): the singletons and the Finder helpers
// that the game's scripts call.
using System.Linq;
using UnityEngine;

namespace SwissArmyKnife
{
	/// <summary>The object of that type in the scene, found again once the cached one is destroyed.</summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _instance;

		public static T Instance
		{
			get
			{
				if (!_instance)
					_instance = FindObjectOfType<T>();
				return _instance;
			}
		}
	}

	/// <summary>Like Singleton, but created when missing and kept across level loads.</summary>
	public class SingletonPersistent<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _instance;

		public static T Instance
		{
			get
			{
				if (!_instance)
				{
					_instance = FindObjectOfType<T>() ?? new GameObject(typeof(T).Name).AddComponent<T>();
					DontDestroyOnLoad(_instance);
				}
				return _instance;
			}
		}
	}

	public static class Finder
	{
		public static T GetClosestComponent<T>(Vector3 position) where T : Component
		{
			return Object.FindObjectsOfType<T>().OrderBy(c => Vector3.Distance(c.transform.position, position)).FirstOrDefault();
		}

		/// <summary>Casts a ray from the main camera through the mouse against the layers' colliders.</summary>
		public static T GetComponentUnderMouse<T>(LayerMask layerMask) where T : Component
		{
			RaycastHit hit;
			if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, layerMask))
				return null;
			return hit.collider.GetComponent<T>();
		}
	}
}
