// Stand-in for Unity's engine components and services without an engine behind them (physics, rendering, audio, animation, Debug, Screen, Application) (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AnimationClip : Object { public float length { get; set; } }
	public class AnimationState { public float speed { get; set; } = 1; public float time { get; set; } internal bool m_playing; }
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> m_states = new();
		public AnimationState this[string name] => m_states.TryGetValue(name, out var s) ? s : m_states[name] = new AnimationState();
		/// <summary>
		/// Any name gets a state here, the other states stop, this one rewinds and the call always
		/// returns true, while Unity returns false when no clip has that name.
		/// </summary>
		public bool Play(string name) { foreach (var s in m_states.Values) s.m_playing = false; this[name].m_playing = true; this[name].time = 0; return true; }
	}
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_params = new();
		public void SetBool(string name, bool value) => m_params[name] = value;
		public void SetFloat(string name, float value) => m_params[name] = value;
		public void SetTrigger(string name)
		{
			m_params[name] = true;
			foreach (var e in m_events)
				if (e.Item1 == name)
					Host.s_timers.Add((Time.time + e.Item2, () => { foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>()) Host.Call(mb, e.Item3); }));
		}
		// Host-facing: stands for the controller's clip that a trigger starts and the animation event
		// (a method called by name on this object's scripts) raised at its end.
		readonly List<(string, float, string)> m_events = new();
		public void AddClipEvent(string sTrigger, float fLength, string sFunction) => m_events.Add((sTrigger, fLength, sFunction));
	}

	public class AudioClip : Object { }
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_clip;
		[SerializeField] bool m_loop, m_playOnAwake = true;
		[SerializeField] float m_pitch = 1, m_volume = 1;
		public AudioClip clip { get => m_clip; set => m_clip = value; }
		public bool loop { get => m_loop; set => m_loop = value; }
		public bool playOnAwake { get => m_playOnAwake; set => m_playOnAwake = value; }
		public float pitch { get => m_pitch; set => m_pitch = value; }
		public float volume { get => m_volume; set => m_volume = value; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No sound plays, and isPlaying stays true until Stop even for a clip that does not loop,
		/// while Unity clears it when such a clip ends.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// The first enabled camera found is returned whatever its tag, while Unity returns only an
		/// enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main { get { foreach (Camera c in Object.FindObjectsOfType<Camera>()) if (c.enabled) return c; return null; } }
		public static Camera current => main;
		[SerializeField] float m_fieldOfView = 60;
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		// Perspective projection: x, y in 0..1 across the view, z = distance along the view direction.
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float t = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z, h = (float)Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)pixelWidth / pixelHeight;
			return new Vector3(0.5f + 0.5f * l.x / (t * h * aspect), 0.5f + 0.5f * l.y / (t * h), l.z);
		}
	}
	public class ReflectionProbe : Behaviour { }

	public class Collider : Component
	{
		[SerializeField] bool m_enabled = true, m_isTrigger;
		public bool enabled { get => m_enabled; set => m_enabled = value; }
		public bool isTrigger { get => m_isTrigger; set => m_isTrigger = value; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class BoxCollider : Collider
	{
		[SerializeField] internal Vector3 m_center, m_size = Vector3.one;
		/// <summary>
		/// The box is moved and scaled but its rotation is ignored, while Unity's bounds enclose
		/// the rotated box.
		/// </summary>
		public override Bounds bounds => new Bounds(transform.TransformPoint(m_center), Vector3.Scale(transform.lossyScale, m_size));
	}
	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_center;
		[SerializeField] float m_radius = 0.5f;
		public Vector3 center { get => m_center; set => m_center = value; }
		public float radius { get => m_radius; set => m_radius = value; }
		public override Bounds bounds => new Bounds(transform.TransformPoint(m_center), Vector3.one * (2 * m_radius * Mathf.Max(transform.lossyScale.x, Mathf.Max(transform.lossyScale.y, transform.lossyScale.z))));
	}
	[Serializable] public struct JointSpring { public float spring, damper, targetPosition; }
	public struct WheelHit { public Vector3 point, normal; public float forwardSlip, sidewaysSlip; }
	public class WheelCollider : Collider
	{
		[SerializeField] float m_radius = 0.5f, m_suspensionDistance = 0.3f;
		public float brakeTorque { get; set; }
		public float motorTorque { get; set; }
		public float steerAngle { get; set; }
		[SerializeField] JointSpring m_suspensionSpring;
		public JointSpring suspensionSpring { get => m_suspensionSpring; set => m_suspensionSpring = value; }
		public float radius { get => m_radius; set => m_radius = value; }
		public float suspensionDistance { get => m_suspensionDistance; set => m_suspensionDistance = value; }
		public void ConfigureVehicleSubsteps(float speedThreshold, int stepsBelowThreshold, int stepsAboveThreshold) { }
		/// <summary>
		/// Always reports no contact, while Unity returns true and fills hit when the wheel touches
		/// ground.
		/// </summary>
		public bool GetGroundHit(out WheelHit hit) { hit = default; return false; }
		public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = transform.rotation * Quaternion.Euler(0, steerAngle, 0); }
	}
	public class Collision { public Collider collider { get; set; } public Vector3 relativeVelocity { get; set; } }
	public struct RaycastHit { public Collider collider { get; set; } public Vector3 point { get; set; } public Transform transform => collider ? collider.transform : null; }

	public class Joint : Component { [SerializeField] Vector3 m_anchor; public Vector3 anchor { get => m_anchor; set => m_anchor = value; } }
	public class HingeJoint : Joint { }
	public class ConfigurableJoint : Joint { [SerializeField] Vector3 m_targetPosition; public Vector3 targetPosition { get => m_targetPosition; set => m_targetPosition = value; } }

	public class Rigidbody : Component
	{
		[SerializeField] float m_mass = 1;
		[SerializeField] bool m_isKinematic;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public bool isKinematic { get => m_isKinematic; set => m_isKinematic = value; }
		// No simulation: a force only changes the velocity it would give over one physics step.
		public void AddForceAtPosition(Vector3 force, Vector3 position) { if (!m_isKinematic) velocity += force * (Time.fixedDeltaTime / m_mass); }
		public void MovePosition(Vector3 p) => transform.position = p;
		public void MoveRotation(Quaternion r) => transform.rotation = r;
	}

	public static class Physics
	{
		/// <summary>
		/// No colliders are tested, so every query here reports no hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { hit = default; return false; }
		public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask) => new RaycastHit[0];
		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) => false;
	}

	public class Shader : Object { }
	public class Texture : Object { public int width { get; set; } public int height { get; set; } }
	public class Texture2D : Texture { public Texture2D(int width, int height) { this.width = width; this.height = height; } }
	public class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture ? texture.name : "" };
	}
	public class Material : Object
	{
		Dictionary<string, object> m_values = new();
		public Shader shader { get; set; }
		internal Material Copy() { Material m = (Material)MemberwiseClone(); m.m_values = new Dictionary<string, object>(m_values); return m; }
		public void SetColor(string n, Color c) => m_values[n] = c;
		public void SetFloat(string n, float v) => m_values[n] = v;
		public void SetTexture(string n, Texture t) => m_values[n] = t;
	}
	public class Renderer : Component
	{
		[SerializeField] bool m_enabled = true;
		[SerializeField] Material[] m_materials = new Material[0];
		public bool enabled { get => m_enabled; set => m_enabled = value; }
		public Material[] materials { get => m_materials; set => m_materials = value ?? new Material[0]; }
		public Material sharedMaterial { get => m_materials.Length > 0 ? m_materials[0] : null; set => m_materials = new[] { value }; }
		/// <summary>
		/// Returns the shared material itself, so a change through it reaches every renderer that
		/// uses it, while Unity gives this renderer its own copy on first read.
		/// </summary>
		public Material material { get => sharedMaterial; set => sharedMaterial = value; }
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawSphere(Vector3 c, float r) { }
		public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
	}

	public static class Debug
	{
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
	}

	public static class Application
	{
		public static string streamingAssetsPath => Host.StreamingAssetsPath;
		public static void Quit() => Host.QuitRequested = true;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public static class Screen
	{
		static Resolution s_mode;
		public static Resolution[] resolutions => new[] { Mode(1280, 720, 60), Mode(1600, 900, 60), Mode(1920, 1080, 60) };
		public static Resolution currentResolution => s_mode;
		public static int width => s_mode.width;
		public static int height => s_mode.height;
		public static bool fullScreen { get; set; }
		/// <summary>
		/// Width and height change at once here, while Unity applies the switch when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { s_mode = Mode(width, height, preferredRefreshRate); fullScreen = fullscreen; }
		static Resolution Mode(int w, int h, int r) => new Resolution { width = w, height = h, refreshRate = r };
		internal static void Reset() { s_mode = Mode(1920, 1080, 60); fullScreen = true; }
		static Screen() => Reset();
	}

	public static class QualitySettings
	{
		public static void SetQualityLevel(int index) { }
	}

	public static class ScreenCapture
	{
		static readonly byte[] s_blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");
		/// <summary>
		/// Writes the same fixed PNG bytes at once and ignores superSize, while Unity saves the
		/// rendered frame when the frame ends.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize) => File.WriteAllBytes(filename, s_blankPng);
	}

	public class WWW
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		public bool isDone => true;
		public string error => "Cannot reach " + url + ": no network available.";
		public string text => "";
		public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
	}
}
