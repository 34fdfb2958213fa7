// Stand-in for the Unity engine: the frame loop, the game clock, invokes and delayed destruction. Not part of the
// engine's API: the host program and the tests call Engine.Frame() to play the engine's part.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now;
		public static float time { get { return (float)now; } }
	}

	public static class Engine
	{
		// Simulated seconds a frame; the wall clock plays no part.
		public const float Step = 1f / 60f;

		private class Invoke { public MonoBehaviour target; public string method; public double next; public float rate; }

		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Invoke> invokes = new List<Invoke>();
		private static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();

		private static int frameCount;

		private static readonly List<Exception> errors = new List<Exception>();

		// The exceptions that game code has thrown since the last Reset.
		public static IList<Exception> Errors { get { return errors.AsReadOnly(); } }

		// Forgets every object, clock, input and cached asset, as a fresh start of the engine.
		public static void Reset()
		{
			objects.Clear();
			invokes.Clear();
			doomed.Clear();
			errors.Clear();
			Time.now = 0;
			frameCount = 0;
			Input.Reset();
			Resources.ClearCache();
			Application.Reset();
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		// One frame: Start on new behaviours, then Update, due invokes and destructions, then OnGUI.
		public static void Frame()
		{
			Input.BeginFrame();
			GameObject[] live = objects.ToArray();
			foreach (GameObject go in live)
				foreach (Component c in go.Components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.destroyed || mb.started) continue;
					mb.started = true;
					Call(mb, "Start");
				}
			foreach (GameObject go in live)
				foreach (Component c in go.Components)
					if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, "Update");
			foreach (Invoke iv in invokes.ToArray())
			{
				if (iv.next > Time.now || !invokes.Contains(iv)) continue;
				iv.next += iv.rate > 0 ? iv.rate : double.PositiveInfinity;
				Call(iv.target, iv.method);
			}
			foreach (KeyValuePair<Object, double> d in doomed.ToArray())
			{
				if (d.Value > Time.now) continue;
				doomed.Remove(d);
				Kill(d.Key);
			}
			GUILayout.BeginFrame();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.Components)
					if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, "OnGUI");
			Input.EndFrame();
			frameCount++;
			Time.now = frameCount * (double)Step;
		}

		// The engine finds these messages by name, private ones and those of base classes included.
		private static void Call(MonoBehaviour mb, string name)
		{
			for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				// As in the engine, an exception ends only this message: it is logged and the next frame runs.
				try { m.Invoke(mb, null); }
				catch (TargetInvocationException e)
				{
					errors.Add(e.InnerException);
					Console.Error.WriteLine(e.InnerException);
				}
				return;
			}
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
		{
			invokes.Add(new Invoke { target = mb, method = method, next = Time.now + time, rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour mb) { invokes.RemoveAll(i => i.target == mb); }

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (!ReferenceEquals(obj, null)) doomed.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
		}

		private static void Kill(Object obj)
		{
			obj.OnDestroyed();
			GameObject go = obj as GameObject;
			if (go != null) objects.Remove(go);
			invokes.RemoveAll(i => i.target.destroyed);
		}
	}
}
