// Stand-in for the Unity engine (not Unity's code): its object model, GameObject, Component,
// Transform and MonoBehaviour, with only the members that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		public string name;

		// Like Unity, a destroyed object compares equal to null and tests false.
		public static implicit operator bool(Object obj) { return !(obj is null) && !obj._destroyed; }
		public static bool operator ==(Object a, Object b) { return (bool)a ? ReferenceEquals(a, b) : !(bool)b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>
		/// Destruction happens at once here; Unity waits until after the current Update loop, and
		/// its Destroy accepts any Object, not only a GameObject.
		/// </summary>
		public static void Destroy(GameObject obj) { obj.Kill(); }

		public static void DontDestroyOnLoad(Object target)
		{
			((target as Component)?.gameObject ?? (GameObject)target)._keep = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject._all.Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();
		}

		/// <summary>Copies the object with its children and components; references that point inside the
		/// copied hierarchy are pointed at the copy.</summary>
		public static GameObject Instantiate(GameObject original)
		{
			var copies = new Dictionary<Object, Object>();
			// Unity names the copy with a "(Clone)" suffix; here the copy keeps the original's
			// name.
			GameObject copy = original.Copy(null, copies);
			copy.transform.localPosition = original.transform.position;
			foreach (Component component in copies.Values.OfType<Component>())
				for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (field.GetValue(component) is Object value && copies.ContainsKey(value))
							field.SetValue(component, copies[value]);
			foreach (MonoBehaviour behaviour in copies.Values.OfType<MonoBehaviour>())
				Host.Born(behaviour);
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> _all = new List<GameObject>();
		internal List<Component> _components = new List<Component>();
		internal bool _keep;
		bool _active = true;
		public int layer;

		public Transform transform { get; private set; }

		/// <summary>A UI object is made with typeof(RectTransform) among the components.</summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_all.Add(this);
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			foreach (Type type in components.Where(t => t != typeof(RectTransform)))
				AddComponent(type);
		}

		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		/// <summary>
		/// Only the flag changes: unlike Unity, no OnEnable or OnDisable message is sent.
		/// </summary>
		public void SetActive(bool value) { _active = value; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(required._type) == null)
					AddComponent(required._type);
			var component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			if (component is MonoBehaviour behaviour)
				Host.Born(behaviour);
			return component;
		}

		void Attach(Component component)
		{
			component.gameObject = this;
			component.name = name;
			_components.Add(component);
		}

		Component GetComponent(Type type) { return _components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponent<T>() { return _components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>()
		{
			// Unity returns a component only from an active GameObject; this stub returns one on
			// this object even when it is inactive.
			T found = GetComponent<T>();
			foreach (Transform child in transform._children)
				if (found == null && child.gameObject.activeInHierarchy)
					found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		/// <summary>
		/// Unlike Unity, no OnDestroy message is sent to the behaviours being destroyed.
		/// </summary>
		internal void Kill()
		{
			foreach (Transform child in transform._children.ToArray())
				child.gameObject.Kill();
			transform.parent?._children.Remove(transform);
			_all.Remove(this);
			_destroyed = true;
			_components.ForEach(c => c._destroyed = true);
		}

		internal GameObject Copy(Transform parent, Dictionary<Object, Object> copies)
		{
			var copy = (GameObject)MemberwiseClone();
			copies[this] = copy;
			_all.Add(copy);
			copy._components = new List<Component>();
			foreach (Component component in _components)
			{
				var clone = (Component)component.MemberwiseCloneOf();
				copies[component] = clone;
				copy.Attach(clone);
			}
			copy.transform = (Transform)copies[transform];
			copy.transform._parent = parent;
			copy.transform._children = transform._children.Select(c => c.gameObject.Copy(copy.transform, copies).transform).ToList();
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		internal object MemberwiseCloneOf() { return MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		/// <summary>
		/// Unity returns a Coroutine handle; this stub returns nothing.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) { Host.StartCoroutine(this, routine); }
	}

	public class WaitForSeconds
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	/// <summary>Positions and angles add up along the parents; rotation and scale do not carry to the
	/// children.</summary>
	public class Transform : Component
	{
		internal Transform _parent;
		internal List<Transform> _children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			get { return _parent ? _parent.position + localPosition : localPosition; }
			set { localPosition = _parent ? value - _parent.position : value; }
		}

		public Vector3 eulerAngles
		{
			get { return _parent ? _parent.eulerAngles + localEulerAngles : localEulerAngles; }
			set { localEulerAngles = _parent ? value - _parent.eulerAngles : value; }
		}

		public Quaternion rotation
		{
			get { return Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z); }
			set { eulerAngles = value.eulerAngles; }
		}

		public Vector3 forward
		{
			get
			{
				float pitch = eulerAngles.x * Mathf.Deg2Rad, yaw = eulerAngles.y * Mathf.Deg2Rad;
				return new Vector3(Mathf.Sin(yaw) * Mathf.Cos(pitch), -Mathf.Sin(pitch), Mathf.Cos(yaw) * Mathf.Cos(pitch));
			}
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value); }
		}

		/// <summary>Keeps the world position and angles; the child goes last among its new siblings.</summary>
		public void SetParent(Transform newParent)
		{
			Vector3 worldPosition = position, worldAngles = eulerAngles;
			_parent?._children.Remove(this);
			_parent = newParent;
			newParent?._children.Add(this);
			position = worldPosition;
			eulerAngles = worldAngles;
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public Transform FindChild(string childName) { return _children.FirstOrDefault(c => c.gameObject.name == childName); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = value; }
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Screen-space UI: the rect is centred on its position and spans its sizeDelta.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera camera)
		{
			Vector3 offset = (Vector3)screenPoint - rect.position;
			return Mathf.Abs(offset.x) <= rect.sizeDelta.x / 2 && Mathf.Abs(offset.y) <= rect.sizeDelta.y / 2;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		internal Type _type;
		public RequireComponent(Type type) { _type = type; }
	}

	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}
}
