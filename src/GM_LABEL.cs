/*
 * Plays a banner lasting one and a half seconds. setLabel picks the win, lose or player sprite and
 * its sound; OnUpdate then fades it in over 0.5 s while sliding it from its layout X to the screen
 * centre, holds it and plays the sound once, fades it out while X shrinks toward 0, and removes
 * the mode.
 */
using UnityEngine;

public class GM_LABEL : GameMode {
	private Sprite DispSpr;
	private float sTime;
	private int cx, c0;
	private string seFile;
	private bool bse = true;
	public GM_LABEL() {
		UID = 16.0f;
	}
	public override void OnStart() {
		sTime = Time.time;
	}
	public override void OnUpdate() {
		if (DispSpr == null) return;
		float ev = Time.time;
		if ((ev-sTime) < 0.5f) {
			DispSpr.Info.Alpha = (ev-sTime)*2.0f;
			// At 0.25 s alpha is 0.5, so X lies halfway between c0 and cx.
			DispSpr.Info.X = (int)((cx-c0)*DispSpr.Info.Alpha + c0);
		} else if (((ev-sTime) >= 0.5f) && ((ev-sTime) < 1.0f)) {
			DispSpr.Info.Alpha = 1.0f;
			DispSpr.Info.X = cx;
			if (bse) {
				gameMgr.PlaySe(seFile, false);
				bse = false;
			}
		} else if (((ev-sTime) >= 1.0f) && ((ev-sTime) < 1.5f)) {
			DispSpr.Info.Alpha = (1.5f-(ev-sTime))*2.0f;
			DispSpr.Info.X = (int)(cx*DispSpr.Info.Alpha);
		} else {
			RemoveMode();
		}
	}
	public void setLabel(int n) {
		if (n == 0) {
			DispSpr = getSpr("WinLbl");
			c0 = DispSpr.Info.X;
			cx = (gameMgr.idWidth-DispSpr.Info.Width)/2;
			seFile = "se097";
			DispSpr.Info.Visible = true;
		} else if (n == 1) {
			DispSpr = getSpr("LoseLbl");
			c0 = DispSpr.Info.X;
			cx = (gameMgr.idWidth-DispSpr.Info.Width)/2;
			seFile = "se096";
			DispSpr.Info.Visible = true;
		} else if (n == 2) {
			DispSpr = getSpr("PlyrLbl");
			c0 = DispSpr.Info.X;
			cx = (gameMgr.idWidth-DispSpr.Info.Width)/2;
			seFile = "se095";
			DispSpr.Info.Visible = true;
		}
	}
}
