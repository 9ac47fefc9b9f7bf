// Stand-in for the Unity engine: what is drawn, heard or animated; each part only holds its values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	/// <summary>An image: only its name and size are known (read from a PNG header).</summary>
	public class Texture2D : Texture
	{
		private byte[] _data = new byte[0];
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// The mipmap argument is not kept, and a texture made here has no pixel data.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		/// <summary>Keeps the bytes; takes the size from a PNG header.</summary>
		public bool LoadImage(byte[] data)
		{
			_data = data ?? new byte[0];
			if (_data.Length >= 24 && _data[1] == 'P' && _data[2] == 'N' && _data[3] == 'G')
			{
				width = (_data[16] << 24) | (_data[17] << 16) | (_data[18] << 8) | _data[19];
				height = (_data[20] << 24) | (_data[21] << 16) | (_data[22] << 8) | _data[23];
				return true;
			}
			// Data that is not a PNG keeps the old width and height, and still returns true if it
			// is not empty. Unity decodes PNG and JPG pixels, sets the size from them, and returns
			// false for data it cannot decode.
			return _data.Length > 0;
		}

		internal static Texture2D FromFile(string file)
		{
			Texture2D t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(file) };
			t.LoadImage(File.ReadAllBytes(file));
			return t;
		}
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		private Material[] _materials = { null };
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return _materials[0]; } set { _materials[0] = value; } }
		/// <summary>
		/// This getter returns the shared material itself and creates a new one only when the slot
		/// is null. Unity's getter instead gives the renderer its own copy of the shared material,
		/// so changes here also reach every other user of that material.
		/// </summary>
		public Material material { get { return _materials[0] ?? (_materials[0] = new Material()); } set { _materials[0] = value; } }
		/// <summary>
		/// Only the array is copied; its elements are the shared materials. Unity's getter returns
		/// instanced copies.
		/// </summary>
		public Material[] materials { get { return (Material[])_materials.Clone(); } set { _materials = value == null || value.Length == 0 ? new Material[] { null } : value; } }
	}

	public class MeshRenderer : Renderer { }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int frequency { get; private set; }

		/// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			// The channels, _3D and stream arguments are dropped, so the clip keeps no channel
			// count and no sample data.
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	/// <summary>Plays nothing, but keeps time: a source without loop stops once it has played its clip's length (not while AudioListener.pause); playOnAwake plays it when enabled.</summary>
	public class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> s_playing = new List<AudioSource>();
		private bool _playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float pan { get; set; }
		public float panLevel { get; set; } = 1f;
		public float spread { get; set; }
		public int priority { get; set; } = 128;
		public AudioRolloffMode rolloffMode { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
		public float time { get; set; }
		public int timeSamples { get { return clip == null ? 0 : (int)(time * clip.frequency); } set { time = clip == null || clip.frequency == 0 ? 0f : (float)value / clip.frequency; } }
		public bool isPlaying { get { return _playing && !Object.IsNull(this) && gameObject.activeInHierarchy; } }

		public void Play()
		{
			time = 0f;
			_playing = clip != null && clip.length > 0f;
			if (_playing && !s_playing.Contains(this)) s_playing.Add(this);
		}
		public void Stop() { _playing = false; s_playing.Remove(this); }
		private void OnEnable() { if (playOnAwake && clip != null) Play(); }
		private void OnDisable() { Stop(); }

		internal static void Tick(float dt)
		{
			foreach (AudioSource s in s_playing.ToArray())
			{
				if (Object.IsNull(s) || !s._playing) { s_playing.Remove(s); continue; }
				if (AudioListener.pause) continue;
				s.time += dt * Math.Abs(s.pitch);
				if (s.clip == null || s.clip.length <= 0f) s.Stop();
				else if (s.time >= s.clip.length)
				{
					if (s.loop) s.time %= s.clip.length;
					else s.Stop();
				}
			}
		}

		internal static void Reset() { s_playing.Clear(); AudioListener.pause = false; }
	}

	public static class AudioListener
	{
		public static bool pause { get; set; }
	}

	/// <summary>Keeps its parameters and the last state asked for.</summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { _parameters[name] = value; }
		public bool GetBool(string name) { return _parameters.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetFloat(string name, float value) { _parameters[name] = value; }
		public float GetFloat(string name) { return _parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void SetInteger(string name, int value) { _parameters[name] = value; }
		public void SetTrigger(string name) { _parameters[name] = true; }
	}

	/// <summary>Emits nothing; knows whether it is playing.</summary>
	public class ParticleSystem : Component
	{
		private bool _playing;
		public bool isPlaying { get { return _playing; } }
		public void Play() { _playing = true; }
		public void Stop() { _playing = false; }
	}

	/// <summary>Unity 4's legacy particle emitter.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit { get; set; }
	}

	/// <summary>A camera: Camera.main is the first enabled one tagged MainCamera; projects orthographically (size 1, as NGUI's).</summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) found.Add((Camera)o);
				return found.ToArray();
			}
		}
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;

		private const float kOrthographicSize = 1f;

		private static float PixelsPerUnit(float z) { return Screen.height / (2f * kOrthographicSize); }
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = PixelsPerUnit(local.z);
			return new Vector3(Screen.width / 2f + local.x * scale, Screen.height / 2f + local.y * scale, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float scale = PixelsPerUnit(position.z);
			Vector3 local = new Vector3((position.x - Screen.width / 2f) / scale, (position.y - Screen.height / 2f) / scale, position.z);
			return transform.position + transform.rotation * local;
		}
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward); }
	}

	public struct Ray
	{
		private Vector3 _direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + _direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class Font : Object { }

	public class GUISkin : Object
	{
		public Font font { get; set; }
	}

	/// <summary>Immediate-mode GUI: draws nothing.</summary>
	public static class GUI
	{
		public static GUISkin skin { get; set; } = new GUISkin();
		public static void Label(Rect position, string text) { }
	}
}
