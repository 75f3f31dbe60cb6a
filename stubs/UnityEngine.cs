// Stands in for the Unity engine, which can't run here: only the members that src/ and example/
// call. It does no physics, rendering or sound; the host sets speeds, rpm and input and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation){
			GameObject source = (GameObject)original;
			// Copies only the name and tag and no components; Unity's Instantiate clones every
			// component of the original.
			GameObject clone = new GameObject(source.name + "(Clone)") { tag = source.tag };
			clone.transform.position = position;
			return clone;
		}

		public static void Destroy(Object obj){
			// Removes the object from the scene at once; Unity delays destruction until after the
			// current frame's update loop.
			Engine.scene.Remove(obj as GameObject);
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool active = true;
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject(string name){
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		internal bool live { get { return active && Engine.scene.Contains(this); } }

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component {
			foreach (Component component in components)
				if (component is T found)
					return found;
			return null;
		}

		public void SendMessage(string method, object value){
			foreach (MonoBehaviour behaviour in components.FindAll(c => c is MonoBehaviour))
				behaviour.Call(method, value);
		}

		public static GameObject Find(string name){
			return Engine.scene.Find(o => o.name == name && o.active);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public new string name { get { return gameObject.name; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component { public Vector3 position; }
	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public static void print(object message){
			Debug.Log(message);
		}

		public void Invoke(string method, float seconds){
			StartCoroutine(After(seconds, method));
		}

		IEnumerator After(float seconds, string method){
			yield return new WaitForSeconds(seconds);
			Call(method, null);
		}

		public void StartCoroutine(IEnumerator routine){
			Engine.Resume(routine);
		}

		// Calls a message by name, as the engine does, and runs what it yields as a coroutine.
		internal void Call(string method, object value){
			// GetMethod finds only public methods, whereas Unity also delivers messages to private
			// ones.
			var info = GetType().GetMethod(method);
			if (info == null)
				return;
			try {
				object result = info.Invoke(this, info.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine)
					StartCoroutine(routine);
			}
			catch (Exception e) {
				Debug.Log(e.InnerException ?? e);
			}
		}
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3(0, 0, 0);
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	}

	public struct Quaternion { public static readonly Quaternion identity; }

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector2 point){
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
	}

	public class GUIStyleState { public Texture2D background; }

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }
	public class GUITexture : Behaviour { public Rect pixelInset; public Texture texture; }
	public class GUIText : Behaviour { public string text; }

	public static class Resources
	{
		public static Object Load(string path){
			return File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new Texture2D { name = path } : null;
		}
	}

	// A sound device stand-in: it keeps whether the sound plays and logs what is played once.
	public class AudioSource : Behaviour
	{
		public float pitch = 1;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { Debug.Log("PlayOneShot " + clip.name); }
	}

	public class Rigidbody : Component
	{
		public Vector3 centerOfMass, velocity;
		public float drag;
	}

	public struct JointSpring { public float targetPosition; }
	public struct WheelFrictionCurve { public float extremumSlip; }

	public class Collider : Component { }

	public class WheelCollider : Collider
	{
		public float motorTorque, brakeTorque, steerAngle, rpm;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction;
	}

	public class Collision { public Collider collider; }

	public static class PlayerPrefs
	{
		internal static Dictionary<string, float> values = new Dictionary<string, float>();
		public static int GetInt(string key) { return (int)GetFloat(key); }
		public static float GetFloat(string key) { return values.GetValueOrDefault(key); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		/// <summary>
		/// Does nothing, so prefs live only in memory and NewScene wipes them; Unity writes them to
		/// disk.
		/// </summary>
		public static void Save() { }
	}

	public static class Time { public static float deltaTime, timeScale = 1, time; }
	public static class Screen { public static int width = 800, height = 480; }

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Vector3 acceleration;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public TouchPhase phase; public Vector2 position; }

	public static class Mathf { public static float Abs(float f) { return Math.Abs(f); } }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Application { public static int loadedLevel; }

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
	}

	// A renderer stand-in: it draws nothing and keeps this frame's buttons for the host to show.
	public static class GUI
	{
		public static List<Rect> buttons = new List<Rect>();

		public static bool Button(Rect position, string text, GUIStyle style){
			buttons.Add(position);
			// Always returns false, unlike Unity, which returns true on the frame the button is
			// clicked.
			return false;
		}
	}

	// The engine's player loop, run by the host.
	public static class Engine
	{
		internal static List<GameObject> scene = new List<GameObject>();
		static List<(float at, IEnumerator routine)> waiting = new List<(float, IEnumerator)>();

		// A fresh start: an empty scene, with time, input, screen and prefs as the engine starts them.
		public static void NewScene(){
			scene.Clear();
			waiting.Clear();
			PlayerPrefs.values.Clear();
			Time.timeScale = 1;
			Time.time = 0;
			Input.touches = new Touch[0];
			Input.acceleration = Vector3.zero;
			Screen.width = 800;
			Screen.height = 480;
		}

		internal static void Resume(IEnumerator routine){
			try {
				if (routine.MoveNext())
					waiting.Add((Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0), routine));
			}
			catch (Exception e) {
				Debug.Log(e);
			}
		}

		public static void Frame(float seconds){
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject o in scene.FindAll(o => o.active))
				foreach (Component c in o.components)
					if (c is MonoBehaviour b)
						behaviours.Add(b);
			List<MonoBehaviour> fresh = behaviours.FindAll(b => !b.started);
			fresh.ForEach(b => b.Call("Awake", null));
			fresh.ForEach(b => { b.started = true; b.Call("Start", null); });

			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			GUI.buttons.Clear();
			foreach (string message in new[] { "FixedUpdate", "Update" })
				behaviours.FindAll(b => b.gameObject.live).ForEach(b => b.Call(message, null));
			List<(float at, IEnumerator routine)> due = waiting.FindAll(w => w.at <= Time.time);
			waiting.RemoveAll(w => w.at <= Time.time);
			due.ForEach(w => Resume(w.routine));
			behaviours.FindAll(b => b.gameObject.live).ForEach(b => b.Call("OnGUI", null));
		}
	}
}
