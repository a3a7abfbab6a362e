// Stand-in for the Unity engine (not Unity's code): physics with box colliders, renderers, the
// camera, sound, and the UI components, with only the members that the game's scripts call.
// Nothing is drawn: a renderer only has bounds, and a sound is written to the console.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Rendering;

namespace UnityEngine
{
	/// <summary>An axis-aligned box of the given size around its object, on its object's layer.</summary>
	public class Collider : Component
	{
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public class Collision
	{
		public Collider collider;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public float distance;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1, drag, angularDrag = 0.05f;
		Vector3 _force, _torque;
		readonly HashSet<Collider> _touching = new HashSet<Collider>();

		public void AddForce(float x, float y, float z) { _force = _force + new Vector3(x, y, z); }
		public void AddTorque(float x, float y, float z) { _torque = _torque + new Vector3(x, y, z); }

		/// <summary>Integrates the forces, moves the body, and sends OnCollisionEnter to its object for
		/// each collider that its own collider starts to overlap.</summary>
		internal void Step(float step)
		{
			velocity = (velocity + _force * (step / mass)) * Mathf.Max(0, 1 - drag * step);
			angularVelocity = (angularVelocity + _torque * (step / mass)) * Mathf.Max(0, 1 - angularDrag * step);
			_force = _torque = Vector3.zero;
			transform.position = transform.position + velocity * step;
			transform.eulerAngles = transform.eulerAngles + angularVelocity * (step / Mathf.Deg2Rad);
			Collider own = GetComponent<Collider>();
			foreach (Collider other in Object.FindObjectsOfType<Collider>().Where(c => c != own))
			{
				if (!own.bounds.Intersects(other.bounds))
					_touching.Remove(other);
				else if (_touching.Add(other))
					Host.Send(gameObject, "OnCollisionEnter", new Collision { collider = other });
			}
		}
	}

	public static class Physics
	{
		internal static void Step()
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
				body.Step(Time.fixedDeltaTime);
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider collider in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
			{
				float distance;
				if (collider.bounds.IntersectRay(ray, out distance) && distance <= maxDistance && distance < hit.distance)
					hit = new RaycastHit { collider = collider, distance = distance };
			}
			return hit.collider;
		}
	}

	/// <summary>Its bounds are its object's position and scale.</summary>
	public class Renderer : Component
	{
		public ShadowCastingMode shadowCastingMode;
		public Bounds bounds { get { return new Bounds(transform.position, transform.localScale); } }
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Looks along +z; a screen pixel is a world unit from the camera's position.</summary>
	public class Camera : Behaviour
	{
		public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(transform.position + new Vector3(position.x, position.y, 0), Vector3.forward);
		}
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Component
	{
		public bool blocksRaycasts = true;
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	/// <summary>The sound device: a clip played writes its name to the console.</summary>
	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { Debug.Log("Son : " + clip.name); }
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void Invoke() { _listeners.ToList().ForEach(l => l()); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public float fillAmount = 1;
		public Color color = new Color(1, 1, 1);
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	public class InputField : Behaviour
	{
		public string text = "";
		public int characterLimit;
	}

	public class Shadow : Behaviour { }

	/// <summary>Lays the active children out downwards, one every spacing, after each frame's updates.</summary>
	public class VerticalLayoutGroup : MonoBehaviour
	{
		public float spacing = 40;

		void LateUpdate()
		{
			int place = 0;
			foreach (Transform child in transform._children.Where(c => c.gameObject.activeSelf))
				child.localPosition = new Vector3(0, -spacing * place++, 0);
		}
	}
}
