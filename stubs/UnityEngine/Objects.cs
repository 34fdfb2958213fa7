// Stand-in for the Unity engine: objects, components and the shortcuts from a component to its siblings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string _name = string.Empty;
		public virtual string name { get { return _name; } set { _name = value; } }

		// The object goes when the game clock has moved on by t seconds.
		public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		// A destroyed object compares equal to null, as in the engine.
		internal bool destroyed;
		internal virtual void OnDestroyed() { destroyed = true; }
	}

	public class GameObject : Object
	{
		private readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.Register(this);
		}

		/// <summary>
		/// Unlike Unity, where AddComponent runs the new behaviour's Awake at once, this stub sends
		/// no message here; Engine.Frame sends Start on the next frame.
		/// </summary>
		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components) if (c is T && !c.destroyed) return (T)c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> ret = new List<T>();
			foreach (Component c in components) if (c is T && !c.destroyed) ret.Add((T)c);
			return ret.ToArray();
		}

		internal IEnumerable<Component> Components { get { return components.ToArray(); } }

		internal override void OnDestroyed()
		{
			base.OnDestroyed();
			foreach (Component c in components) c.OnDestroyed();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return gameObject.GetComponent<GUITexture>(); } }
		public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
	}

	public class Transform : Component
	{
		public Vector3 position;
	}

	/// <summary>
	/// Empty here: Unity's Behaviour has an enabled flag that stops Update when false, but
	/// Engine.Frame updates every behaviour that is not destroyed.
	/// </summary>
	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke() { Engine.CancelInvokes(this); }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	public class Material
	{
		public Texture mainTexture;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	public class GUISkin : Object
	{
		public Font font;
	}
}
