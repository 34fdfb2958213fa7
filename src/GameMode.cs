/*
 * Base class for one screen or dialog. GameManager calls Init when the mode becomes current, then
 * Update each frame and the input handlers from its InputManager. Init resets OwnerList and
 * CtrlList, builds the sprites from sprDefFile and then runs OnStart. By default, handlers forward
 * events to the sprite's own delegates or to active Ctrl objects. It also keeps time-keyed
 * one-shot callbacks and a linear fade whose alpha goes to GameManager.setAlpha.
 */
using UnityEngine;
using System.Collections;

public class GameMode {

	/// <summary>
	/// Written into the Affiliation of each owned sprite so GameManager can find this mode's
	/// sprites. It starts at -1.
	/// </summary>
	public float UID;
	public string ModeName;
	
	public delegate void trig(object obj);
	
	public int ZOrder;
	
	protected float startTime;
	protected float modeAlpha;
	
	protected bool bFading;
	protected float AlphaStartTime;
	protected float AlphaSpan;
	protected float fromAlpha;
	protected float toAlpha;
	
	public GameManager gameMgr;
	
	public TextAsset sprDefFile;
	
	/// <summary>
	/// The mode RemoveMode returns to. MAX_GM means there is none.
	/// </summary>
	public eGAMEMODE parentMode;
	
	public int DynSprNo;
	
	/// <summary>
	/// Maps a time in seconds since Init to the callbacks to run once that time has passed.
	/// </summary>
	private Hashtable trigTable = new Hashtable();
	
	public ArrayList OwnerList = new ArrayList();
	public ArrayList CtrlList = new ArrayList();
	

	public GameMode() {
		UID = -1f;
		ZOrder = 0;
		parentMode = eGAMEMODE.MAX_GM;
		Debug.Log ("GameMode Create");
	}
	
	public Sprite getSpr(string key) {
		return gameMgr.getSpr(key);
	}
	
	void Start () {
		Debug.Log ("GameMode Start");
	}
	
	/// <summary>
	/// startTime restarts the trigger clock, but trigTable keeps its entries. Controls registered
	/// before this call are lost when CtrlList is replaced.
	/// </summary>
	public virtual void Init() {
		Debug.Log ("GameMode Init");
		modeAlpha = 1;
		
		bFading = false;
		startTime = Time.time;
		OwnerList = new ArrayList();
		CtrlList = new ArrayList();
		
		gameMgr.makeSpritefromXML(sprDefFile, ModeName);
		
		OnStart();
	}
	
	public void Update() {
		OnUpdate();
		TriggerEvent();
		
		if (bFading) {
			// For example, fading from 1 to 0 over 2 s gives rate 0.25 and alpha 0.75 at 0.5 s.
			float rate = (Time.time - AlphaStartTime) / AlphaSpan;
			if (rate >= 1) {
				modeAlpha = toAlpha;
				OnFade();
				bFading = false;
			}
			else {
				modeAlpha = (toAlpha - fromAlpha) * rate + fromAlpha;
			}
			gameMgr.setAlpha(modeAlpha);
		}
	}
	
	private void TriggerEvent()
	{
		// Keys that have fired are removed after the loop, because a Hashtable cannot change while
		// its keys are being enumerated.
		ArrayList deleteList = new ArrayList();
		foreach (float trigtime in trigTable.Keys) {
			if(trigtime < (Time.time - startTime)){
				ArrayList arrayFunc =  trigTable[trigtime] as ArrayList;
				foreach (GameMode.trig func in arrayFunc) {
					// Each callback gets its time cut to an int, so 2.5 is passed as 2.
					func((int)trigtime);
				}
				//トリガは1度だけにします
				if(trigtime >= 0){
					deleteList.Add(trigtime);
				}
			}
		}
		//数値をもれなく削除
		foreach (float time in deleteList) {
			trigTable.Remove(time);
		}
	}
	
	/// <summary>
	/// toA is on a 0-255 scale and the fade starts from the current alpha, so Fade(128, 2) goes
	/// from 1 to about 0.5 over 2 s. A time of 0 becomes 1 s.
	/// </summary>
	public void Fade(int toA, float time) {
		bFading = true;
		toAlpha = (float)toA/255f;
		fromAlpha = modeAlpha;
		AlphaStartTime = Time.time;
		AlphaSpan = time;
		if (AlphaSpan == 0) { AlphaSpan = 1; }
	}
	
	/// <summary>
	/// Several callbacks can share a time, and they run in the order they were added.
	/// </summary>
	public void addTrigList(float time, GameMode.trig func)
	{
		if (!trigTable.ContainsKey(time)) {
			trigTable.Add (time, new ArrayList());
		}
		ArrayList arrayFunc =  trigTable[time] as ArrayList;
		arrayFunc.Add(func);
	}
	
