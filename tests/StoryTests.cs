/*
 * Plays story games and runs small scenarios to check the scene engine. Story openings, buying
 * scenes, hiding the window, auto play, backlog, skip and the winning ending run through the host.
 * The last test feeds script lines straight into a fresh script controller bound to the running
 * game. It checks nested if, switch with a variable case, gosub and return, and the comparison
 * operators.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoryTests : GameTest
{
	public StoryTests() { Random.seed = 3; }

	/// <summary>
	/// Trimmed so that comparisons ignore whitespace around the shown line.
	/// </summary>
	private string Msg { get { return H.Find("Msg").Info.Text.Trim(); } }

	[Fact]
	public void StoryStartsWithTheScenarioAndTheFirstScene()
	{
		StartStory();
		Assert.True(G.scrCtrl.isJumpable("TRIG_TurnStart"));
		Assert.Equal("さて、今日も異変解決に出かけましょうか。", Msg);
		Assert.Contains(H.Texts(), t => t.Trim().EndsWith("] 霊夢"));
		Assert.True(H.Find("STD1").Info.Visible);
		Assert.Equal("std_reimu", H.Find("STD1").Texture.name);
		H.Click("MsgFrame");
		Assert.Equal("幻想郷中の土地に信仰を集めるわよ。", Msg);	// through the gosub
		Assert.True(H.Find("STD2").Info.Visible);
		// The second standing picture is shown at half opacity.
		Assert.Equal(0.5f, H.Find("STD2").Info.Alpha);
		H.Click("MsgFrame");
		Assert.IsType<GM_GAMEBOARD>(Mode);
		Assert.Equal(eGameStatus.WaitCommand, G.gi.stat);
	}

	[Fact]
	public void BuyingPlaysItsSceneAndTheBoardGoesOn()
	{
		BuyInStory();
		int turn = G.gi.nowTurn;
		Assert.Equal("この土地、いただきます。", Msg);
		Assert.Equal("1", G.scrCtrl.getValue("Own神社の参道"));
		ClickThrough();
		WaitFor(() => G.gi.nowTurn == turn + 1);
		Assert.Equal(1, Area(1).Owner);
	}

	[Fact]
	public void SceneControlsHideBacklogAutoAndSkip()
	{
		StartStory();
		H.Click("CloseBtn");
		Assert.False(H.Find("MsgFrame").Info.Visible);
		Assert.DoesNotContain("SkipBtn", H.Buttons());
		H.Click("Msg");	// a click only brings the window back
		Assert.True(H.Find("MsgFrame").Info.Visible);
		Assert.Equal("さて、今日も異変解決に出かけましょうか。", Msg);

		// AUTOSPEED 5 means a 0.5 s pause: the line is unchanged at 0.3 s and has moved on by 0.6
		// s.
		G.sysInfo.AUTOSPEED = 5;
		H.Click("AutoBtn");
		H.Wait(0.3f);
		Assert.Equal("さて、今日も異変解決に出かけましょうか。", Msg);
		H.Wait(0.3f);
		Assert.Equal("幻想郷中の土地に信仰を集めるわよ。", Msg);	// by itself after AUTOSPEED / 10 s

		H.Click("BackBtn");
		Assert.IsType<GM_HISTORY>(Mode);
		string all = H.Find("HIS_TEXT").Info.Text;
		Assert.Contains("異変解決", all);
		Assert.Contains("信仰を集める", all);
		H.Click("Btn_DOWN");
		// Scrolling down pushes the first line out of the backlog view; scrolling up restores the
		// full text.
		Assert.DoesNotContain("異変解決", H.Find("HIS_TEXT").Info.Text);
		H.Click("Btn_UP");
		Assert.Equal(all, H.Find("HIS_TEXT").Info.Text);
		H.Click("Btn_BACK");
		Assert.IsType<GM_ADV>(Mode);

		H.Click("SkipBtn");
		H.Wait(0.1f);
		Assert.IsType<GM_GAMEBOARD>(Mode);
	}

	[Fact]
	public void WinningPlaysTheEndingWhichUnlocksACharacter()
	{
		StartStory();
		ClickThrough();
		Assert.False(G.Achieve[4]);
		// Every computer player is left broke, so the power check after the spare-life fortune
		// drops all three and the ending plays.
		foreach (PlayerInfo p in G.gi.entryInfo) if (p.User != 0) Broke(p, -10);
		DrawFortune(StoryHuman, false, "F4");
		WaitFor(() => Mode is GM_ADV && Msg == "これで幻想郷は平和になったわ。", 30f);
		H.Click("MsgFrame");
		Assert.IsType<GM_TITLEMENU>(Mode);
		Assert.True(G.Achieve[4]);	// ending 1: character 5

		// A new host on the same directory still has the unlock, so it is stored on disk.
		Host again = new Host(Data);
		again.Wait(10f);
		Assert.True(again.Game.Achieve[4]);
		again.Click("FreeGame");
		// At most four steps left are tried before checking that character 5 is on offer.
		for (int i = 0; i < 4 && again.Find("SEL_MAIN").Texture.name != "CharaSel05"; i++) again.Click("Btn_L");
		Assert.Equal("CharaSel05", again.Find("SEL_MAIN").Texture.name);
	}

	// Runs one label of a scenario made of these lines, with the values given.
	private ScriptCtrl Run(string label, string[] lines, params string[] values)
	{
		// The controller is fresh, but its gameMgr is the running game, whose SwitchStack and
		// SubStack are checked after each run.
		ScriptCtrl sc = new ScriptCtrl();
		sc.gameMgr = G;
		sc.Init();
		sc.Clear();
		foreach (string l in lines) sc.Add(l);
		// Values come in name, value pairs set before the jump, so scripts read them at once.
		for (int i = 0; i < values.Length; i += 2) sc.setValue(values[i], values[i + 1]);
		sc.Jump(label);
		sc.execute();
		return sc;
	}

	[Fact]
	public void ScriptRules()
	{
		// With a = 2 both conditions hold, r = 1. With a = 5 only the outer one holds, r = 2. With
		// a = 0 the outer else runs, r = 3.
		string[] ifs = { "label t", "if ( a >= 1 )", "if ( a == 2 )", "set r = 1", "else", "set r = 2", "endif", "else", "set r = 3", "endif", "exit" };
		Assert.Equal("1", Run("t", ifs, "a", "2").getValue("r"));
		Assert.Equal("2", Run("t", ifs, "a", "5").getValue("r"));
		Assert.Equal("3", Run("t", ifs, "a", "0").getValue("r"));	// the nested if is passed over whole

		// A case may name a variable: with v = 2 and w = 2 the case w branch runs and sets 20.
		// With v = 7 nothing matches and s stays unset, read back as an empty string.
		string[] sw = { "label t", "switch v", "case 1", "set s = 10", "endcase", "case w", "if ( v != 3 )", "set s = 20", "endif", "endcase", "endswitch", "exit" };
		Assert.Equal("10", Run("t", sw, "v", "1", "w", "2").getValue("s"));
		Assert.Equal("20", Run("t", sw, "v", "2", "w", "2").getValue("s"));
		Assert.Equal(string.Empty, Run("t", sw, "v", "7", "w", "2").getValue("s"));
		Assert.Empty(G.SwitchStack);

		// The subroutine sets c to 5 and returns before the line setting 9, so b gets 5.
		string[] sub = { "label t", "gosub other", "set b = c", "exit", "label other", "set c = 5", "return", "set c = 9", "exit" };
		ScriptCtrl sc = Run("t", sub);
		Assert.Equal("5", sc.getValue("b"));
		Assert.Empty(G.SubStack);
		Assert.False(sc.isInScript());

		// With x = 3 only the less-or-equal test holds; the other two results stay empty.
		string[] cmp = { "label t", "if ( x < 3 )", "set lt = 1", "endif", "if ( x > 3 )", "set gt = 1", "endif", "if ( x <= 3 )", "set le = 1", "endif", "exit" };
		sc = Run("t", cmp, "x", "3");
		Assert.Equal(new[] { "", "", "1" }, new[] { sc.getValue("lt"), sc.getValue("gt"), sc.getValue("le") });
		Assert.False(sc.isJumpable("nowhere"));
	}
}
