// Stand-in for UnityEngine's scene objects: Object, GameObject, Component, Behaviour, MonoBehaviour
// and Transform, with Find by name or path, SendMessage by reflection, coroutines, Destroy and
// Instantiate. Only the members the game's scripts call, plus what the host needs to build a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Models the scene graph. Each GameObject owns a Transform and its other components, and joins
	/// Engine.objects unless it was cloned or made a prefab; Transform parents link objects into
	/// trees that Tree walks. Destroy only queues the object with a due time, and Engine.Frame
	/// later calls DestroyNow. For a plain component, DestroyNow removes just that component. For a
	/// GameObject or a Transform, it calls OnDisable on awoken components and OnDestroy on every
	/// component across the whole subtree. SendMessage finds a method by name and argument count
	/// through reflection, falling back to one with no parameters. It converts the arguments and
	/// starts any IEnumerator result as a coroutine.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.destroyAt.Add(new KeyValuePair<float, Object>(Engine.time + t, obj));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is Component comp && !(comp is Transform))
			{
				if (comp.gameObject.components.Remove(comp) && comp.awoken) Engine.Call(comp, "OnDisable");
				return;
			}
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go == null || go.destroyed) return;
			foreach (GameObject o in go.Tree().ToList())
			{
				foreach (Component c in o.components)
				{
					if (c.awoken) Engine.Call(c, "OnDisable");
					Engine.Call(c, "OnDestroy");
				}
				o.destroyed = true;
				Engine.objects.Remove(o);
			}
			go.transform.parent?.children.Remove(go.transform);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = ((GameObject)original).Clone(null);
			go.transform.position = position;
			foreach (GameObject o in go.Tree()) Engine.objects.Add(o);
			if (Engine.started)
			{
				foreach (Component c in go.Tree().SelectMany(o => o.components).ToList()) Engine.Awaken(c);
			}
			return go;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class GameObject : Object
	{
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed;
		bool active = true;

		public GameObject(string name)
			: this(name, true)
		{
		}

		GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (inScene) Engine.objects.Add(this);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			active = value;
		}

		/// <summary>Takes the object and its children out of the scene, as a prefab asset.</summary>
		public GameObject MakePrefab()
		{
			foreach (GameObject o in Tree()) Engine.objects.Remove(o);
			return this;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (Engine.started && Engine.objects.Contains(this)) Engine.Awaken(c);
			return c;
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() where T : Component
		{
			return components.OfType<T>().ToArray();
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject go in Engine.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform.parent;
				int i = parts.Length - 2;
				while (i >= 0 && t != null && t.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0) return go;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Send(methodName, new object[0], true);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, new object[] { value }, true);
		}

		/// <summary>Calls the named method on every component; an IEnumerator result runs as a coroutine.</summary>
		internal bool Send(string methodName, object[] args, bool requireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = Engine.Find(c.GetType(), methodName, args.Length);
				object[] callArgs = args;
				if (m == null && args.Length > 0)
				{
					m = Engine.Find(c.GetType(), methodName, 0);
					callArgs = new object[0];
				}
				if (m == null) continue;
				ParameterInfo[] ps = m.GetParameters();
				for (int i = 0; i < ps.Length; i++) callArgs[i] = Engine.Convert(callArgs[i], ps[i].ParameterType);
				received = true;
				object r = Engine.Invoke(m, c, callArgs);
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			if (!received && requireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
			return received;
		}

		internal IEnumerable<GameObject> Tree()
		{
			yield return this;
			foreach (Transform child in transform.children.ToList())
			{
				foreach (GameObject o in child.gameObject.Tree()) yield return o;
			}
		}

		internal GameObject Clone(Transform parent)
		{
			GameObject copy = new GameObject(name, false) { active = active };
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localScale = transform.localScale;
			copy.transform.parent = parent;
			foreach (Component c in components.Where(c => !(c is Transform)))
			{
				Component cc = c.CloneFor(copy);
				copy.components.Add(cc);
			}
			foreach (Transform child in transform.children) child.gameObject.Clone(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken;
		internal bool startedUp;

		public Transform transform => gameObject.transform;

		public override string name
		{
			get => gameObject.name;
			set => gameObject.name = value;
		}

		public Component GetComponent(string type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public void SendMessage(string methodName)
		{
			gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			gameObject.SendMessage(methodName, value);
		}

		internal Component CloneFor(GameObject owner)
		{
			Component c = (Component)MemberwiseClone();
			c.gameObject = owner;
			c.awoken = false;
			c.startedUp = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			Engine.coroutines.Add(co);
			co.Step();
			return co;
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}

		/// <summary>There is one scene in this stand-in, so every object already outlives it.</summary>
		public void DontDestroyOnLoad(Object target)
		{
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}
	}
}
