// Stand-in for the Unity engine: the immediate-mode GUI draws nothing. GUILayout.Label records each text drawn in
// the current frame, with the layout area it was drawn in and its row there, so that the host program can show it.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void Box(Rect position, string text) { }
	}

	public static class GUILayout
	{
		public struct DrawnText { public string text; public Rect area; public int row; }

		private static readonly Stack<Rect> areas = new Stack<Rect>();
		private static int row;	// horizontal groups begun in the current area: each starts a new row
		private static readonly List<DrawnText> drawn = new List<DrawnText>();

		// The texts of the latest OnGUI pass: once Engine.Frame has returned, those of that frame.
		public static IList<DrawnText> Drawn { get { return drawn.AsReadOnly(); } }

		internal static void BeginFrame()
		{
			drawn.Clear();
			areas.Clear();
		}

		public static void BeginArea(Rect screenRect) { areas.Push(screenRect); row = 0; }
		public static void EndArea() { if (areas.Count > 0) areas.Pop(); }
		public static void BeginHorizontal() { row++; }
		public static void EndHorizontal() { }
		public static void FlexibleSpace() { }

		public static void Label(string text)
		{
			Rect area = areas.Count > 0 ? areas.Peek() : new Rect(0f, 0f, Screen.width, Screen.height);
			drawn.Add(new DrawnText { text = text, area = area, row = row });
		}
	}
}
