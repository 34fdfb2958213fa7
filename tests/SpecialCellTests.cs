using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Fortunes, the shop, items and traps, with Sakuya (start 40) as the human and Reimu, Sanae, Aya as the computer.
public class SpecialCellTests : GameTest
{
	public SpecialCellTests() { Random.seed = 11; }

	private PlayerInfo Human { get { return Entrant(0); } }

	// The human's items are put in its slots before the board shows them.
	private void StartWithItems(params int[] items)
	{
		ToTitle();
		H.Click("FreeGame");
		for (int i = 0; i < 4; i++) H.Click("Btn_SEL");	// Reimu, Sanae, Aya, Sakuya
		items.CopyTo(Human.item, 0);
		H.Click("Btn_Start");
	}

	// Puts the human on grid (x, y) at the start of its turn and reserves the roll.
	private void MoveFrom(int x, int y, int roll)
	{
		WaitFor(HumanMayRoll, 60f);
		Human.X = (short)x; Human.Y = (short)y;
		Human.ReservedDice = roll;
		H.Click("DiceBtn");
	}

	private string Draw(bool accident, string key) { return DrawFortune(Human, accident, key); }

	[Fact]
	public void HumanDrawsAFortune()
	{
		StartFreeGame(4, 1, 2, 3);
		MoveFrom(13, 4, 2);
		WaitFor(() => Mode is GM_MIKUJI);
		H.Wait(3f);
		Assert.False(H.Find("MjPopupMsg").Info.Visible);	// nothing is drawn until the human lets go
		H.Drag("Tutu", 20, 10);
		int n = H.Find("Moji").Info.Cell;
		Assert.InRange(n, 0, 5);
		Assert.Equal(string.Format(G.langMsg[n + 1].Japanese, 100), H.Find("MjPopupMsg").Info.Text);
		Assert.Contains(H.Texts(), t => t.EndsWith(H.Find("MjPopupMsg").Info.Text));
		H.Click("Tutu");
		Assert.IsNotType<GM_MIKUJI>(Mode);
	}

	[Fact]
	public void FortuneOutcomes()
	{
		StartFreeGame(4, 1, 2, 3);
		PlayerInfo sanae = Entrant(2), aya = Entrant(3);

		sanae.MPower = 3000; Human.MPower = 1000;
		Assert.Equal("トップの人から100の霊力を受け取った！", Draw(false, "F2"));
		Assert.Equal(2900, sanae.MPower);
		Assert.Equal(1100, Human.MPower);

		short left = Human.Left;
		Draw(false, "F4");
		Assert.Equal(left + 1, Human.Left);

		Draw(false, "F6");	// everyone back to the start
		for (int i = 0; i < 4; i++) Assert.Equal(Entrant(i).IncomePoint, CellOf(Entrant(i)));
		WaitFor(() => Mode is GM_YSENODLG);	// on its own start area again: upgrade?
		H.Click("Btn_NO");

		WaitFor(HumanMayRoll, 60f);
		aya.MPower = 5; int human = Human.MPower;
		Draw(true, "F2");	// to the last one
		Assert.Equal(105, aya.MPower);
		Assert.Equal(human - 100, Human.MPower);

		Area(47).Owner = 4; Area(2).Owner = 4;
		Draw(false, "F5");	// bless an own plot
		Assert.IsType<GM_OKDLG>(Mode);
		H.Click("Btn_OK");
		H.Wait(0.1f);
		Assert.Contains(H.Texts(), t => t.EndsWith("地鎮する土地を選んでください。"));
		Assert.Contains("PopupBtn", H.Buttons());
		human = Human.MPower;
		H.Click("CellOwner047");
		Assert.Equal(1, Area(47).Value);
		Assert.Equal(human - Area(47).Income * 5, Human.MPower);

		Draw(true, "F3");	// a region's disaster, chosen by clicking one of its cells
		H.Click("Btn_OK");
		H.Click("CellOwner002");
		Assert.Contains(H.Texts(), t => t.EndsWith(G.langMsg[Area(2).Affiliation + 31].Japanese + "でよろしいですか？"));
		human = Human.MPower;
		int reimu = Entrant(1).MPower;
		H.Click("Btn_YES");
		Assert.Equal(human - human / 10, Human.MPower);	// a tenth for each plot owned in the region (2)
		Assert.Equal(reimu - reimu / 10, Entrant(1).MPower);	// and Reimu's 0
	}

