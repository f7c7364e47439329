// Plain stand-in for part of UnityEngine, written for this project: data-only types (audio,
// particles, renderers, colliders, Canvas, Camera, textures), Screen, SystemInfo, LayerMask, Debug,
// the attributes the code carries, and AndroidJavaObject/Class, which do nothing (no Java here).
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Engine.Log("Error: " + message);
		}
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public static class SystemInfo
	{
		static string _id;

		// A fixed string for this machine.
		public static string deviceUniqueIdentifier {
			get {
				if (_id == null) {
					byte[] h = MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
					_id = Convert.ToHexString(h).ToLowerInvariant();
				}
				return _id;
			}
		}
	}

	public struct LayerMask
	{
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Particle", "TopParticle", "BattleParticle" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(_names, layerName);
		}
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	// A blank texture.
	public class Texture2D : Texture
	{
		readonly Color[] _pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			_pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			x = Math.Clamp(x, 0, width - 1);
			y = Math.Clamp(y, 0, height - 1);
			return _pixels[y * width + x];
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void PlayDelayed(float delay) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; }
		public Color startColor { get; set; }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
	}

	public class Canvas : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		// No projection is kept: screen and world points are the same.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		// The item's name as the editor's menu shows it.
		public readonly string menuItem;

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	public class AndroidJavaObject
	{
		protected readonly string _className;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
			Debug.Log("AndroidJavaObject " + className + ": no Java here");
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + _className + "." + methodName + ": no Java here");
		}

		// Nothing answers; an object result is an inert object, so that the caller's next call also does nothing.
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + _className + "." + methodName + ": no Java here");
			if (typeof(ReturnType) == typeof(AndroidJavaObject))
				return (ReturnType)(object)new AndroidJavaObject(_className + "." + methodName);
			return default(ReturnType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
