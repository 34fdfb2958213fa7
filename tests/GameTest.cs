using System;
using System.IO;
using System.Linq;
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

	// Runs frames until the condition holds (or fails after the given game time).
	protected void WaitFor(Func<bool> cond, float seconds = 10f)
	{
		for (int n = (int)(seconds / Engine.Step); n > 0 && !cond(); n--) H.Frame();
		Assert.True(cond(), "condition not reached in " + seconds + " s: " + Mode + ", " + G.gi.stat + ", turn " + G.gi.nowTurn);
	}

	// Free game with these characters (1-4 are unlocked); the first one picked is the human.
	protected void StartFreeGame(params int[] ids)
	{
		ToTitle();
		H.Click("FreeGame");
		foreach (int id in ids)
		{
			for (int i = 0; i < 8 && H.Find("SEL_MAIN").Texture.name != "CharaSel" + id.ToString("D2"); i++) H.Click("Btn_L");
			H.Click("Btn_SEL");
		}
		H.Click("Btn_Start");
		Assert.NotNull(H.Find("DiceBtn"));	// on the board
	}

	// NewGame: Reimu (or the character named, picked by its Entry) and three rivals; the first turn's scene comes up.
	protected void StartStory(int human = 1)
	{
		ToTitle();
		H.Click("NewGame");
		Assert.Equal(new[] { 1, 2, 3, 4 }, G.gi.entryInfo.Cast<PlayerInfo>().Select(p => (int)p.ID).OrderBy(i => i));
		H.Click("Entry" + (G.gi.entryInfo.Cast<PlayerInfo>().ToList().FindIndex(p => p.ID == human) + 1));
		Assert.Equal(human, StoryHuman.ID);
		H.Click("Btn_Start");
		Assert.Equal(1, G.gi.gameMode);
		WaitFor(() => Mode is GM_ADV && H.Find("Msg").Info.Visible);
	}

	// A story game whose human buys free land (1, two steps from 42); its scene comes up.
	protected void BuyInStory()
	{
		StartStory();
		ClickThrough();
		WaitFor(HumanMayRoll, 60f);
		StoryHuman.X = 13; StoryHuman.Y = 2;
		Area(1).Owner = 0;
		StoryHuman.ReservedDice = 2;
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_YSENODLG);
		H.Click("Btn_YES");
		WaitFor(() => Mode is GM_ADV && H.Find("Msg").Info.Visible);
	}

	protected PlayerInfo StoryHuman { get { return G.gi.entryInfo.Cast<PlayerInfo>().First(p => p.User == 0); } }

	// Clicks on the message window until the scene is over.
	protected void ClickThrough()
	{
		for (int i = 0; i < 10 && Mode is GM_ADV; i++) H.Click("MsgFrame");
		Assert.IsNotType<GM_ADV>(Mode);
	}

	protected PlayerInfo Entrant(int i) { return (PlayerInfo)G.gi.entryInfo[i]; }
	protected AreaInfo Area(int id) { return (AreaInfo)G.gi.areaInfo[id]; }
	protected int CellOf(PlayerInfo p) { return G.Cell[p.X + p.Y * 16]; }
	protected bool HumanMayRoll()
	{
		return Mode is GM_GAMEBOARD && G.gi.stat == eGameStatus.WaitCommand && Entrant(G.gi.nowTurn % 4).User == 0 && H.Find("DiceBtn").isActive();
	}

	// Walks the human two steps onto a fortune cell (48 lucky, from 2; 50 accident, from 19), forces the outcome
	// with an editor key and draws; returns the message.
	protected string DrawFortune(PlayerInfo human, bool accident, string key)
	{
		WaitFor(HumanMayRoll, 60f);
		if (accident) { human.X = 2; human.Y = 7; } else { human.X = 13; human.Y = 4; }
		human.ReservedDice = 2;
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_MIKUJI);
		Application.isEditor = true;
		H.Key(key);
		Application.isEditor = false;
		H.Drag("Tutu", 20, 10);
		Assert.True(H.Find("MjPopupMsg").Info.Visible);
		string msg = H.Find("MjPopupMsg").Info.Text;
		H.Click("Tutu");
		Assert.IsNotType<GM_MIKUJI>(Mode);
		return msg;
	}

	// No power, no spare life, no land.
	protected void Broke(PlayerInfo p, int power)
	{
		p.MPower = (short)power;
		p.Left = 0;
		foreach (AreaInfo a in G.gi.areaInfo) if (a.Owner == p.ID) a.Owner = 0;
	}

	public void Dispose()
	{
		Directory.Delete(Path.GetDirectoryName(Data), true);
		Assert.Empty(Engine.Errors);	// the game threw nothing along the way
	}
}
