/*
 * Saves and loads story games through the board's system menu and the save screen, and checks what
 * each load brings back. Saves land in files under the test's own copy of Assets, so a second Host
 * built on the same directory reads them as a restarted game would. The restored state checked
 * covers turn, players, land owners, score labels, face panels, the script variables and the scene
 * in progress. A free game's menu is checked to offer no saving.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTests : GameTest
{
	public SaveLoadTests() { Random.seed = 3; }

	/// <summary>
	/// Lives inside the per-test Assets copy, so the base class's Dispose removes every save file
	/// with it.
	/// </summary>
	private string SaveDir { get { return Path.Combine(Data, "TohoSave"); } }

	// The board's Btn_Title: a screenshot, then the system menu.
	private void Menu()
	{
		H.Click("Btn_Title");
		WaitFor(() => Mode is GM_SYSDLG);
		H.Wait(0.05f);
		// The board's menu button writes this screenshot first; the save screen later shows it as
		// the thumbnail of slot 1.
		Assert.True(File.Exists(Path.Combine(SaveDir, "temp.png")));
	}

	// Slot 1 of the save or load screen, with the question asked and answered.
	private string UseSlot1(bool yes)
	{
		H.Click("Slot1");
		H.Click("Done");
		Assert.IsType<GM_YSENODLG>(Mode);
		string asked = H.Find("DLG_TEXT").Info.Text;
		H.Click(yes ? "Btn_YES" : "Btn_NO");
		// Returns the question asked, which tells a save into an empty slot, an overwrite and a
		// load apart.
		return asked;
	}

	// A story game on the human's turn, saved to slot 1 from the board's menu.
	private void SaveStoryGame(int human = 1)
	{
		StartStory(human);
		ClickThrough();
		WaitFor(HumanMayRoll, 60f);
		Menu();
		H.Click("Btn_SAVE");
		Assert.IsType<GM_SAVELOAD>(Mode);
		// An empty slot shows the langMsg[30] caption; once saved it shows the save comment
		// instead.
		Assert.Equal(G.langMsg[30].Japanese, H.Find("Caption1").Info.Text);
		Assert.Equal("保存しますか？", UseSlot1(true));
		// Slot 1 is written to files numbered 00.
		Assert.True(File.Exists(Path.Combine(SaveDir, "Save00")));
		Assert.True(File.Exists(Path.Combine(SaveDir, "Thumb00.png")));
	}

	[Fact]
	public void SavingFillsTheSlotAndASecondSaveAsksToOverwrite()
	{
		SaveStoryGame();
		Assert.IsType<GM_GAMEBOARD>(Mode);
		Menu();
		H.Click("Btn_SAVE");
		// The caption becomes the save time, checked below as year, month, day and hour:minute.
		Assert.Equal(G.gi.SaveComment, H.Find("Caption1").Info.Text);
		Assert.Matches(@"^\d{4}/\d+/\d+ \d+:\d+$", G.gi.SaveComment);
		// The stored thumbnail has the screen's full width, while the unused slot 2 shows the
		// NoData image.
		Assert.Equal(Screen.width, H.Find("Thumb1").Texture.width);	// the screenshot
		Assert.Equal("NoData", H.Find("Thumb2").Texture.name);
		// Answering no leaves the save screen open rather than returning to the board.
		Assert.Equal("上書きしますか？", UseSlot1(false));
		Assert.IsType<GM_SAVELOAD>(Mode);
		H.Click("Back");
		Assert.IsType<GM_GAMEBOARD>(Mode);
	}

	[Fact]
	public void LoadingFromTheTitleRestoresTheGame()
	{
		SaveStoryGame();
		// Snapshot of the first host's game taken right after saving, to compare with what the
		// second host loads.
		GameInfo saved = G.gi;
		PlayerInfo[] players = G.gi.entryInfo.Cast<PlayerInfo>().ToArray();
		int[] owners = G.gi.areaInfo.Cast<AreaInfo>().Select(a => (int)a.Owner).ToArray();
		string chara = G.scrCtrl.getValue("chara");
		// A non-empty value makes the later comparison of the script variable meaningful.
		Assert.NotEqual(string.Empty, chara);

		// A new host on the same directory starts from the title and reads slot 1 from disk.
		Host again = new Host(Data);
		again.Wait(10f);
		again.Click("LoadGame");
		Assert.IsType<GM_SAVELOAD>(again.Game.CurrentMode);
		Assert.True(again.Find("Slot1").Info.Enabled);
		Assert.False(again.Find("Slot2").Info.Enabled);	// empty slots cannot be loaded
		again.Click("Slot1");
		again.Click("Done");
		Assert.Equal("ロードしますか？", again.Find("DLG_TEXT").Info.Text);
		again.Click("Btn_YES");
		TOHOPOLY g = again.Game;
		Assert.IsType<GM_GAMEBOARD>(g.CurrentMode);
		Assert.Equal(saved.nowTurn, g.gi.nowTurn);
		Assert.Equal(1, g.gi.gameMode);
		for (int i = 0; i < 4; i++)
		{
			PlayerInfo p = (PlayerInfo)g.gi.entryInfo[i];
			Assert.Equal(new[] { players[i].ID, players[i].X, players[i].Y, players[i].MPower }, new[] { p.ID, p.X, p.Y, p.MPower });
			// Each score label, numbered from 1 by entry slot, shows that player's loaded power.
			Assert.Equal(players[i].MPower.ToString(), again.Find("Score" + (i + 1)).Info.Text);
		}
		Assert.Equal(owners, g.gi.areaInfo.Cast<AreaInfo>().Select(a => (int)a.Owner));
		Assert.Equal(chara, g.scrCtrl.getValue("chara"));
		// The loaded story scenario has its win trigger label again.
		Assert.True(g.scrCtrl.isJumpable("TRIG_Win"));
	}

	[Fact]
	public void LoadingFromTheMenuPutsTheSavedGameBack()
	{
		SaveStoryGame();
		short power = StoryHuman.MPower;
		// Changes made after saving must be undone by the load: area 41 was unowned when saved.
		StoryHuman.MPower = 1;
		Area(41).Owner = 1;
		Menu();
		H.Click("Btn_LOAD");
		Assert.Equal("ロードしますか？", UseSlot1(true));
		Assert.IsType<GM_GAMEBOARD>(Mode);
		Assert.Equal(power, StoryHuman.MPower);
		Assert.Equal(0, Area(41).Owner);
		// The score label is found by the human's entry slot, since the human need not be slot 0.
		Assert.Equal(power.ToString(), H.Find("Score" + (G.gi.entryInfo.IndexOf(StoryHuman) + 1)).Info.Text);
	}

	[Fact]
	public void AfterAMenuLoadTheShopServesTheLoadedHuman()
	{
		SaveStoryGame();
		// A wrong face put on panel 1 shows whether the load redraws the panels.
		H.Find("ScorePanel1").Info.Cell = 7;
		Menu();
		H.Click("Btn_LOAD");
		UseSlot1(true);
		// Each panel's cell is the character ID minus one, in the loaded entry order.
		for (int i = 0; i < 4; i++) Assert.Equal(Entrant(i).ID - 1, H.Find("ScorePanel" + (i + 1)).Info.Cell);	// faces follow the loaded order
		short power = StoryHuman.MPower;
		StoryHuman.X = 12; StoryHuman.Y = 4;
		StoryHuman.ReservedDice = 2;	// 47 -> 48 -> 5, the shop
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_KORIN);
		int item = H.Find("ItemIcon1").Info.Cell, cost = int.Parse(H.Find("ItemCost1").Info.Text);
		H.Click("ItemIcon1");
		H.Click("Btn_OK");
		Assert.Equal(power - cost, StoryHuman.MPower);
		Assert.Equal(item, StoryHuman.item[0]);
	}

	[Fact]
	public void AnotherCharactersStoryLoadedFromTheMenuPlaysItsOwnScript()
	{
		// Sanae's story is saved, then Reimu's is started, so the load has to swap the running
		// scenario.
		SaveStoryGame(2);	// Sanae's
		Menu();
		H.Click("Btn_TITLE");
		H.Click("Btn_YES");
		StartStory();	// Reimu's
		ClickThrough();
		WaitFor(HumanMayRoll, 60f);
		Menu();
		H.Click("Btn_LOAD");
		UseSlot1(true);
		Assert.Equal(2, StoryHuman.ID);
		StoryHuman.ReservedDice = 2;	// 36 -> 39, free land
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_YSENODLG);
		H.Click("Btn_YES");
		WaitFor(() => Mode is GM_ADV && H.Find("Msg").Info.Visible);
		Assert.Equal("この土地、いただきます。", H.Find("Msg").Info.Text.Trim());	// not Reimu's 先を越されたわね……
	}

	[Fact]
	public void AStorySceneResumesWhereItWasSaved()
	{
		BuyInStory();
		H.Click("SysBtn");
		WaitFor(() => Mode is GM_SYSDLG);
		H.Click("Btn_SAVE");
		UseSlot1(true);
		// Saving from the scene's system button keeps the scene open.
		Assert.IsType<GM_ADV>(Mode);

		Host again = new Host(Data);
		again.Wait(10f);
		again.Click("LoadGame");
		again.Click("Slot1");
		again.Click("Done");
		again.Click("Btn_YES");
		again.Wait(0.1f);
		Assert.IsType<GM_ADV>(again.Game.CurrentMode);
		// The reloaded game reopens the scene on the same line, and one click ends it back to the
		// board.
		Assert.Equal("この土地、いただきます。", again.Find("Msg").Info.Text.Trim());
		again.Click("MsgFrame");
		Assert.IsType<GM_GAMEBOARD>(again.Game.CurrentMode);
	}

	[Fact]
	public void MenuOfAFreeGame()
	{
		StartFreeGame(1, 2, 3, 4);
		WaitFor(HumanMayRoll, 60f);
		Menu();
		// Keeps names longer than four characters whose remainder is upper case, such as Btn_BACK,
		// leaving out mixed-case names such as Btn_Title.
		Assert.Equal(new[] { "Btn_BACK", "Btn_CONFIG", "Btn_TITLE" }, H.Buttons().Where(b => b.Length > 4 && b.Substring(4) == b.Substring(4).ToUpper()).OrderBy(b => b));	// no saving in a free game
		H.Click("Btn_CONFIG");
		Assert.IsType<GM_CONFIG>(Mode);
		H.Click("Btn_OK");
		Assert.IsType<GM_GAMEBOARD>(Mode);
		Menu();
		H.Click("Btn_BACK");
		Assert.IsType<GM_GAMEBOARD>(Mode);
		Assert.Equal(eGameStatus.WaitCommand, G.gi.stat);
		Menu();
		H.Click("Btn_TITLE");
		Assert.Equal("ゲームを中断しますか？", H.Find("DLG_TEXT").Info.Text);
		H.Click("Btn_YES");
		Assert.IsType<GM_TITLEMENU>(Mode);
	}
}
