// Stand-in for the Unity engine (not Unity's code): the player loop that sends Unity's messages in
// Unity's order, coroutines, level loading, and the static services Time, Input, Application,
// Debug and PlayerPrefs. Host is the stand-in's own entry point for the program that plays it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FRAME_TIME = 0.02f;

		static readonly List<KeyValuePair<string, Action>> _levels = new List<KeyValuePair<string, Action>>();
		static readonly List<Routine> _routines = new List<Routine>();
		static List<MonoBehaviour> _waking;
		static float _fixedTimeLeft;
		static int _frame;
		internal static int _pendingLevel = -1;

		public static bool Quitting { get; internal set; }

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public float wakeTime;
			public int frame;
		}

		/// <summary>Registers a level in build order; build makes its objects as the scene would.</summary>
		public static void AddLevel(string name, Action build) { _levels.Add(new KeyValuePair<string, Action>(name, build)); }

		internal static int LevelIndex(string name) { return _levels.FindIndex(l => l.Key == name); }

		public static string LevelName { get { return _levels[Application.loadedLevel].Key; } }

		/// <summary>Destroys every root not kept, builds the level, then Awake and OnLevelWasLoaded.</summary>
		public static void Load(int index)
		{
			_pendingLevel = -1;
			foreach (GameObject root in GameObject._all.Where(g => g.transform.parent == null && !g._keep).ToArray())
				root.Kill();
			Application.loadedLevel = index;
			_waking = new List<MonoBehaviour>();
			_levels[index].Value();
			List<MonoBehaviour> woken = _waking;
			_waking = null;
			woken.ForEach(b => Send(b, "Awake"));
			Broadcast("OnLevelWasLoaded", index);
		}

		/// <summary>Awake comes at once, or once the level's objects are all built.</summary>
		internal static void Born(MonoBehaviour behaviour)
		{
			behaviour._started = false;
			if (_waking != null)
				_waking.Add(behaviour);
			else
				Send(behaviour, "Awake");
		}

		/// <summary>One frame: Start, FixedUpdate and the physics step for each fixed step of scaled
		/// time, Update, coroutines, LateUpdate, then a pending level load.</summary>
		public static void Frame()
		{
			_frame++;
			Time.deltaTime = FRAME_TIME * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour behaviour in Live().Where(b => !b._started))
			{
				behaviour._started = true;
				Send(behaviour, "Start");
			}
			for (_fixedTimeLeft += Time.deltaTime; _fixedTimeLeft >= Time.fixedDeltaTime; _fixedTimeLeft -= Time.fixedDeltaTime)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step();
			}
			Broadcast("Update");
			foreach (Routine routine in _routines.ToArray())
			{
				if (!routine.owner)
					_routines.Remove(routine);
				else if (routine.frame < _frame && Time.time >= routine.wakeTime)
					Resume(routine);
			}
			Broadcast("LateUpdate");
			Input.EndFrame();
			if (_pendingLevel >= 0)
				Load(_pendingLevel);
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
		{
			var routine = new Routine { owner = owner, steps = steps };
			_routines.Add(routine);
			Resume(routine);
		}

		static void Resume(Routine routine)
		{
			if (!routine.steps.MoveNext())
			{
				_routines.Remove(routine);
				return;
			}
			routine.frame = _frame;
			var wait = routine.steps.Current as WaitForSeconds;
			routine.wakeTime = wait == null ? 0 : Time.time + wait._seconds;
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return GameObject._all.ToArray().SelectMany(g => g._components.ToArray()).OfType<MonoBehaviour>()
				.Where(b => b && b.enabled && b.gameObject.activeInHierarchy);
		}

		static void Broadcast(string message, params object[] arguments)
		{
			foreach (MonoBehaviour behaviour in Live())
				Send(behaviour, message, arguments);
		}

		internal static void Send(GameObject target, string message, params object[] arguments)
		{
			foreach (MonoBehaviour behaviour in target._components.OfType<MonoBehaviour>().Where(b => b.enabled).ToArray())
				Send(behaviour, message, arguments);
		}

		/// <summary>As in Unity, an exception in a message is logged and the game goes on.</summary>
		static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
		{
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				if (method != null && method.GetParameters().Length == arguments.Length)
					method.Invoke(behaviour, arguments);
			}
			catch (TargetInvocationException error)
			{
				Debug.LogError(error.InnerException);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
	}

	public enum KeyCode { A, Escape, LeftControl, RightControl }

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _pressed = new HashSet<KeyCode>();

		/// <summary>Set by the host as the player's mouse moves.</summary>
		public static Vector3 mousePosition;

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _pressed.Contains(key); }

		/// <summary>For the host: the player presses or releases a key.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && _held.Add(key))
				_pressed.Add(key);
			else if (!down)
				_held.Remove(key);
		}

		internal static void EndFrame() { _pressed.Clear(); }
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static int loadedLevel { get; internal set; }

		/// <summary>Ends the host's loop.</summary>
		public static void Quit() { Host.Quitting = true; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void LoadLevel(int index) { Host._pendingLevel = index; }
		public static void LoadLevel(string name) { LoadLevel(Host.LevelIndex(name)); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue = "")
		{
			string value;
			return _values.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value) { _values[key] = value; }
	}
}
