/*
 * Plays the game by clicking named sprites, waiting on frames and then checking the current mode,
 * the entrants and the board. CharaSelectTests go from the title through character select to the
 * board, or back to the title. BoardTurnTests start a free game and reserve the dice total so that
 * each move lands on a known cell. They check movement, the choice at a junction, buying land,
 * rent, pushing, Reflect and a computer's turn.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CharaSelectTests : GameTest
{
	[Fact]
	public void PickingEntrantsAndStartingTheBoard()
	{
		ToTitle();
		H.Click("FreeGame");
		Assert.IsType<GM_CHARASELECT>(Mode);
		Assert.Equal("CharaSel01", H.Find("SEL_MAIN").Texture.name);
		Assert.False(H.Find("Btn_Start").isActive());
		H.Click("Btn_L");
		Assert.Equal("CharaSel02", H.Find("SEL_MAIN").Texture.name);
		H.Click("Btn_R");
		H.Click("Btn_R");
		Assert.Equal("CharaSel04", H.Find("SEL_MAIN").Texture.name);	// only 1-4 are unlocked

		H.Click("Btn_Random");
		Assert.Equal(4, G.gi.entryInfo.Count);
		Assert.Single(G.gi.entryInfo.Cast<PlayerInfo>(), p => p.User == 0);
		H.Click("Btn_Reset");
		Assert.Empty(G.gi.entryInfo);
		G.Achieve[3] = false;	// with three unlocked, the random fill stops at three
		H.Click("Btn_Random");
		Assert.Equal(3, G.gi.entryInfo.Count);
		Assert.Single(G.gi.entryInfo.Cast<PlayerInfo>(), p => p.User == 0);
		G.Achieve[3] = true;
		H.Click("Btn_Reset");

		// The IDs asserted below, 4 and then 1, 2, 3, follow from CharaSel04 being on show when
		// the first of these four presses comes.
		H.Click("Btn_SEL");
		H.Click("Btn_SEL");
		H.Click("Btn_SEL");
		Assert.False(H.Find("Btn_Start").isActive());
		H.Click("Btn_SEL");
		Assert.Equal(new[] { 4, 1, 2, 3 }, G.gi.entryInfo.Cast<PlayerInfo>().Select(p => (int)p.ID));
		Assert.Equal(0, Entrant(0).User);
		// Entry3 is the third slot, index 2: after the click it alone has User 0, and the first
		// entrant has gone back to 1.
		H.Click("Entry3");
		Assert.Equal(new[] { 1, 1, 0, 1 }, G.gi.entryInfo.Cast<PlayerInfo>().Select(p => (int)p.User));

		H.Click("Btn_Start");
		Assert.IsType<GM_GAMEBOARD>(Mode);
		// 2 is the index of the entrant made human through Entry3.
		Assert.Equal(2, G.gi.userID);
		// The array is indexed by character ID, so slot 0 is padding; ID 4, Sakuya, begins on 40
		// and ID 1 on 0.
		int[] start = { 0, 0, 36, 31, 40 };
		for (int i = 0; i < 4; i++) Assert.Equal(start[Entrant(i).ID], CellOf(Entrant(i)));
		Assert.Equal(0, Area(41).Owner);	// Remilia's, who is not playing
		Assert.Equal(0, Area(21).Owner);
		Assert.Contains(G.bgmObj.Cast<AudioSource>(), s => s.clip.name == "TOHO_BGM2");
	}

	[Fact]
	public void BackReturnsToTheTitle()
	{
		ToTitle();
		H.Click("FreeGame");
		H.Click("Btn_SEL");
		H.Click("Btn_Back");
		Assert.IsType<GM_TITLEMENU>(Mode);
		Assert.Empty(G.gi.entryInfo);
		Assert.True(H.Find("NewGame").isActive());
	}
}

public class BoardTurnTests : GameTest
{
	/// <summary>
	/// Setting the seed restarts the random sequence, so whatever the game draws from Random
	/// repeats from run to run.
	/// </summary>
	public BoardTurnTests() { Random.seed = 7; }

	private PlayerInfo Human { get { return Entrant(0); } }

	// Sakuya (start 40) is the human, first to move; the roll is reserved.
	private void RollAsSakuya(int roll)
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll);
		Assert.Equal(0, G.gi.nowTurn);
		Human.ReservedDice = roll;
	}

	private void Roll()
	{
		H.Click("DiceBtn");
		Assert.IsType<GM_ROLLDICE>(Mode);
	}

	[Fact]
	public void ADieStoppedDeadByACollisionShowsItsFace()
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll);
		Human.X = 13; Human.Y = 4;	// on 2
		Human.ReservedDice = 7;
		Roll();
		// Die 1 at rest, die 2 running fast into it: die 2 takes die 1's speed, none, and stops dead.
		Vector3[] v = (Vector3[])typeof(GM_ROLLDICE).GetField("v", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Mode);
		Sprite d1 = H.Find("Dice1"), d2 = H.Find("Dice2");
		d1.Info.X = 600; d2.Info.X = 660; d1.Info.Y = d2.Info.Y = 40;
		v[0] = Vector3.zero; d1.Info.Cell = 0;
		v[1] = new Vector3(-50, 0, 0);
		int[] cells = null;
		// The faces are sampled before each frame, so after the loop they are those of the last
		// frame spent in GM_ROLLDICE.
		while (Mode is GM_ROLLDICE) { cells = new[] { d1.Info.Cell, d2.Info.Cell }; H.Frame(); }
		Assert.All(cells, c => Assert.InRange(c, 0, 5));
		// Faces run from 0 to 5 and each die shows face + 1, so with the reserved 7 the two faces
		// must sum to 5, for example 2 and 3.
		Assert.Equal(7, cells.Sum() + 2);
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(44, CellOf(Human));	// 47, 48, 5, 4, 6, 7, 44
	}

	[Fact]
	public void RollMovesByTheTotalAndBuyingFreeLand()
	{
		RollAsSakuya(3);
		Roll();
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(1, CellOf(Human));	// 40 -> 42 -> 43 -> 1
		Assert.Contains(H.Texts(), t => t.EndsWith("この土地にパワーを使いますか？"));

		H.Click("Btn_YES");
		// 135 is cell 1's price: paying it leaves 1365, the figure that Score1 shows, and it
		// raises Mana from 300 to 435.
		Assert.Equal(1500 - 135, Human.MPower);
		Assert.Equal(4, Area(1).Owner);
		Assert.Equal(4, H.Find("CellOwner001").Info.Cell);
		Assert.Equal("135", H.Find("CellValue001").Info.Text.Trim());
		Assert.Equal("1365", H.Find("Score1").Info.Text);
		Assert.Equal(300 + 135, Human.Mana);
		WaitFor(() => G.gi.nowTurn == 1);
	}

	[Fact]
	public void JunctionAsksTheWay()
	{
		StartFreeGame(1, 2, 3, 4);
		WaitFor(HumanMayRoll);
		Human.ReservedDice = 2;
		Roll();
		WaitFor(() => Mode is GM_ASKWHICH);
		// The names are filtered by prefix and sorted so that the check does not hang on draw
		// order.
		Assert.Equal(new[] { "BtnDown", "BtnLeft" }, H.Buttons().Where(b => b.StartsWith("Btn")).OrderBy(b => b));
		H.Click("BtnDown");
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(45, CellOf(Human));	// 0 -> 3 -> 45
	}

	[Fact]
	public void RentIsPaidToTheOwnerAndFivefoldForAWholeLandType()
	{
		RollAsSakuya(3);
		Area(1).Owner = 2;
		Roll();
		WaitFor(() => G.gi.nowTurn == 1);
		Assert.Equal(1, CellOf(Human));
		Assert.Equal(1500 - 135, Human.MPower);
		Assert.Equal(1500 + 135, Entrant(2).MPower);

		// Turn 4 is the human's again once each of the three others has had one turn.
		WaitFor(() => G.gi.nowTurn == 4 && HumanMayRoll(), 60f);
		// Giving entrant 2 every area of cell 1's land type makes the rent fivefold: 135 × 5 =
		// 675, the amount checked below.
		foreach (AreaInfo a in G.gi.areaInfo) if (a.Landatr == Area(1).Landatr) a.Owner = 2;
		Human.X = 13; Human.Y = 1;	// back on 40
		Human.MPower = 1500 - 135;
		Human.ReservedDice = 3;
		int before = Entrant(2).MPower;
		Roll();
		WaitFor(() => G.gi.nowTurn == 5);
		Assert.Equal(1500 - 135 - 675, Human.MPower);
		Assert.Equal(before + 675, Entrant(2).MPower);
	}

	[Fact]
	public void LandingOnAnOccupiedCellPushesAndReflectPushesBack()
	{
		RollAsSakuya(2);
		PlayerInfo sanae = Entrant(2);
		sanae.X = 14; sanae.Y = 2;	// on 43
		Roll();
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(43, CellOf(Human));
		Assert.Equal(1, CellOf(sanae));	// pushed on along 43's way
		H.Click("Btn_NO");

		WaitFor(() => G.gi.nowTurn == 4 && HumanMayRoll(), 60f);
		// Both go back to their first-roll cells, so the second roll replays the same landing, now
		// with Reflect set on the one standing there.
		Human.X = 13; Human.Y = 1;
		sanae.X = 14; sanae.Y = 2;
		sanae.Reflect = true;
		Human.ReservedDice = 2;
		Roll();
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(43, CellOf(sanae));
		Assert.Equal(1, CellOf(Human));	// the mover was sent on instead
	}

	[Fact]
	public void ComputerPlaysItsTurnByItself()
	{
		ToTitle();
		H.Click("FreeGame");
		for (int i = 0; i < 4; i++) H.Click("Btn_SEL");
		H.Click("Entry2");	// Sanae plays; Reimu, the first entrant, is the computer
		H.Click("Btn_Start");
		PlayerInfo reimu = Entrant(0);
		Assert.Equal(1, reimu.User);
		WaitFor(() => Mode is GM_ROLLDICE);
		WaitFor(() => G.gi.nowTurn == 1 && HumanMayRoll(), 30f);
		// Reimu, ID 1, starts on cell 0, so any other cell shows that the computer moved without a
		// click.
		Assert.NotEqual(0, CellOf(reimu));
	}
}
