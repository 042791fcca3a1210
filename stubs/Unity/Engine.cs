// Stand-in for the Unity engine (a host program, not rebuilt): the members of its API that the game
// scripts call, and a plain player loop (Host) that the host example and the tests drive frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		public static Object Instantiate(Object original) { return Host.Clone(original); }
		public static void Destroy(Object obj) { Host.Destroy(obj); }
		/// <summary>
		/// Does nothing here; Unity keeps the object when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { }
		public override string ToString() { return name; }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy { get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Host.objects.Add(this);
		}

		public void SetActive(bool value)
		{
			// Calls no OnEnable or OnDisable, which Unity calls when activation changes.
			activeSelf = value;
			if (value) Host.Wake(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Host.Wake(this);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>() { return Host.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray(); }

		public static GameObject Find(string name)
		{
			// Matches the whole name only; Unity also takes a path with slashes and walks the
			// hierarchy.
			return Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				MethodInfo m = Host.Method(c.GetType(), methodName);
				if (m == null) continue;
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
				received = true;
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		/// <summary>
		/// worldPositionStays is ignored, as this Transform has no position, rotation or scale.
		/// </summary>
		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			SetParentQuiet(newParent);
			Host.Wake(gameObject);
		}

		public void DetachChildren()
		{
			foreach (Transform child in children.ToList()) child.SetParentQuiet(null);
		}

		internal void SetParentQuiet(Transform newParent)
		{
			if (parent != null) parent.children.Remove(this);
			parent = newParent;
			if (parent != null) parent.children.Add(this);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: setting it calls no OnEnable or OnDisable, unlike Unity's enabled
		/// property.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Host.Routine r = new Host.Routine { owner = this, body = routine };
			Host.routines.Add(r);
			Host.Step(r);
			// Yielding this Coroutine from another routine only waits one frame here, where Unity
			// waits until this routine ends.
			return new Coroutine();
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Host.Method(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public enum TouchPhase { Began }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public static class Input
	{
		internal static List<Touch> touches = new List<Touch>();
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// Advances only with Host frames, the same as time, while Unity's counts real seconds
		/// since startup.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { values[key] = value; }
		/// <summary>
		/// Writes nothing; the values stay in memory, while Unity stores them on disk.
		/// </summary>
		public static void Save() { }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message + ""); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
		public static void LogError(object message) { Host.Print("Error: " + message); }
	}

	/// <summary>The player loop of this stand-in: the scene's objects, frames, coroutines, touches and
	/// the messages that the Android side sends. Not part of Unity's API.</summary>
	public static class Host
	{
		public static TextWriter output = Console.Out;
		public static float frameSeconds = 0.05f;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		static List<Object> doomed = new List<Object>();
		static List<Touch> nextTouches = new List<Touch>();
		static List<Action> messages = new List<Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float wakeAt;
		}

		public static void Print(string line) { output.WriteLine(line); }

		/// <summary>A touch that begins at this screen point on the next frame.</summary>
		public static void Touch(float x, float y)
		{
			nextTouches.Add(new Touch { phase = TouchPhase.Began, position = new Vector2(x, y) });
		}

		/// <summary>Runs frames for the given seconds of game time (at least one frame).</summary>
		public static void Run(float seconds)
		{
			do { Frame(); seconds -= frameSeconds; } while (seconds > 0.0001f);
		}

		public static void Frame()
		{
			Time.time += frameSeconds;
			Time.realtimeSinceStartup += frameSeconds;
			Input.touches = nextTouches;
			nextTouches = new List<Touch>();
			List<Action> due = messages;
			messages = new List<Action>();
			foreach (Action message in due) message();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started) { b.started = true; Call(b, "Start"); }
			}
			// LateUpdate and FixedUpdate, which Unity also calls, never run here.
			foreach (MonoBehaviour b in Behaviours()) Call(b, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (r.wakeAt <= Time.time + 0.0001f) Step(r);
			}
			DestroyDoomed();
		}

		/// <summary>The app goes to the background and comes back: OnApplicationPause(true), then (false), to each active behaviour that has it.</summary>
		public static void Pause()
		{
			foreach (bool paused in new[] { true, false })
			{
				foreach (MonoBehaviour b in Behaviours())
				{
					MethodInfo m = Method(b.GetType(), "OnApplicationPause");
					if (m != null && m.GetParameters().Length == 1) m.Invoke(b, new object[] { paused });
				}
			}
		}

		/// <summary>Sends a message to a GameObject on the next frame, as UnitySendMessage does.</summary>
		public static void Send(string objectName, string methodName, string value)
		{
			messages.Add(() =>
			{
				GameObject target = GameObject.Find(objectName);
				if (target != null) target.SendMessage(methodName, value);
				else Debug.LogError("UnitySendMessage: object " + objectName + " not found");
			});
		}

		/// <summary>Ends the scene: every object, routine, message, touch and preference goes.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects) g.destroyed = true;
			objects.Clear();
			routines.Clear();
			doomed.Clear();
			messages.Clear();
			nextTouches.Clear();
			Input.touches.Clear();
			PlayerPrefs.values.Clear();
			com.offsdkcallnov.UnityCallOffNov.iconShown = false;
			paycom.paynovoff.PayCallNovOff.nextPaid = false;
			Social.Active = null;
			GooglePlayGames.PlayGamesPlatform.Reset();
			Prime31.GoogleIAB.owned.Clear();
			Prime31.GoogleIAB.nextPaid = Prime31.GoogleIAB.verifySignatures = false;
			GameCircleManager.best.Clear();
			Time.time = Time.realtimeSinceStartup = 0;
			Random.InitState(1);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return objects.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
				.Where(b => b.enabled && b.awoken && !b.destroyed && b.gameObject.activeInHierarchy);
		}

		internal static void Step(Routine r)
		{
			if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy || !r.body.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.wakeAt = Time.time + (wait != null ? wait.seconds : 0.0001f);
		}

		internal static MethodInfo Method(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			}
			return methods[(type, name)] = found;
		}

		static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = Method(b.GetType(), name);
			if (m != null && m.GetParameters().Length == 0) m.Invoke(b, null);
		}

		/// <summary>Every object of the scene, each root followed by its children, depth first.</summary>
		public static IEnumerable<GameObject> Scene()
		{
			return objects.Where(g => g.transform.parent == null).ToList().SelectMany(Tree);
		}

		/// <summary>The object and all below it, inactive ones too, depth first.</summary>
		public static IEnumerable<GameObject> Tree(GameObject root)
		{
			yield return root;
			foreach (Transform child in root.transform.children.ToList())
				foreach (GameObject g in Tree(child.gameObject)) yield return g;
		}

		/// <summary>Awake for every component that is active in the hierarchy and not awake yet.</summary>
		internal static void Wake(GameObject root)
		{
			if (!root.activeInHierarchy) return;
			foreach (GameObject g in Tree(root).ToList())
			{
				if (!g.activeInHierarchy) continue;
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
				{
					if (b.awoken) continue;
					b.awoken = true;
					Call(b, "Awake");
				}
			}
		}

		/// <summary>Destroy takes effect at the end of the frame, as in Unity: until then the object stays where it is.</summary>
		internal static void Destroy(Object obj) { doomed.Add(obj); }

		static void DestroyDoomed()
		{
			List<Object> due = doomed;
			doomed = new List<Object>();
			foreach (Object obj in due) DestroyNow(obj);
		}

		/// <summary>
		/// No OnDestroy is called on any destroyed behaviour, unlike Unity.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (obj is Component c && !(obj is Transform))
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			GameObject go = obj is Component t ? t.gameObject : (GameObject)obj;
			go.transform.SetParentQuiet(null);
			foreach (GameObject g in Tree(go).ToList())
			{
				g.destroyed = true;
				foreach (Component part in g.components) part.destroyed = true;
				objects.Remove(g);
			}
		}

		/// <summary>Instantiate: clones the hierarchy; references inside it point into the clone.</summary>
		internal static Object Clone(Object original)
		{
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
				{
					// Only public fields are copied, and UnityEvents stay as the new instance made
					// them; Unity also copies private fields marked SerializeField and the
					// persistent listeners of UnityEvents.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(pair.Key);
						if (value is Delegate || value is Events.UnityEventBase) continue;
						if (value is Object o && map.ContainsKey(o)) value = map[o];
						f.SetValue(pair.Value, value);
					}
				}
			}
			Wake(copy);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { activeSelf = source.activeSelf };
			copy.transform.SetParentQuiet(parent);
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component part in source.components)
			{
				if (part is Transform) continue;
				Component c = (Component)Activator.CreateInstance(part.GetType());
				c.gameObject = copy;
				copy.components.Add(c);
				map[part] = c;
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }
}
