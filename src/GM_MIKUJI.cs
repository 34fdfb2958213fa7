/*
 * Runs a fortune draw: the player drags the Tutu sprite to shake it and releases it to draw, or in
 * auto mode it jitters for one second and then draws by itself. Lottery picks the result cell and
 * shows a popup; OnUpdate then returns that cell through gameMgr.returnValue on the next mouse
 * release or, in auto mode, two seconds after the draw.
 */
using UnityEngine;
public class GM_MIKUJI : GameMode {
	private int MikujiMode;
	private bool bAuto;
	private bool bLot;
	private float _Start;
	private float _Start0;
	/// <summary>
	/// In the editor only, F1 to F6 fix the draw; -1 leaves it random.
	/// </summary>
	private int _Cheat = -1;
	public GM_MIKUJI() {
		 UID = 12.0f;
	}
	public override void OnStart() {
		getSpr("Tutu").OnMouseMove = TutuOnMouseMove;
		getSpr("Tutu").OnLButtonUp = TutuOnLButtonUp;
		getSpr("Tutu").updateChildPosition();
		_Start = Time.time;
		bAuto = false;
	}
	public override void OnUpdate() {
		float ev = Time.time;
		if (Application.isEditor) {
			if (Input.GetKeyDown(KeyCode.F1)) _Cheat = 1;
			if (Input.GetKeyDown(KeyCode.F2)) _Cheat = 2;
			if (Input.GetKeyDown(KeyCode.F3)) _Cheat = 3;
			if (Input.GetKeyDown(KeyCode.F4)) _Cheat = 4;
			if (Input.GetKeyDown(KeyCode.F5)) _Cheat = 5;
			if (Input.GetKeyDown(KeyCode.F6)) _Cheat = 6;
		}
		// Bou reaches Y 200 only in Lottery, so this waits until a draw has happened.
		if (getSpr("Bou").Info.Y == 200) {
			if (Input.GetMouseButtonUp(0) || (bAuto && (ev-_Start0) > 2.0f)) {
				gameMgr.returnValue.Value = getSpr("Moji").Info.Cell;
				RemoveMode();
			}
		}
		if (bAuto == true) {
			if ((ev-_Start) < 1.0f) {
				// In one frame out of ten, the sprite moves up to 5 pixels in each direction and
				// the shake sound plays.
				if (Random.Range(0, 10) == 0) {
					Sprite s;
					s = getSpr("Tutu");
					if (s != null) {
						int x = s.Info.X + Random.Range(-5, 6);
						int y = s.Info.Y + Random.Range(-5, 6);
						s.Info.X = x;
						s.Info.Y = y;
						s.updateChildPosition();
						gameMgr.PlaySe("SE010", false);
					}
				}
			} else {
				if (bLot == false) {
					bLot = true;
					Lottery();
				}
			}
		}
	}
	public bool TutuOnMouseMove(System.Object obj) {
		if (bAuto == true) return true;
		Sprite s;
		s = getSpr("Tutu");
		if (s.bDrag == true) {
			// Moves the sprite by the pointer's change since the last event, then stores the new
			// pointer position as the next reference.
			Vector3 v = (Vector3)obj - s.DragPos;
			int     x = s.Info.X + (int)v.x;
			int     y = s.Info.Y + (int)v.y;
			s.Info.X = x;
			s.Info.Y = y;
			s.DragPos = (Vector3)obj;
			s.updateChildPosition();
			if (Random.Range(0, 10) == 0) gameMgr.PlaySe("SE010", false);
		}
		return true;
	}
	public bool TutuOnLButtonUp(System.Object obj) {
		Lottery();
		return true;
	}
	private void Lottery() {
		// n falls in 0 to 5 for mode 0 and 6 to 11 otherwise; a cheat value of 1 to 6 gives 0 to 5
		// plus the offset.
		int n = Random.Range(0, 6)+MikujiMode;
		if (_Cheat > 0) n = _Cheat-1+MikujiMode;
		Sprite s;
		s = getSpr("Moji");
		s.Info.Cell = n;
		Debug.Log("n = "+n+" L: "+((TOHOPOLY)gameMgr).langMsg.Length);
		Debug.Log(((TOHOPOLY)gameMgr).langMsg[n+1].Japanese);
		s = getSpr("Bou");
		s.Info.X = -64;
		s.Info.Y = 200;
		s.updateChildPosition();
		getSpr("MjPopup").Info.Visible = true;
		getSpr("MjPopupMsg").Info.Visible = true;
		int i = (int)((TOHOPOLY)gameMgr).gi.mikujiCost[n];
		// The message shows 100 times the cost plus one, e.g. a stored cost of 2 gives 300.
		i++;
		string msg = string.Format(((TOHOPOLY)gameMgr).langMsg[n+1].Japanese, 100*i);
		getSpr("MjPopupMsg").Info.Text = msg;
		getSpr("MjPopupMsg").Info.FontHeight = eFONTSIZE.FS_LARGE;
		_Start0 = Time.time;
		Debug.Log("Lottery END");
	}
	public void setMikujiMode(int n) {
		bLot = false;
		if (n == 0) {
			MikujiMode = 0;
		} else {
			MikujiMode = 6;
		}
	}
	public void setAuto(bool tf) { bAuto = tf; }
}
