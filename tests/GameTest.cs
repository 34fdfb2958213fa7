using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through the host on its own copy of Assets.
public abstract class GameTest : IDisposable
{
	protected readonly string Data;
	protected readonly Host H;

	protected GameTest()
	{
		Debug.quiet = true;
		Data = Path.Combine(Path.GetTempPath(), "tohopoly-" + Guid.NewGuid().ToString("N"), "Assets");
		Copy(Host.DefaultAssets(), Data);
		H = new Host(Data);
	}

	private static void Copy(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string f in Directory.GetFiles(from)) File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
		foreach (string d in Directory.GetDirectories(from)) Copy(d, Path.Combine(to, Path.GetFileName(d)));
	}

	protected TOHOPOLY G { get { return H.Game; } }
	protected GameMode Mode { get { return G.CurrentMode; } }

	// Start-up through the logo, the warning and the opening movie.
	protected void ToTitle()
	{
		H.Wait(10f);
		Assert.IsType<GM_TITLEMENU>(Mode);
	}

	public void Dispose()
	{
		Directory.Delete(Path.GetDirectoryName(Data), true);
	}
}
