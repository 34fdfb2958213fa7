/*
 * Offers four randomly drawn items for purchase. OnStart draws them and fills in their icons, text
 * cells and costs; setMPower then disables the ones costing more than the given power; hovering
 * shows a cursor over affordable ones, and a click selects one. Btn_OK hands the chosen item id
 * back through gameMgr.returnValue, while Btn_Exit returns 0.
 */
using UnityEngine;
using System.Collections;
public class GM_KORIN : GameMode {
	private int MPower;
	/// <summary>
	/// One-based slot of the selected item, from 1 to 4; -1 until a click.
	/// </summary>
	private int selindex = -1;
	private int[] itemList = new int[4];
	/// <summary>
	/// Maps an item id to the cell of its description sprite; ids 6 to 16 share cell 5, and index 0
	/// stays unset since id 0 is never drawn.
	/// </summary>
	private int[] itemText = new int[18];
	public GM_KORIN() {
		UID = 18.0f;
	}
	public override void OnStart() {
		ArrayList al = new ArrayList();
		for (int i = 0; i < 18; i++) al.Add(i);
		for (int i = 0; i < 4; i++) {
			// Draws without repeats from ids 1 to 17, because Random.Range excludes its upper
			// bound and the draw starts at index 1, so a returned 0 can only come from Exit.
			int n = Random.Range(1, al.Count);
			itemList[i] = (int)al[n];
			al.RemoveAt(n);
			Debug.Log("ItemSet:" + itemList[i]);
		}
		itemText[1] = 0; itemText[2] = 1; itemText[3] = 2; itemText[4] = 3; itemText[5] = 4; itemText[6] = 5;
		itemText[7] = 5; itemText[8] = 5; itemText[9] = 5; itemText[10] = 5; itemText[11] = 5; itemText[12] = 5;
		itemText[13] = 5; itemText[14] = 5; itemText[15] = 5; itemText[16] = 5; itemText[17] = 6;
		getSpr("ItemIcon1").Info.Cell = itemList[0];
		getSpr("ItemIcon2").Info.Cell = itemList[1];
		getSpr("ItemIcon3").Info.Cell = itemList[2];
		getSpr("ItemIcon4").Info.Cell = itemList[3];
		getSpr("ItemText1").Info.Cell = itemText[itemList[0]];
		getSpr("ItemText2").Info.Cell = itemText[itemList[1]];
		getSpr("ItemText3").Info.Cell = itemText[itemList[2]];
		getSpr("ItemText4").Info.Cell = itemText[itemList[3]];
		getSpr("ItemCost1").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[itemList[0]].ToString();
		getSpr("ItemCost2").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[itemList[1]].ToString();
		getSpr("ItemCost3").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[itemList[2]].ToString();
		getSpr("ItemCost4").Info.Text = ((TOHOPOLY)gameMgr).gi.itemCost[itemList[3]].ToString();
		getSpr("ItemCost1").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		getSpr("ItemCost2").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		getSpr("ItemCost3").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		getSpr("ItemCost4").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		getSpr("ItemIcon1").OnMouseHover = ItemOnHover;
		getSpr("ItemIcon2").OnMouseHover = ItemOnHover;
		getSpr("ItemIcon3").OnMouseHover = ItemOnHover;
		getSpr("ItemIcon4").OnMouseHover = ItemOnHover;
		getSpr("ItemText1").OnMouseHover = ItemOnHover;
		getSpr("ItemText2").OnMouseHover = ItemOnHover;
		getSpr("ItemText3").OnMouseHover = ItemOnHover;
		getSpr("ItemText4").OnMouseHover = ItemOnHover;
		// OK stays disabled until a slot is clicked, so selindex is at least 1 whenever OK reads
		// it.
		getSpr("Btn_OK").setEnabled(false);
	}
	public override void OnUpdate() {
	}
	public override void OnLClick(System.Object obj) {
		Sprite s = (Sprite)obj;
		Debug.Log(s.Info.Name);
		switch (s.Info.Name) {
		case "Btn_OK": {
			gameMgr.returnValue.Value = itemList[selindex-1];
			RemoveMode();
			break;
		}
		case "Btn_Exit": {
			gameMgr.returnValue.Value = 0;
			RemoveMode();
			break;
		}
		}
		if (s.Info.Name.IndexOf("Item") == 0) {
			// The characters after the eighth give the slot, e.g. "ItemIcon3" and "ItemText3" both
			// yield 3.
			int n = int.Parse(s.Info.Name.Substring(8));
			getSpr("SelectCursor").Info.Visible = true;
			getSpr("SelectCursor").Info.X     = getSpr("ItemIcon"+n).Info.X;
			getSpr("SelectCursor").Info.Y     = getSpr("ItemIcon"+n).Info.Y;
			selindex = n;
			getSpr("Btn_OK").setEnabled(true);
		}
	}
	public bool ItemOnHover(System.Object obj) {
		Sprite s = (Sprite)obj;
		int n = int.Parse(s.Info.Name.Substring(8));
		ArrayList uti = ((TOHOPOLY)gameMgr).gi.itemCost;
		if (MPower >= (int)uti[itemList[n-1]]) {
			getSpr("ItemCursor").Info.Visible = true;
			getSpr("ItemCursor").Info.X       = getSpr("ItemIcon"+n).Info.X;
			getSpr("ItemCursor").Info.Y       = getSpr("ItemIcon"+n).Info.Y;
		}
		return true;
	}
	public void setMPower(int mp) {
		this.MPower = mp;
		getSpr("Power").Info.Text = MPower.ToString();
		getSpr("Power").Info.FontHeight = eFONTSIZE.FS_NORMAL;
		for (int i = 0; i < 4; i++) {
			string sitem = ((TOHOPOLY)gameMgr).gi.itemCost[itemList[i]].ToString();
			// The comparison is strict: an item costing exactly mp stays enabled, matching the >=
			// test in ItemOnHover.
			if (int.Parse(sitem) > mp) {
				Debug.Log("Item:"+itemList[i]+"cost="+sitem);
				getSpr("ItemIcon"+(i+1)).setEnabled(false);
				getSpr("ItemText"+(i+1)).setEnabled(false);
			}
		}
	}
}
