// Stand-in for the Unity engine: Application, Screen and Debug. The renderer is a stand-in too, so a screenshot is
// a blank PNG of the screen's size.
using System;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
	public static class Application
	{
		// Set by the host program or a test: the folder that holds Resources/, Sys/ and TohoSave/.
		public static string dataPath = "Assets";
		public static bool isEditor;
		public static bool quitting { get; private set; }

		internal static void Reset() { isEditor = false; quitting = false; }

		public static void Quit() { quitting = true; }

		public static void CaptureScreenshot(string filename)
		{
			using (FileStream fs = File.Create(filename))
				new ImageWriter().WritePng(new byte[Screen.width * Screen.height * 4], Screen.width, Screen.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, fs);
		}
	}

	public static class Screen
	{
		public static int width = 1024;
		public static int height = 576;
	}

	public static class Debug
	{
		public static bool quiet;
		public static void Log(object message) { if (!quiet) Console.Error.WriteLine(message); }
	}
}
