/*
 * Shows a scrollable history from a list of strings by joining every entry from nowLine to the end
 * into one text sprite. setHistory must run before any scroll click, since the clicks read his.
 */
using UnityEngine;
using System;
using System.Collections;

public class GM_HISTORY : GameMode {
	private ArrayList his;
	private int nowLine;
	public GM_HISTORY() {
		UID = 20.0f;
	}
	public override void OnStart() {
		getSpr("HIS_TEXT").Info.FontHeight = eFONTSIZE.FS_LARGE;
	}
	public override void OnUpdate() {
	}
	public override void OnLClick(System.Object obj) {
		Sprite s = (Sprite)obj;
		Debug.Log(s.Info.Name);
		switch (s.Info.Name) {
		case "Btn_UP" : {
			nowLine--;
			if (nowLine < 0) nowLine = 0;
			UpdateHistory();
			break;
		}
		case "Btn_DOWN" : {
			nowLine++;
			if (nowLine >= his.Count) nowLine = Math.Max(0, his.Count-1);
			UpdateHistory();
			break;
		}
		case "Btn_BACK" : {
			RemoveMode();
			break;
		}
		}
	}
	public void setHistory(ArrayList al) {
		his = al;
		// Starts on the last four entries, e.g. 10 entries give nowLine 6.
		nowLine = Math.Max(0, al.Count-4);
		UpdateHistory();
	}
	private void UpdateHistory() {
		getSpr("HIS_TEXT").Info.Text = string.Empty;
		for (int i = nowLine; i < his.Count; i++) {
			getSpr("HIS_TEXT").Info.Text += (string)his[i];
		}
	}
}
