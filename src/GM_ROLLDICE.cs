/*
 * Rolls up to three dice on screen. setDiceNum launches each die at a random speed and direction;
 * OnUpdate moves the dice, bounces or stops dice that collide, and slows them every frame until
 * each settles on a face; ModeClose returns the total. setCheat can fix the faces to reach a
 * chosen total, but it reads MaxDice, so setDiceNum must run first.
 */
using UnityEngine;
using System.Collections;

public class GM_ROLLDICE : GameMode {
	private int MaxDice = 2;
	/// <summary>
	/// Velocity of each die; x moves the sprite horizontally and z moves it vertically.
	/// </summary>
	private Vector3[] v = new Vector3[3];
	/// <summary>
	/// Each die's hit box relative to its sprite position: a 40 by 40 square inset by 20 pixels.
	/// </summary>
	private Rect[] r = new Rect[3];
	private float COF = 0.75f;
	private int Result = -1;
	private int[] CheatDice = new int[3];
	private struct stDice {
		public int d1, d2, d3;
	}
	public GM_ROLLDICE() {
		UID = 4.0f;
	}
	public override void OnStart() {
		CheatDice[0] = -1;
		CheatDice[1] = -1;
		CheatDice[2] = -1;
	}
	bool isOverlapRect(Rect r1, Rect r2) {
		// Each product is negative only when the intervals overlap, e.g. x ranges 0 to 40 and 30
		// to 70 give (40-30)*(0-70) = -700; touching edges give 0 and do not count.
		float cX = (r1.xMax - r2.xMin) * (r1.xMin - r2.xMax);
		float cY = (r1.yMin - r2.yMax) * (r1.yMax - r2.yMin);
		return (cX < 0) & (cY < 0);
	}
	int getCollisionOther(int n, Rect rct) {
		for (int i = 0; i < MaxDice; i++) {
			if (i == n) continue;
			Rect d = new Rect(r[i].xMin+getSpr("Dice"+(i+1)).Info.X, r[i].yMin+getSpr("Dice"+(i+1)).Info.Y, r[i].width, r[i].height);
			if (isOverlapRect(rct, d)) return i;
		}
		return -1;
	}
	void UpdateDicePos(int n) {
		getSpr("Dice"+(n+1)).Info.X += (int)v[n].x;
		getSpr("Dice"+(n+1)).Info.Y += (int)v[n].z;
		if (v[n] != Vector3.zero) {
			getSpr("Dice"+(n+1)).Info.Cell = Random.Range(6, 12);
		}
	}
	public override void OnUpdate() {
		int n = 0;
		for (int i = 0; i < MaxDice; i++) {
			// A die with speed under 1 counts as stopped; its final face is picked once, while it
			// still shows a tumbling face (cells 6 to 11), also when a collision stopped it dead.
			if (v[i].magnitude < 1) {
				n++;
				if (getSpr("Dice"+(i+1)).Info.Cell >= 6) {
					v[i] = Vector3.zero;
					if (CheatDice[i] < 0) {
						getSpr("Dice"+(i+1)).Info.Cell = Random.Range(0, 6);
					} else {
						getSpr("Dice"+(i+1)).Info.Cell = CheatDice[i];
					}
				}
			} else {
				int x = getSpr("Dice"+(i+1)).Info.X + (int)v[i].x;
				int y = getSpr("Dice"+(i+1)).Info.Y + (int)v[i].z;
				int nCol = getCollisionOther(i, new Rect(x+20, y+20, 40, 40));
				if (nCol >= 0) {
					Debug.Log("Collisioned!!!!!!!!!");
					// Fast collisions swap velocities, each gaining 10 units along its direction;
					// slow ones stop both dice, on their fixed faces when the roll is fixed.
					if (v[i].magnitude > 10) {
						Vector3 tmp = v[i];
						v[i] = v[nCol] + v[nCol].normalized * 10;
						v[nCol] = tmp + tmp.normalized * 10;
					} else {
						v[i] = Vector3.zero;
						getSpr("Dice"+(i+1)).Info.Cell = CheatDice[i] < 0 ? Random.Range(0, 6) : CheatDice[i];
						v[nCol] = Vector3.zero;
						getSpr("Dice"+(nCol+1)).Info.Cell = CheatDice[nCol] < 0 ? Random.Range(0, 6) : CheatDice[nCol];
					}
				}
				// Friction: a launch speed of 100 to 149, if no collision changes it, falls under
				// 1 after 17 or 18 frames.
				v[i] = COF * v[i];
			}
			UpdateDicePos(i);
		}
		if (n == MaxDice) {
			// Schedules ModeClose only once, with a delay of 2.0, after every die has stopped.
			if (isTrigExist(new trig(ModeClose)) == false) {
				addTrigList(2.0f, new trig(ModeClose));
			}
		}
	}
	void ModeClose(System.Object obj) {
		gameMgr.returnValue.Value = 0;
		for (int i = 0; i < MaxDice; i++) {
			int n = getSpr("Dice"+(i+1)).Info.Cell;
			// Cells 0 to 5 are faces 1 to 6, so cells 2 and 4 give a total of 8.
			gameMgr.returnValue.Value += (n+1);
		}
		RemoveMode();
	}
	public void setDiceNum(int n) {
		MaxDice = n;
		for (int i = 0; i < MaxDice; i++) {
			float nx = (float)Random.Range(195, 240);
			// Rotates the right vector by 195 to 239 degrees about Y, then scales it to a speed of
			// 100 to 149.
			this.v[i]  = Quaternion.Euler(0, nx, 0) * Vector3.right;
			float ny = (float)Random.Range(100, 150);
			this.v[i].Normalize();
			this.v[i] *= ny;
			getSpr("Dice"+(i+1)).Info.Visible = true;
			getSpr("Dice"+(i+1)).setEnabled(true);
			this.r[i] = new Rect(20, 20, 40, 40);
		}
		gameMgr.PlaySe("se003", false);
	}
	public void setCheat(int n) {
		Result = n;
		ArrayList al = new ArrayList();
		if (n < 0) return;
		// A single die takes the total as its face directly; totals above 6 leave it random.
		if (MaxDice == 1 && n <= 6) CheatDice[0] = n - 1;
		if (MaxDice == 2) {
			// Lists every ordered face pair with the target total, e.g. 4 gives (1,3), (2,2) and
			// (3,1), and one is picked at random; if no pair can reach the total, the dice stay
			// random.
			for (int i = 1; i <= 6; i++) {
				for (int j = 1; j <= 6; j++) {
					if (i+j == n) {
						stDice ds = new stDice();
						ds.d1 = i;
						ds.d2 = j;
						ds.d3 = -1;
						al.Add(ds);
					}
				}
			}
		}
		if (MaxDice == 3) {
			for (int i = 1; i <= 6; i++) {
				for (int j = 1; j <= 6; j++) {
					for (int k = 1; k <= 6; k++) {
						if (i+j+k == n) {
							stDice ds = new stDice();
							ds.d1 = i;
							ds.d2 = j;
							ds.d3 = k;
							al.Add(ds);
						}
					}
				}
			}
		}
		if (al.Count > 0) {
			int n0 = Random.Range(0, al.Count);
			// d3 is -1 for two dice, so CheatDice[2] keeps its previous value.
			if (((stDice)al[n0]).d1 > 0) CheatDice[0] = ((stDice)al[n0]).d1 - 1; if (((stDice)al[n0]).d2 > 0) CheatDice[1] = ((stDice)al[n0]).d2 - 1; if (((stDice)al[n0]).d3 > 0) CheatDice[2] = ((stDice)al[n0]).d3 - 1;
		}
		Debug.Log("CD1 = "+CheatDice[0]);
		Debug.Log("CD2 = "+CheatDice[1]);
		Debug.Log("CD3 = "+CheatDice[2]);
	}
}
