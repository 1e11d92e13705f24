// Stand-in for the Unity engine (UnityEngine): only the members that the scripts call,
// plus Engine, the host's frame loop. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageWriteSharp;

namespace UnityEngine;

// Not Unity's: the engine's loop, which the host drives a frame at a time.
public static class Engine {
	public static List<GameObject> scene = new();
	internal static List<Routine> routines = new();
	internal static List<(MonoBehaviour owner, string method, float at)> invokes = new();
	internal static List<Object> destroyed = new();

	public static void Reset() {
		scene.Clear();
		routines.Clear();
		invokes.Clear();
		Time.time = 0f;
		Input.acceleration = default;
		Input.touches = new Touch[0];
		Input.key = null;
		PlayerPrefs.prefs = null;
	}

	public static void Run(float seconds) {
		for (var t = 0f; t < seconds; t += Time.deltaTime) {
			Frame();
		}
	}

	public static void Frame() {
		Time.time += Time.deltaTime;
		// Unity calls Awake as soon as a component is added or instantiated on an active object;
		// here it waits for the next frame.
		foreach (var c in Object.FindObjectsOfType<Component>().Where(c => !c.awoken)) {
			c.awoken = true;
			Send(c, "Awake");
		}
		// Start also runs for disabled behaviours here; Unity skips it until the behaviour is
		// enabled.
		foreach (var c in Object.FindObjectsOfType<Component>().Where(c => !c.started && c.gameObject.activeInHierarchy)) {
			c.started = true;
			Send(c, "Start");
		}
		foreach (var c in Object.FindObjectsOfType<Component>().Where(c => c.gameObject.activeInHierarchy && (c as Behaviour)?.enabled != false)) {
			Send(c, "Update");
		}
		foreach (var i in invokes.Where(i => i.at <= Time.time).ToList()) {
			invokes.Remove(i);
			Send(i.owner, i.method);
		}
		routines.Where(r => !r.endOfFrame && r.at < Time.time).ToList().ForEach(r => r.Step());
		foreach (var o in destroyed.Distinct()) {
			if (o is Component c) {
				c.gameObject.components.Remove(c);
			} else if (o is GameObject g) {
				Console.WriteLine("Destroyed " + g.name);
				g.transform.parent = null;
				scene.RemoveAll(s => s.transform.IsChildOf(g.transform));
			}
		}
		destroyed.Clear();
		routines.Where(r => r.endOfFrame).ToList().ForEach(r => r.Step());
	}

	// Calls a method by name, as Unity's messages do; an exception is logged and the loop goes on.
	internal static object Send(object target, string method) {
		try {
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, null);
		} catch (TargetInvocationException e) {
			Debug.LogError(e.InnerException);
			return null;
		}
	}
}

class Routine {
	public MonoBehaviour owner;
	public string name;
	public IEnumerator body;
	public float at;
	public bool endOfFrame;

	public void Step() {
		var more = false;
		try {
			more = body.MoveNext();
		} catch (Exception e) {
			Debug.LogError(e);
		}
		if (!more) {
			Engine.routines.Remove(this);
			return;
		}
		endOfFrame = body.Current is WaitForEndOfFrame;
		at = Time.time + (body.Current is WaitForSeconds w ? w.seconds : 0f);
	}
}

/// <summary>
/// No == override: a destroyed object does not compare equal to null here, unlike Unity's Object.
/// </summary>
public class Object {
	public string name;

	public static void Destroy(Object o) => Engine.destroyed.Add(o);

	public static GameObject Instantiate(GameObject original) {
		var copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
		Console.WriteLine("Instantiated " + copy.name);
		copy.transform.position = original.transform.position;
		copy.transform.localScale = original.transform.localScale;
		foreach (var c in original.components) {
			// A shallow copy, so a reference field pointing into the original's hierarchy keeps
			// pointing at the original, where Unity remaps it to the clone.
			var clone = (Component)c.MemberwiseClone();
			clone.gameObject = copy;
			clone.awoken = clone.started = false;
			copy.components.Add(clone);
		}
		foreach (var child in original.transform.children.ToList()) {
			Instantiate(child.gameObject).transform.parent = copy.transform;
		}
		return copy;
	}

	public static T[] FindObjectsOfType<T>() => Engine.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
}

public class GameObject : Object {
	public Transform transform;
	public int layer;
	internal List<Component> components = new();
	bool active = true;

	public GameObject(string name) {
		this.name = name;
		transform = new Transform { gameObject = this };
		Engine.scene.Add(this);
	}

	public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

	public void SetActive(bool value) {
		if (value != active) {
			Console.WriteLine(name + (value ? " shown" : " hidden"));
		}
		active = value;
	}

	public T AddComponent<T>() where T : Component, new() {
		var c = new T { gameObject = this };
		components.Add(c);
		return c;
	}

	/// <summary>
	/// The transform is not in the component list, so GetComponent&lt;Transform&gt;() gives null
	/// here; Unity returns the transform.
	/// </summary>
	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

	public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
}

public class Component : Object {
	public GameObject gameObject;
	internal bool awoken, started;

	public Transform transform => gameObject.transform;
	public Renderer renderer => GetComponent<Renderer>();

	public T GetComponent<T>() => gameObject.GetComponent<T>();

	// Prints what a UI component now shows, where it changed.
	protected T Show<T>(T shown, T value, string text) {
		if (!Equals(shown, value)) {
			Console.WriteLine(transform.parent?.gameObject.name + "/" + gameObject.name + ": " + text);
		}
		return value;
	}
}

