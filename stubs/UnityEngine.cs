// Stand-in for the Unity engine (UnityEngine), which is not served and is not rebuilt: a plain engine
// with only the members that the game's scripts and the host example call. Engine is the stand-in's
// own player loop, which the host drives frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static List<GameObject> scene = new List<GameObject>();
		static List<IEnumerator> coroutines = new List<IEnumerator>();
		public static bool running = true;

		internal static void Add(GameObject o) { scene.Add(o); }
		internal static void Remove(GameObject o) { scene.Remove(o); }
		internal static GameObject[] Active() { return scene.Where(o => o.activeInHierarchy).ToArray(); }

		public static void Clear()
		{
			scene.Clear();
			coroutines.Clear();
			Time.time = 0;
			running = true;
			Input.touches = new Touch[0];
		}

		// One frame: Start for the scripts that have not started, Update on the active objects, then
		// each coroutine steps on from its last yield.
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			MonoBehaviour[] behaviours = Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeInHierarchy))
				b.Send("Update");
			foreach (IEnumerator c in coroutines.ToArray())
				if (!c.MoveNext()) coroutines.Remove(c);
		}

		internal static void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) coroutines.Add(routine);
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		// As in the engine, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static Object Instantiate(Object original) { return ((GameObject)original).Clone(); }
		public static void Destroy(Object o) { ((GameObject)o).Remove(); }
		public static void DestroyImmediate(Object o) { Destroy(o); }
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;
		public Transform transform;
		public GameObject gameObject { get { return this; } }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}
		public void SetActive(bool value) { active = value; }

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T AddComponent<T>() where T : Component, new() { return (T)Attach(new T()); }

		// Awake runs as soon as a script is added.
		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			(c as MonoBehaviour)?.Send("Awake");
			return c;
		}

		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				b.Send(methodName);
		}

		internal GameObject Clone()
		{
			GameObject copy = new GameObject(name + "(Clone)");
			copy.active = active;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			foreach (Component c in components.Skip(1))
				copy.Attach(c.Copy());
			return copy;
		}

		internal void Remove()
		{
			if (destroyed) return;
			destroyed = true;
			components.ForEach(c => c.destroyed = true);
			transform.parent = null;
			Engine.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// The engine calls a script's messages (Awake, Start, Update, OnMouseDown) by name, private or not.
		internal void Send(string method)
		{
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		public void StartCoroutine(IEnumerator routine) { Engine.StartCoroutine(routine); }
	}

	public class Transform : Component
	{
		Transform parentTransform;
		List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}
		public Quaternion rotation { get { return parent == null ? localRotation : parent.rotation * localRotation; } }
		public Vector3 position { get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; } }

		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }
		public Transform FindChild(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName); }
		public bool IsChildOf(Transform ancestor) { return this == ancestor || (parent != null && parent.IsChildOf(ancestor)); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float magnitude { get { return MathF.Sqrt(Dot(this, this)); } }
		public Vector3 normalized { get { return this * (1 / magnitude); } }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// The Hamilton product: b's rotation, then a's.
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}

		// Degrees, turned about z, then x, then y, as the engine does.
		public static Quaternion Euler(float x, float y, float z)
		{
			return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
		}

		static Quaternion Axis(float ax, float ay, float az, float degrees)
		{
			float half = degrees * MathF.PI / 360, sin = MathF.Sin(half);
			return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
		}

		// Spherical interpolation along the shorter arc, t clamped to 0..1, the result normalised.
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Math.Clamp(t, 0f, 1f);
			a = Normalize(a);
			b = Normalize(b);
			float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0)
			{
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			float angle = MathF.Acos(Math.Min(dot, 1f)), sin = MathF.Sin(angle);
			float wa = sin < 1e-5f ? 1 - t : MathF.Sin((1 - t) * angle) / sin;
			float wb = sin < 1e-5f ? t : MathF.Sin(t * angle) / sin;
			return Normalize(new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		static Quaternion Normalize(Quaternion q)
		{
			float m = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public class SphereCollider : Component
	{
		public float radius = 0.5f;
	}

	public static class Physics
	{
		// Tests the ray against the sphere colliders of the active objects; the hit is the one whose
		// centre is nearest along the ray.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default(RaycastHit);
			float nearest = maxDistance;
			foreach (GameObject o in Engine.Active())
			{
				SphereCollider c = o.GetComponent<SphereCollider>();
				if (c == null) continue;
				Vector3 toCentre = c.transform.position - ray.origin;
				float along = Vector3.Dot(toCentre, ray.direction);
				if (along >= 0 && along <= nearest && (toCentre - ray.direction * along).magnitude <= c.radius)
				{
					nearest = along;
					hit.transform = c.transform;
				}
			}
			return hit.transform != null;
		}
	}

	// A perspective camera of 60 degrees looking along +z from its position.
	public class Camera : Component
	{
		public static Camera main;
		public float pixelWidth = 800, pixelHeight = 600;

		public Ray ScreenPointToRay(Vector2 p)
		{
			float k = MathF.Tan(MathF.PI / 6) / (pixelHeight / 2);
			return new Ray(transform.position, new Vector3((p.x - pixelWidth / 2) * k, (p.y - pixelHeight / 2) * k, 1));
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// The host sets the touches of a frame.
	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static class Time
	{
		public static float time, deltaTime;
	}

	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Engine.running = false; }
	}

	// Kept in a file beside the program, so that values last from one run to the next.
	public static class PlayerPrefs
	{
		static string file = Path.Combine(AppContext.BaseDirectory, "playerprefs.txt");
		static Dictionary<string, int> values = File.Exists(file)
			? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
			: new Dictionary<string, int>();

		public static int GetInt(string key) { return values.GetValueOrDefault(key); }
		public static void SetInt(string key, int value) { values[key] = value; Save(); }
		public static void DeleteAll() { values.Clear(); Save(); }
		static void Save() { File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value)); }
	}

	// A real HTTP GET (HttpClient honours http_proxy). It is done when the constructor returns, so a
	// coroutine that yields it goes on at the next frame.
	public class WWW
	{
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		public string text, error;

		public WWW(string url)
		{
			try
			{
				HttpResponseMessage response = client.GetAsync(url).Result;
				text = response.Content.ReadAsStringAsync().Result;
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.GetBaseException().Message;
			}
		}
	}

	// Named blank placeholders for the game's art and sound.
	public class AudioClip : Object { }
	public class Sprite : Object { }
	public class Material : Object { }

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) { Console.WriteLine("Sound: " + clip.name); }
		public void Stop() { }
	}

	public class Renderer : Component
	{
		public Material material;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
		public bool enabled = true;
	}

	public class Image : Component
	{
		public Sprite sprite;
	}
}
