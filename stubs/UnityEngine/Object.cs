// A stand-in for Unity, not the engine: the objects, components and assets that the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name { get; set; }

		public static T FindObjectOfType<T>() where T : Component
		{
			return Engine.Find<T>();
		}
	}

	// The art and the sound are not here: an asset is a placeholder with a name.
	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Texture : Object
	{
		public Texture(string name) { this.name = name; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<RectTransform>();
			Engine.objects.Add(this);
		}

		public Transform transform { get; }

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// Unity calls Awake as soon as a script is added to an active object. This stub waits
			// for Engine.Wake.
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component component in components)
			{
				if (component is T found)
					return found;
			}
			return null;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (value)
				Engine.Wake();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		internal bool started;

		public void StartCoroutine(IEnumerator routine)
		{
			Engine.StartCoroutine(routine);
		}

		// Awake, Start and Update are private in the scripts: Unity finds them by name, and so does this.
		internal void Send(string message)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
				((Action)method.CreateDelegate(typeof(Action), this))();
		}
	}

	public class Transform : Component
	{
		private readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }

		private Vector3 angles;

		// As in Unity, each angle reads back within 0 to 360 degrees.
		public Vector3 eulerAngles
		{
			get { return angles; }
			set { angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z)); }
		}

		public Vector3 localScale = Vector3.one;

		public void SetParent(Transform newParent)
		{
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public void Rotate(Vector3 angles)
		{
			eulerAngles += angles;
		}

		private static float Wrap(float angle)
		{
			float wrapped = angle % 360f;
			return wrapped < 0f ? wrapped + 360f : wrapped;
		}
	}

	// Every object's transform is a RectTransform, as on Unity's UI objects.
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
	}

	public class AudioSource : Behaviour
	{
		// The one-shot sounds played, kept for the text screen.
		internal readonly List<AudioClip> played = new List<AudioClip>();

		public bool isPlaying { get; private set; }

		public void Play()
		{
			// This stays true until Stop, whereas in Unity it turns false when a clip that does
			// not loop ends.
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			played.Add(clip);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min;

		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
