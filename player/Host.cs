// The host program's part of the engine and the scene: it makes the GameObject with TOHOPOLY, its AudioSource and
// GUITexture, sets what the scene sets (fonts, first mode), runs frames and plays the mouse and keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Host
{
	public readonly TOHOPOLY Game;

	public Host(string dataPath)
	{
		Engine.Reset();
		Application.dataPath = dataPath;
		GameObject go = new GameObject("TOHOPOLY");
		go.AddComponent<AudioSource>();
		go.AddComponent<GUITexture>();
		Game = go.AddComponent<TOHOPOLY>();
		Game.font = new Font[] { new Font("small"), new Font("normal"), new Font("large"), new Font("huge") };
		Game.initGAMEMODE = eGAMEMODE.GM_LOGO;
	}

	// The repo's Assets folder, found upward from the program's own folder.
	public static string DefaultAssets()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets");
		return "Assets";
	}

	public bool Ended { get { return Application.quitting; } }

	// Buttons shown in each of the last frames: a blinking one is off for a quarter of a second.
	private readonly Queue<HashSet<string>> shown = new Queue<HashSet<string>>();

	// One frame of the engine's loop.
	public void Frame()
	{
		Engine.Frame();
		HashSet<string> now = new HashSet<string>();
		foreach (Sprite s in Game.SM.sprOrder.Values)
			if (s.Info.Type == eSpriteType.ST_BUTTON && s.Info.Visible && s.Info.Enabled) now.Add(s.Info.Name);
		shown.Enqueue(now);
		if (shown.Count > 20) shown.Dequeue();
	}

	public void Wait(float seconds)
	{
		for (int n = (int)Math.Ceiling(seconds / Engine.Step); n > 0 && !Ended; n--) Frame();
	}

	public Sprite Find(string name) { return Game.SM.spr[name] as Sprite; }

	// The sprite's centre on screen, in the engine's mouse coordinates (from the bottom).
	private void MoveTo(Sprite s)
	{
		float x = s.Info.rx + s.Info.X + s.Info.Width / 2f;
		float y = s.Info.ry + s.Info.Y + s.Info.Height / 2f;
		Input.SetMouse(x * Game.rateW, Screen.height - y * Game.rateH);
	}

	// The pointer comes to the sprite in one frame, presses in the next and releases in the one after.
	public void Click(string name)
	{
		Sprite s = Need(name);
		MoveTo(s);
		Frame();
		// A blinking button is pressed once it shows (a second at the most).
		for (int i = 0; i < 60 && !s.isActive(); i++) Frame();
		MoveTo(s);
		Input.SetButton(0, true);
		Frame();
		Input.SetButton(0, false);
		Frame();
		Frame();	// the reaction that a mode makes on its next update
	}

	// DX, DY in layout units, y downward as on screen.
	public void Drag(string name, float dx, float dy)
	{
		Sprite s = Need(name);
		MoveTo(s);
		Frame();
		Input.SetButton(0, true);
		Frame();
		Vector3 start = Input.mousePosition;
		const int steps = 5;
		for (int i = 1; i <= steps; i++)
		{
			Input.SetMouse(start.x + dx * Game.rateW * i / steps, start.y - dy * Game.rateH * i / steps);
			Frame();
		}
		Input.SetButton(0, false);
		Frame();
	}

	public void Key(string name)
	{
		KeyCode k = Input.KeyOf(name);
		Input.SetKey(k, true);
		Frame();
		Input.SetKey(k, false);
	}

	private Sprite Need(string name)
	{
		Sprite s = Find(name);
		if (s == null) throw new ArgumentException("no sprite named " + name);
		return s;
	}

	// The texts of the last frame that fall on the screen, each with the corner of its area; the segments of one area
	// joined, with " / " where a new row begins.
	public List<string> Texts()
	{
		List<string> ret = new List<string>();
		Rect screen = new Rect(0, 0, Screen.width, Screen.height);
		Rect prev = new Rect(-1, -1, -1, -1);
		int prevRow = 0;
		foreach (GUILayout.DrawnText t in GUILayout.Drawn)
		{
			if (!t.area.Overlaps(screen) || string.IsNullOrEmpty(t.text)) continue;
			if (ret.Count > 0 && t.area.Equals(prev)) ret[ret.Count - 1] += (t.row != prevRow ? " / " : "") + t.text;
			else ret.Add(string.Format("[{0},{1}] {2}", t.area.x, t.area.y, t.text));
			prev = t.area;
			prevRow = t.row;
		}
		return ret;
	}

	// Buttons that are enabled and were visible in the last third of a second, in draw order.
	public List<string> Buttons()
	{
		List<string> ret = new List<string>();
		foreach (Sprite s in Game.SM.sprOrder.Values)
			if (s.Info.Type == eSpriteType.ST_BUTTON && s.Info.Enabled && (s.Info.Visible || shown.Any(f => f.Contains(s.Info.Name)))) ret.Add(s.Info.Name);
		return ret;
	}
}
