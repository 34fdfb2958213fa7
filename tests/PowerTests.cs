/*
 * Plays free games in which the human, picked first as character 4, runs short of power, or the
 * computer rivals do, and checks what the board does next. The board may spend a spare life, ask
 * the human to release land, ask the game-over question, have a computer player release land or
 * drop out, and show the win or loss banner. Each test edits players and areas directly once the
 * human may roll. It then fixes the roll with ReservedDice, so the walk lands on a chosen plot.
 */
using UnityEngine;
using Xunit;

// Running out of power, with Sakuya (start 40) as the human against Reimu, Sanae and Aya.
public class PowerTests : GameTest
{
	/// <summary>
	/// Runs after the base constructor has already built the host, so every test of the class draws
	/// from the same sequence from this point on.
	/// </summary>
	public PowerTests() { Random.seed = 5; }

	/// <summary>
	/// Entry slot 0 is the human because every test here passes character 4 first to StartFreeGame.
	/// </summary>
	private PlayerInfo Human { get { return Entrant(0); } }

	// The human walks 40 -> 42 -> 43 -> 1, Sanae's plot (rent 135), with this much power.
	private void RentOn1(int power)
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll);
		Area(1).Owner = 2;
		Human.MPower = (short)power;
		Human.ReservedDice = 3;
		H.Click("DiceBtn");
		// Returns as soon as the dice mode ends, so the rent and any debt handling are still to
		// come and each caller waits on its own condition.
		WaitFor(() => Mode is GM_ROLLDICE == false);
	}

	// A fortune (a spare life, F4) makes the board check everyone's power.
	private void DrawLife()
	{
		DrawFortune(Human, false, "F4");
		WaitFor(() => G.gi.stat != eGameStatus.CheckAllPower);
	}

	[Fact]
	public void ASpareLifeComesFirst()
	{
		// With power 50 the rent of 135 leaves the human 85 short; the spare life covers that
		// instead of land.
		RentOn1(50);
		WaitFor(() => G.gi.nowTurn == 1);
		Assert.Equal(0, Human.Left);
		// After the life is spent the human's power is set to 100, not to 50 - 135, while Sanae
		// still gets the full rent on top of her 1500.
		Assert.Equal(100, Human.MPower);
		Assert.Equal(1500 + 135, Entrant(2).MPower);
	}

	[Fact]
	public void HumanReleasesLandUntilOutOfDebt()
	{
		StartFreeGame(4, 1, 2, 3);
		// No spare life, so the shortfall must be paid by releasing the two plots given here.
		Human.Left = 0;
		Area(3).Owner = 4; Area(45).Owner = 4;
		WaitFor(HumanMayRoll);
		Area(1).Owner = 2;
		Human.MPower = 0;
		Human.ReservedDice = 3;
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_OKDLG);
		Assert.Contains(H.Texts(), t => t.EndsWith("パワーが足りません。 / 土地を開放してパワーを補充してください。"));	// <BR> starts a row
		H.Click("Btn_OK");
		Assert.Equal(eGameStatus.SelectRelease, G.gi.stat);
		H.Wait(0.1f);
		Assert.Contains(H.Texts(), t => t.EndsWith("解放する土地を選んでください。"));
		H.Click("CellOwner003");
		Assert.Contains(H.Texts(), t => t.EndsWith("この土地を開放しますか？"));
		H.Click("Btn_YES");
		Assert.Equal(0, Area(3).Owner);
		// Releasing area 3 brings in 41 * 5 / 2, which integer division makes 102, so the power is
		// -135 + 102 = -33 and still negative.
		Assert.Equal(-135 + 41 * 5 / 2, Human.MPower);
		Assert.Equal(eGameStatus.SelectRelease, G.gi.stat);	// still short: once more
		H.Click("CellOwner045");
		H.Click("Btn_YES");
		// Area 45 adds 35 * 5 / 2 = 87, giving -33 + 87 = 54, so the release pick ends.
		Assert.Equal(-135 + 102 + 35 * 5 / 2, Human.MPower);
		WaitFor(() => G.gi.nowTurn == 1);
		Assert.Equal(0, Area(45).Owner);
		// Area 40, the human's start, was never offered up and keeps its owner.
		Assert.Equal(4, Area(40).Owner);
	}

	[Fact]
	public void WithNoLandTheHumanMayQuitToTheTitle()
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll);
		// With power 50, no land and no spare life, the rent of 135 cannot be covered, so the
		// board goes straight to the game-over question.
		Broke(Human, 50);
		Human.Mana = 0;
		Area(1).Owner = 2;
		Human.ReservedDice = 3;
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Contains(H.Texts(), t => t.Contains("ゲームオーバーです"));
		H.Click("Btn_NO");
		Assert.IsType<GM_TITLEMENU>(Mode);
	}

	[Fact]
	public void TheGameOverAnswerEndsTheReleasePick()
	{
		StartFreeGame(4, 1, 2, 3);
		Broke(Human, 0);
		Area(3).Owner = 4;
		WaitFor(HumanMayRoll);
		Area(1).Owner = 2;
		Human.ReservedDice = 3;
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_OKDLG);
		H.Click("Btn_OK");
		H.Click("CellOwner003");
		// Area 3 is the only land; its value still leaves the power below zero, so the game-over
		// question follows.
		H.Click("Btn_YES");	// her last land, still short
		Assert.Contains(H.Texts(), t => t.Contains("ゲームオーバーです"));
		H.Click("Btn_NO");
		StartFreeGame(4, 1, 2, 3);	// the next game's board has no pinned prompt
		Assert.DoesNotContain(H.Texts(), t => t.EndsWith("解放する土地を選んでください。"));
	}

	[Fact]
	public void ComputerReleasesItsDearestLandOrIsDefeated()
	{
		StartFreeGame(4, 1, 2, 3);
		PlayerInfo reimu = Entrant(1), aya = Entrant(3);
		WaitFor(HumanMayRoll);
		// Reimu, 100 in debt with no life left, is forced to cover it with land.
		reimu.Left = 0; reimu.MPower = -100;
		Area(2).Owner = 1;	// Reimu has 0 (value 300) and 2 (85)
		Broke(aya, -10);
		DrawLife();
		Assert.Equal(0, Area(0).Owner);	// the dearest one went, for half its value
		Assert.Equal(1, Area(2).Owner);
		// Area 0 alone brings in half of 300, so -100 + 150 = 50 and area 2 stays hers.
		Assert.Equal(50, reimu.MPower);
		// Aya has nothing to release, so she is marked to drop out and is gone once the turn moves
		// on.
		Assert.False(aya.GoingToBealive);
		WaitFor(() => G.gi.nowTurn > 0);
		Assert.False(aya.alive);
		Assert.True(reimu.alive);
	}

	[Fact]
	public void WinningWhenTheThreeRivalsAreOut()
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll);
		for (int i = 1; i < 4; i++) Broke(Entrant(i), -10);
		DrawLife();
		WaitFor(() => Mode is GM_LABEL);
		Assert.True(H.Find("WinLbl").Info.Visible);
		WaitFor(() => Mode is GM_TITLEMENU);
	}

	[Fact]
	public void LosingWhenTheHumanIsTheThirdOut()
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll);
		for (int i = 1; i < 3; i++) { Entrant(i).alive = false; Entrant(i).GoingToBealive = false; }
		Broke(Human, 50);
		Human.Mana = 0;
		Area(1).Owner = 3;	// Aya's
		Human.ReservedDice = 3;
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_YSENODLG);
		H.Click("Btn_YES");	// watch the rest: the human is out, the third
		Assert.IsType<GM_LABEL>(Mode);
		Assert.True(H.Find("LoseLbl").Info.Visible);
		WaitFor(() => Mode is GM_TITLEMENU);
	}
}
