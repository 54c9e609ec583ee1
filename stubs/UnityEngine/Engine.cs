// Stand-in for the Unity engine's player loop (not the engine): the host and the tests drive it.
// It holds the scene, runs Awake/OnEnable/Start, Update and coroutines each frame on a simulated
// clock, runs work posted from other threads on the main thread, and sends engine messages.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Drives the simulated player loop. Each Frame advances the clock by frameTime and runs
	/// actions posted from any thread. It then awakens new components (Awake, then OnEnable) and
	/// calls Start once, running an IEnumerator result as a coroutine. Next it calls Update on
	/// started, active, enabled components, steps the coroutines that are due and destroys objects
	/// whose time has passed. Last, it clears the pressed keys. Messages are found by reflection
	/// through a type and its base types and cached per name and argument count. Reset unloads
	/// everything so a test can start fresh.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static float frameTime = 1f / 30f;
		public static bool started;
		public static bool quitting;
		internal static float time;
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<float, Object>> destroyAt = new List<KeyValuePair<float, Object>>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		static Engine()
		{
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		}

		/// <summary>Runs the action on the main thread at the start of the next frame (thread-safe).</summary>
		public static void Post(Action action)
		{
			posted.Enqueue(action);
		}

		/// <summary>Sends the message to every component of every active scene object, no receiver needed.</summary>
		public static void Broadcast(string method, params object[] args)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.activeInHierarchy && !go.destroyed) go.Send(method, args, false);
			}
		}

		public static void Frame()
		{
			started = true;
			time += frameTime;
			Time.deltaTime = frameTime;
			while (posted.TryDequeue(out Action action)) action();
			foreach (Component c in Live().ToArray())
			{
				if (!c.awoken) Awaken(c);
			}
			foreach (Component c in Live().ToArray())
			{
				if (!c.startedUp && c.awoken && !c.gameObject.destroyed)
				{
					c.startedUp = true;
					object r = Call(c, "Start");
					if (r is IEnumerator e) ((MonoBehaviour)c).StartCoroutine(e);
				}
			}
			foreach (Component c in Live().ToArray())
			{
				if (c.startedUp && !c.gameObject.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)) Call(c, "Update");
			}
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.resumeAt > time) continue;
				co.Step();
			}
			coroutines.RemoveAll(co => co.done);
			foreach (var pair in destroyAt.ToArray())
			{
				if (pair.Key <= time)
				{
					destroyAt.Remove(pair);
					Object.DestroyNow(pair.Value);
				}
			}
			Input.keysDown.Clear();
		}

		/// <summary>Ends the play session as the engine does on quit: OnApplicationQuit, then prefs saved.</summary>
		public static void Shutdown()
		{
			if (quitting) return;
			quitting = true;
			Broadcast("OnApplicationQuit");
			foreach (Component c in Live().ToArray()) Call(c, "OnDisable");
			PlayerPrefs.Save();
		}

		/// <summary>Unloads the scene and resets the clock, so a test can build a new one.</summary>
		public static void Reset()
		{
			foreach (Component c in Live().ToArray())
			{
				if (c.awoken) Call(c, "OnDisable");
			}
			objects.Clear();
			coroutines.Clear();
			destroyAt.Clear();
			while (posted.TryDequeue(out _)) { }
			time = 0;
			started = false;
			quitting = false;
			Application.quitRequested = false;
			Input.keysDown.Clear();
			PlayerPrefs.Reload();
		}

		static IEnumerable<Component> Live()
		{
			return objects.Where(o => o.activeInHierarchy && !o.destroyed).SelectMany(o => o.components);
		}

		internal static void Awaken(Component c)
		{
			c.awoken = true;
			Call(c, "Awake");
			Call(c, "OnEnable");
		}

		internal static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			lock (methods)
			{
				if (!methods.TryGetValue(key, out MethodInfo m))
				{
					for (Type t = type; t != null && m == null; t = t.BaseType)
					{
						m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
					}
					methods[key] = m;
				}
				return m;
			}
		}

		internal static object Call(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name, 0);
			try
			{
				return m == null ? null : Invoke(m, c, new object[0]);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				return null;
			}
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				return null;
			}
		}

		/// <summary>Converts a message argument to the parameter type, as the host's typed commands need.</summary>
		public static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type == typeof(bool) && value is string s) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal float resumeAt;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Step()
		{
			while (stack.Count > 0)
			{
				if (owner.gameObject.destroyed) break;
				IEnumerator top = stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
					break;
				}
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				resumeAt = y is WaitForSeconds w ? Engine.time + w.seconds : Engine.time;
				return;
			}
			done = true;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		/// <summary>
		/// realtimeSinceStartup follows the simulated clock here, unlike Unity, where it measures
		/// real time since the player started.
		/// </summary>
		public static float realtimeSinceStartup => Engine.time;
		public static float time => Engine.time;
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}

	public static class Input
	{
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Here the size is fixed and any code may set it, unlike Unity, where Screen.width and
		/// height are read-only and report the actual display.
		/// </summary>
		public static int width = 1080;
		public static int height = 1920;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		public static string persistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "data");
		public static bool quitRequested;

		public static void Quit()
		{
			quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
