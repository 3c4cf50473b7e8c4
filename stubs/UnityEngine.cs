// Stand-in for the Unity engine: the members that the scripts, Server, iTween and the example call, and a frame loop (MonoBehaviour.Run).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {

	public class MonoBehaviour {

		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static List<(MonoBehaviour behaviour, string method, float time)> invokes = new ();
		static List<IEnumerator> coroutines = new List<IEnumerator> ();

		public GameObject gameObject;
		bool started;

		public Transform transform { get { return gameObject.transform; } }

		internal object Call (string method, params object[] args) {
			return GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, args);
		}

		public void Invoke (string method, float delay) {
			invokes.Add ((this, method, Time.time + delay));
		}

		// Runs the coroutine to its first yield now; a yield waits one frame (a WWW has finished by then).
		public void StartCoroutine (string method, object arg) {
			IEnumerator coroutine = (IEnumerator) Call (method, arg);
			if (coroutine.MoveNext ())
				coroutines.Add (coroutine);
		}

		// Runs the given seconds of game time, frame by frame.
		public static void Run (float seconds) {
			// Each frame adds exactly Time.step, 0.02 s, unlike Unity's varying frame time; four
			// seconds give 200 frames.
			for (int frame = 0; frame < Math.Round (seconds / Time.step); frame++) {
				Time.time += Time.step;
				foreach (MonoBehaviour behaviour in behaviours.ToArray ()) {
					// Unlike Unity, Start and Update run here even for behaviours whose GameObject
					// is inactive.
					if (! behaviour.started) {
						behaviour.started = true;
						behaviour.Call ("Start");
					}
					behaviour.Call ("Update");
				}
				foreach (var due in invokes.FindAll (i => i.time <= Time.time)) {
					invokes.Remove (due);
					due.behaviour.Call (due.method);
				}
				foreach (IEnumerator coroutine in coroutines.ToArray ())
					if (! coroutine.MoveNext ())
						coroutines.Remove (coroutine);
			}
		}
	}

	public class GameObject {

		public Transform transform = new Transform ();
		public bool activeSelf = true;

		public T AddComponent<T> () where T : MonoBehaviour, new() {
			T component = new T ();
			component.gameObject = this;
			MonoBehaviour.behaviours.Add (component);
			// Awake runs at once even on an inactive GameObject, unlike Unity, which waits until
			// it is activated.
			component.Call ("Awake");
			return component;
		}

		public void SetActive (bool value) {
			activeSelf = value;
		}
	}

	public class Transform {

		public Vector3 localScale = new Vector3 (1, 1, 1);
	}

	public struct Vector3 {

		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Vector2 {

		public Vector2 (float x, float y) { }
	}

	public struct Rect {

		public Rect (float x, float y, float width, float height) { }
	}

	public static class Time {

		internal const float step = 0.02f;

		public static float time { get; internal set; }
	}

	public static class Debug {

		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}

	public static class Application {

		public static string persistentDataPath {
			get { return Directory.CreateDirectory (Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "CrossPromotion")).FullName; }
		}

		// There is no browser here: prints the address it would open.
		public static void OpenURL (string url) {
			Console.WriteLine ("OpenURL " + url);
		}
	}

	// Kept in one file in persistentDataPath.
	public static class PlayerPrefs {

		static string file = Path.Combine (Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, string> prefs = File.Exists (file) ? JsonConvert.DeserializeObject<Dictionary<string, string>> (File.ReadAllText (file)) : new ();

		public static int GetInt (string key, int defaultValue) {
			return prefs.ContainsKey (key) ? int.Parse (prefs [key]) : defaultValue;
		}

		public static void SetInt (string key, int value) {
			SetString (key, value.ToString ());
		}

		public static string GetString (string key) {
			return prefs.ContainsKey (key) ? prefs [key] : "";
		}

		public static void SetString (string key, string value) {
			prefs [key] = value;
			// Every set rewrites the whole file at once; Unity keeps changes in memory until Save
			// or quit.
			File.WriteAllText (file, JsonConvert.SerializeObject (prefs));
		}
	}

	public class Texture2D {

		public int width, height;
		byte[] pixels;

		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new byte [width * height * 4];
		}

		public bool LoadImage (byte[] data) {
			ImageResult image = ImageResult.FromMemory (data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			width = image.Width;
			height = image.Height;
			pixels = image.Data;
			// Always true here; Unity returns false for data it cannot decode.
			return true;
		}

		public byte[] EncodeToPNG () {
			MemoryStream png = new MemoryStream ();
			new ImageWriter ().WritePng (pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray ();
		}
	}

	public class Sprite {

		public Texture2D texture;

		/// <summary>
		/// The rect and pivot are ignored here.
		/// </summary>
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture };
		}
	}

	// Fetches an http:// or file:// address at once, in the constructor.
	public class WWW {

		byte[] bytes;
		public string error;

		public WWW (string url) {
			try {
				bytes = new WebClient ().DownloadData (url);
			}
			catch (Exception e) {
				error = e.Message;
			}
		}

		public string text { get { return Encoding.UTF8.GetString (bytes); } }

		public Texture2D texture {
			get {
				Texture2D texture = new Texture2D (2, 2);
				texture.LoadImage (bytes);
				return texture;
			}
		}
	}
}

namespace UnityEngine.UI {

	public class Image : MonoBehaviour {

		public Sprite sprite;
	}
}