public class Behaviour : Component {
	/// <summary>
	/// Changing enabled calls no OnEnable or OnDisable here, unlike Unity; neither does SetActive.
	/// </summary>
	public virtual bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour {

	public void StartCoroutine(IEnumerator routine, string name = null) {
		var r = new Routine { owner = this, name = name, body = routine };
		Engine.routines.Add(r);
		r.Step();
	}

	public void StartCoroutine(string method) => StartCoroutine((IEnumerator)Engine.Send(this, method), method);

	public void StopCoroutine(string method) => Engine.routines.RemoveAll(r => r.owner == this && r.name == method);

	public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);

	public void Invoke(string method, float time) => Engine.invokes.Add((this, method, Time.time + time));

	public void CancelInvoke(string method) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == method);
}

public class Transform : Component {
	/// <summary>
	/// Plain fields: moving a parent does not move its children, unlike Unity's world position.
	/// </summary>
	public Vector3 position, localScale = new Vector3(1f, 1f, 1f);
	internal List<Transform> children = new();
	Transform parentTransform;

	public Transform parent {
		get => parentTransform;
		set {
			parentTransform?.children.Remove(this);
			parentTransform = value;
			value?.children.Add(this);
		}
	}

	public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

	public bool IsChildOf(Transform other) => this == other || parent != null && parent.IsChildOf(other);
}

public class Renderer : Component {
	public Material material = new();
}

public class Material {
	public Texture2D mainTexture;
}

public class BoxCollider : Component {
}

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

	public static Vector3 right => new Vector3(1f, 0f, 0f);
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public override string ToString() => $"({x}, {y}, {z})";
}

public struct Vector2 {
	public float x, y;

	public Vector2(float x, float y) => (this.x, this.y) = (x, y);

	public static Vector2 one => new Vector2(1f, 1f);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
}

public struct Rect {
	public Rect(float x, float y, float width, float height) {
	}
}

public struct Touch {
	public Vector2 position;
}

public struct WebCamDevice {
}

public enum KeyCode { Escape }

public enum RuntimePlatform { Android }

public enum TextureFormat { RGB24 }

public enum FilterMode { Point }

public static class Input {
	public static Vector3 acceleration;
	public static Touch[] touches = new Touch[0];
	public static KeyCode? key;
	public static int touchCount => touches.Length;

	public static bool GetKey(KeyCode held) => key == held;
}

public static class Screen {
	public static int width, height;
}

public static class Application {
	public static RuntimePlatform platform = RuntimePlatform.Android;
	public static string persistentDataPath = ".";
}

public static class Time {
	public static float time, deltaTime = 1f / 30f;
}

public static class Mathf {
	public const float Rad2Deg = 57.29578f;

	public static float Atan2(float y, float x) => MathF.Atan2(y, x);
	public static float Abs(float f) => Math.Abs(f);
	public static float Min(float a, float b) => Math.Min(a, b);
}

public static class Debug {
	public static void Log(object message) => Console.Error.WriteLine(message);
	public static void LogError(object message) => Console.Error.WriteLine(message);
}

public static class LayerMask {
	/// <summary>
	/// Only Default is known; any other name gives -1, where Unity also knows its built-in layers
	/// such as UI.
	/// </summary>
	public static int NameToLayer(string name) => name == "Default" ? 0 : -1;
}

// Kept in a file in the data folder.
public static class PlayerPrefs {
	internal static Dictionary<string, int> prefs;
	static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
	static Dictionary<string, int> Prefs => prefs ??= File.Exists(FilePath)
		? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
		: new();

	public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var value) ? value : defaultValue;
	public static void SetInt(string key, int value) => Prefs[key] = value;
	public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(p => p.Key + "=" + p.Value));
}

public class WaitForSeconds {
	public float seconds;

	public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitForEndOfFrame {
}

public class Texture2D : Object {
	public int width, height, anisoLevel;
	public FilterMode filterMode;
	byte[] pixels;

	public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipmap = false) {
		(this.width, this.height) = (width, height);
		pixels = new byte[width * height * 3];
	}

	// Nothing is rendered, so the pixels read stay black.
	public void ReadPixels(Rect source, int destX, int destY) {
	}

	public void Apply() {
	}

	public byte[] EncodeToPNG() {
		var png = new MemoryStream();
		new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, png);
		return png.ToArray();
	}
}

public class Sprite : Object {
	public Texture2D texture;

	/// <summary>
	/// The rect and pivot are ignored; the sprite is named after the texture's size, such as
	/// 972x972.
	/// </summary>
	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.width + "x" + texture.height };
}

public static class WebCamTexture {
	// A phone's back and front cameras.
	public static WebCamDevice[] devices => new WebCamDevice[2];
}

// The phone's Java side: prints each call and answers with an object named after it.
public class AndroidJavaObject {
	readonly string name;

	public AndroidJavaObject(string name) => this.name = name;

	/// <summary>
	/// A string field gives its own name instead of the Java value; any other result is a new
	/// object named after it, never null.
	/// </summary>
	public T GetStatic<T>(string field) => (T)(typeof(T) == typeof(string) ? field : (object)new AndroidJavaObject(field));
	public T CallStatic<T>(string method, params object[] args) => Call<T>(method, args);

	public T Call<T>(string method, params object[] args) {
		Call(method, args);
		return GetStatic<T>(method);
	}

	public void Call(string method, params object[] args) => Console.WriteLine($"Android {name}.{method}({string.Join(", ", args)})");

	public override string ToString() => name;
}

public class AndroidJavaClass : AndroidJavaObject {
	public AndroidJavaClass(string name) : base(name) {
	}
}