	[Fact]
	public void BuyingInTheShop()
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll, 60f);
		Human.MPower = 120;
		MoveFrom(12, 4, 2);	// 47 -> 48 -> 5, the shop
		WaitFor(() => Mode is GM_KORIN);
		Assert.Contains(H.Texts(), t => t.EndsWith("120"));
		int[] cost = new int[5];
		for (int i = 1; i <= 4; i++)
		{
			cost[i] = int.Parse(H.Find("ItemCost" + i).Info.Text);
			Assert.Equal(cost[i] <= 120, H.Find("ItemIcon" + i).Info.Enabled);
		}
		Assert.False(H.Find("Btn_OK").isActive());
		int pick = Enumerable.Range(1, 4).First(i => cost[i] <= 120);
		int item = H.Find("ItemIcon" + pick).Info.Cell;
		H.Click("ItemIcon" + pick);
		H.Click("Btn_OK");
		Assert.Equal(120 - cost[pick], Human.MPower);
		Assert.Equal(item, Human.item[0]);
		Assert.Equal(2 * cost[pick], (int)G.gi.itemCost[item]);
		Assert.True(H.Find("Item1").Info.Visible);
		Assert.Equal(item, H.Find("Item1").Info.Cell);
	}

	[Fact]
	public void CharmAndFeather()
	{
		StartWithItems(9, 5);	// the charm for 5, the feather
		WaitFor(HumanMayRoll, 60f);
		Human.X = 13; Human.Y = 4;	// on 2
		H.Click("Item1");
		Assert.Equal(new[] { 5, 0, 0, 0 }, Human.item);
		Assert.False(H.Find("Item2").Info.Visible);
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(6, CellOf(Human));	// 47, 48, 5, 4, 6
		H.Click("Btn_NO");

		WaitFor(HumanMayRoll, 60f);
		H.Click("Item1");
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(0, CellOf(Human));	// home
		Assert.Contains(H.Texts(), t => t.EndsWith("さらにパワーを使いますか？"));
	}

	[Fact]
	public void ComputerUsesItsOwnCharmForTheItemAhead()
	{
		StartFreeGame(4, 1, 2, 3);
		WaitFor(HumanMayRoll, 60f);
		Human.item[0] = 5;	// the human's feather must stay his
		PlayerInfo reimu = Entrant(1);
		reimu.X = 13; reimu.Y = 4;	// on 2: 47, 48, 5, 4, 6, 7, 44, 15, 16, 17, 14, 18 ahead
		reimu.item[0] = 16;	// the charm for 12
		((GM_GAMEBOARD)Mode).InstallItem(Area(18).mapx, Area(18).mapy, 1, false);
		Human.ReservedDice = 3;	// 40 -> 42 -> 43 -> 1
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_YSENODLG);
		H.Click("Btn_NO");
		WaitFor(() => G.gi.nowTurn == 2, 30f);
		Assert.Equal(18, CellOf(reimu));
		Assert.Equal(0, reimu.item[0]);
		Assert.Equal(new[] { 5, 0, 0, 0 }, Human.item);
	}

	// The human lays a trap on 47 with the item in slot 1, then walks from 2 over it.
	private void TrapAndWalk(int trap, int roll)
	{
		WaitFor(HumanMayRoll, 60f);
		Human.prevX = 12; Human.prevY = 4;
		Assert.Equal(trap, Human.item[0]);
		H.Click("Item1");
		Assert.Equal(trap, Area(47).item);
		Assert.NotNull(H.Find("ItemSpr1204"));
		Human.X = 13; Human.Y = 4;
		Human.ReservedDice = roll;
		Area(4).Owner = Human.ID;	// 4 steps end on an own plot: asked to upgrade
		H.Click("DiceBtn");
		WaitFor(() => Mode is GM_ROLLDICE == false);
	}

	[Fact]
	public void TrapsStopRestAndTakeADie()
	{
		StartWithItems(1, 3, 17);
		TrapAndWalk(1, 4);	// yin-yang orb: stops there, no buying
		WaitFor(() => G.gi.nowTurn == 1);
		Assert.Equal(47, CellOf(Human));
		Assert.Equal(0, Area(47).item);
		Assert.Equal(0, Area(47).Owner);

		TrapAndWalk(3, 4);	// sacred sake: the walk ends there, and so does the next turn
		WaitFor(() => G.gi.nowTurn == 5);
		Assert.Equal(47, CellOf(Human));
		Assert.Equal(1, Human.Rest);
		WaitFor(HumanMayRoll, 60f);
		Assert.Equal(12, G.gi.nowTurn);

		TrapAndWalk(17, 4);	// spiriting away: a die less
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(4, CellOf(Human));
		Assert.Equal(1, Human.DiceUseNum);
		H.Click("Btn_NO");
		WaitFor(HumanMayRoll, 60f);
		Human.X = 13; Human.Y = 4;	// on 2
		Human.ReservedDice = 4;
		H.Click("DiceBtn");
		Assert.Equal(1, ((GM_ROLLDICE)Mode).OwnerList.Cast<Sprite>().Count(d => d.Info.Visible));	// one die this time
		WaitFor(() => Mode is GM_ROLLDICE == false);
		WaitFor(() => G.gi.stat != eGameStatus.Progress);
		Assert.Equal(4, CellOf(Human));	// a reserved roll with one die too: 47, 48, 5, 4
	}

	[Fact]
	public void PebbleBreaksATrapAndAmuletSparesARent()
	{
		StartWithItems(3, 4, 2);
		TrapAndWalk(3, 4);
		WaitFor(() => Mode is GM_YSENODLG);
		Assert.Equal(0, Area(47).item);
		Assert.Equal(new[] { 2, 0, 0, 0 }, Human.item);
		Assert.Equal(0, Human.Rest);
		H.Click("Btn_NO");

		WaitFor(HumanMayRoll, 60f);
		Area(4).Owner = 2;
		Human.X = 13; Human.Y = 4;
		Human.ReservedDice = 4;
		int power = Human.MPower, owner = Entrant(1).MPower;	// Sanae owns 4
		H.Click("DiceBtn");
		WaitFor(() => G.gi.nowTurn % 4 == 1);
		Assert.Equal(4, CellOf(Human));
		Assert.Equal(power, Human.MPower);
		Assert.Equal(0, Human.item[0]);
		Assert.Equal(owner, Entrant(1).MPower);
	}

	[Fact]
	public void DebugModeKeys()
	{
		string marker = "yuriyurarararayuruyuridaijiken.txt";
		File.WriteAllText(marker, "");
		try
		{
			ToTitle();
			Assert.False(G.Achieve[5]);
			H.Key("F12");
			Assert.True(G.Achieve[4] && G.Achieve[5] && G.Achieve[6] && G.Achieve[7]);
			H.Click("FreeGame");
			for (int i = 0; i < 4; i++) H.Click("Btn_SEL");
			H.Click("Btn_Start");
			WaitFor(() => Mode is GM_GAMEBOARD && G.gi.stat == eGameStatus.WaitCommand && Entrant(G.gi.nowTurn % 4).User == 0, 60f);
			PlayerInfo human = Entrant(G.gi.nowTurn % 4);
			H.Key("F1");
			Assert.Equal(1, human.item[0]);
			H.Key("6");
			human.X = 13; human.Y = 4;
			H.Click("DiceBtn");
			WaitFor(() => Mode is GM_ROLLDICE == false);
			WaitFor(() => G.gi.stat != eGameStatus.Progress);
			Assert.Equal(7, CellOf(human));	// 47, 48, 5, 4, 6, 7
		}
		finally { File.Delete(marker); }
	}
}