	public bool isTrigExist(GameMode.trig func)
	{
		foreach (ArrayList arrayFunc in trigTable.Values) {
			if (arrayFunc.Contains(func)) {
				return true;
			}
		}
		return false;
	}
	
	public void RegistCtrl(Ctrl ctrl) {
		ctrl.setSpr(gameMgr.SM.spr);
		ctrl.setSM(gameMgr.SM);
		CtrlList.Add(ctrl);
	}
	public void ChangeMode(eGAMEMODE gm) {
		gameMgr.ChangeMode(gm);
	}
	
	public void RemoveMode() {
		gameMgr.RemoveMode();
	}
	
	/// <summary>
	/// The value is stored before closing so the parent can read it in OnModeReturned.
	/// </summary>
	public void RemoveMode(int value) {
		gameMgr.returnValue.Value = value;
		gameMgr.RemoveMode();
	}

	public void OverlapMode(eGAMEMODE gm, bool bModal) {
		gameMgr.OverlapMode(gm, bModal);
	}

	public void OverlapMode(eGAMEMODE gm, int x, int y, bool bModal) {
		gameMgr.OverlapMode(gm, x, y, bModal);
	}

	public void setModeOrigin(int x, int y) {
		
		foreach (Sprite s in OwnerList) {
			// Only root sprites, those with an empty Parent, get the offset.
			if (s.Info.Parent == string.Empty) {
				s.Info.rx = x;
				s.Info.ry = y;
			}
		}
	}
	
	public void setAlphaAll(float a) {
		foreach(Sprite s in OwnerList) {
			s.Info.Alpha = a;
		}
	}
	
	public virtual void OnFade() {
		foreach (Ctrl ctrl in CtrlList) {
			if (ctrl.isActive()) {
				ctrl.OnFade();
			}
		}
	}
	
	public virtual void OnStart() {
		foreach (Ctrl ctrl in CtrlList) {
			if (ctrl.isActive()) {
				ctrl.OnStart();
			}	
		}
	}
	
	public virtual void OnUpdate() {
		foreach (Ctrl ctrl in CtrlList) {
			if (ctrl.isActive()) {
				ctrl.OnUpdate();
			}
		}
	}
	
	public virtual void OnLButtonDown(object obj) {
		Sprite spr = (Sprite)obj;
		// Null and inactive sprites are ignored, so a right-button event with nothing under the
		// cursor does nothing here.
		if ((spr != null) && (spr.isActive() == true) && (spr.OnLButtonDown != null)) {
			spr.OnLButtonDown(obj);
		}
	}
	
	public virtual void OnLButtonUp(object obj) {
		Sprite spr = (Sprite)obj;
		if ((spr != null) && (spr.isActive() == true) && (spr.OnLButtonUp != null)) {
			spr.OnLButtonUp(obj);
		}
	}
	
	public virtual void OnRButtonDown(object obj) {
		Sprite spr = (Sprite)obj;
		if ((spr != null) && (spr.isActive() == true) && (spr.OnRButtonDown != null)) {
			spr.OnRButtonDown(obj);
		}
	}
	
	public virtual void OnRButtonUp(object obj) {
		Sprite spr = (Sprite)obj;
		if ((spr != null) && (spr.isActive() == true) && (spr.OnRButtonUp != null)) {
			spr.OnRButtonUp(obj);
		}
	}
	
	public virtual void OnLClick(object obj) {
		Sprite spr = (Sprite)obj;
		if ((spr != null) && (spr.isActive() == true) && (spr.OnLClick != null)) {
			spr.OnLClick(obj);
		}
	}
	
	public virtual void OnRClick(object obj) {
		Sprite spr = (Sprite)obj;
		if ((spr != null) && (spr.isActive() == true) && (spr.OnRClick != null)) {
			spr.OnRClick(obj);
		}
	}
	
	public virtual void OnMouseMove(object obj) {
		// Goes to every active owned sprite that has a handler, not only the one under the cursor.
		// obj is the cursor in design coordinates.
		foreach (Sprite spr in OwnerList) {
			if ((spr.isActive() == true) && (spr.OnMouseMove != null)) {
				spr.OnMouseMove(obj);
			}
		}
	}
	
	public virtual void OnDrag(object obj) {
	}
	
	public virtual void OnDrop(object obj) {
	}
	
	public virtual void OnWheelUp(object obj) {
		foreach (Ctrl ctrl in CtrlList) {
			if (ctrl.isActive() == true) {
				ctrl.OnWheelUp(obj);
			}
		}
	}
	
	public virtual void OnWheelDown(object obj) {
		foreach (Ctrl ctrl in CtrlList) {
			if (ctrl.isActive() == true) {
				ctrl.OnWheelDown(obj);
			}
		}
	}
	
	public virtual void OnTouch(object obj) {
		foreach (Ctrl ctrl in CtrlList) {
			if (ctrl.isActive() == true) {
				ctrl.OnTouch(obj);
			}
		}
	}
	
	public virtual void OnModeReturned(object obj) {
	}
}
