/*
 * Runs the game as a Unity component. Each frame it updates the current GameMode and turns mouse
 * state into events for that mode and for the sprite under the cursor. Drawing goes through the
 * shared GUISpriteManager in OnGUI. Modes live in modeTable, keyed by eGAMEMODE: ChangeMode
 * replaces the current mode and clears every sprite, OverlapMode stacks a mode above the current
 * one, and RemoveMode returns to its parent. Sprites are built from text or XML definitions, get a
 * Z offset from their mode's ZOrder, and are tracked both in SM and in the owning mode's
 * OwnerList. BGM and sound effects are loaded from Resources/Sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class GameManager : MonoBehaviour {
	
	public int idWidth;			// Manager側が想定している画面サイズX
	public int idHeight;		// Manager側が想定している画面サイズY
	public int scrWidth;		// 実際の画面サイズX
	public int scrHeight;		// 実際の画面サイズY
	
	public BGMInfo bgmInfo;
	
	public SysInfo sysInfo;
	
	public Font[] font;
	public bool	LoadGame;
	
	public Texture2D samp;		// Get Pixel Color Function' Sampling
	
	public eGAMEMODE initGAMEMODE;
	protected eGAMEMODE nowGAMEMODE;
	
	protected float nowWheel;
	public Vector3 nowCursor;
	
	public Sprite nowSprite;
	private Sprite prevSprite;
	private Vector3 prevCursor;
	
	private Sprite pressedSprite;
	
	private Vector3 pressedCursor;
	
	/// <summary>
	/// InputManager writes only indexes 0 to 2 (left, right and middle button) each frame, so the
	/// other two bits stay false.
	/// </summary>
	public BitArray MouseButtonStat = new BitArray(5);
	
	/// <summary>
	/// Holds the AudioSources made for BGM. PlayingBGM looks here first for a clip by object name,
	/// and StopBgm stops every entry and empties the list.
	/// </summary>
	public ArrayList bgmObj = new ArrayList();
	
	/// <summary>
	/// RemoveMode sets From and GameMode.RemoveMode(int) sets Value, and the parent mode can read
	/// both in OnModeReturned. From is MAX_GM until some mode has been removed.
	/// </summary>
	public ReturnValue returnValue;
	
	public SaveLoadManager saveloadMgr = new SaveLoadManager();
	
	public GUISpriteManager SM = new GUISpriteManager();
		
	/// <summary>
	/// Every lookup except the one in Update casts the entry and calls into it, so a mode that is
	/// not registered throws once it becomes current.
	/// </summary>
	protected Hashtable modeTable = new Hashtable();
	
	public ScriptCtrl scrCtrl = new ScriptCtrl();
	public string AddtionalMsg;
	
	public GameManager() {
	}
	
	/// <summary>
	/// Start sets these ratios to the actual screen size over the design size. For example, a
	/// 1280-pixel-wide screen with idWidth 640 gives rateW 2.
	/// </summary>
	public float rateW {
		get {
			return SM.rateW;
		}
	}
	
	public float rateH {
		get {
			return SM.rateH;
		}
	}
	
	/// <summary>
	/// Returns true in the Unity editor, or when a file with the fixed name below exists in the
	/// current working directory.
	/// </summary>
	public bool isDebugMode() {
		bool ret = false;
		
		if (Application.isEditor == true) {
			ret = true;
		}
		
		if (File.Exists("yuriyurarararayuruyuridaijiken.txt") == true) {
			ret = true;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Every key must be a string, because the foreach casts each one and throws on any other type.
	/// Both lists are replaced rather than appended to, and they hold each pair at matching indexes
	/// in the table's enumeration order.
	/// </summary>
	public void HashTableToArrayList(Hashtable ht, ref ArrayList hKey, ref ArrayList hVal) {
		hKey = new ArrayList();
		hVal = new ArrayList();
		foreach(string key in ht.Keys) {
			hKey.Add(key);
			hVal.Add(ht[key]);
		}
	}
	
	/// <summary>
	/// Builds a new table from parallel lists, so hVal must be at least as long as hKey. A repeated
	/// key keeps the last value paired with it.
	/// </summary>
	public void ArrayListToHashTable(ArrayList hKey, ArrayList hVal, ref Hashtable ht) {
		ht = new Hashtable();
		for(int i = 0; i < hKey.Count; i++) {
			ht[hKey[i]] = hVal[i];
		}
	}
	
	/// <summary>
	/// The stack is popped into the list top first, then pushed back from the list's end, so the
	/// stack ends up as it began. Index 0 of the list holds the former top.
	/// </summary>
	public void StackToArrayList(Stack st, ref ArrayList hVal) {
		hVal = new ArrayList();
		int n = st.Count;
		for(int i = 0; i < n; i++) {
			hVal.Add(st.Pop());
		}
		for(int i = hVal.Count - 1; i >= 0; i--) {
			st.Push(hVal[i]);
		}
	}
	
	/// <summary>
	/// Pushing from the list's end puts index 0 on top, so a list from StackToArrayList comes
	/// back as the stack it was taken from.
	/// </summary>
	public void ArrayListToStack(ArrayList hVal, ref Stack st) {
		st = new Stack();
		for(int i = hVal.Count - 1; i >= 0; i--) {
			st.Push(hVal[i]);
		}
	}
	
	public GameMode CurrentMode {
		get { return (GameMode)modeTable[nowGAMEMODE]; }
	}
	
	public GameMode GetMode(eGAMEMODE mode) {
		return (GameMode)modeTable[mode];
	}
	
	void Start () {
		Debug.Log ("GameManager.Start");
		ManagerOnStart();
		
		LoadGameData();
		
		// The initial mode's Init runs here and builds its sprites before the screen ratios, the
		// fonts, samp and scrCtrl.gameMgr are set below.
		nowGAMEMODE = initGAMEMODE;
		ChangeMode();
		scrCtrl.Init ();
		
		scrWidth = Screen.width;
		scrHeight = Screen.height;
		
		SM.rateW = (float)scrWidth / (float)idWidth;
		SM.rateH = (float)scrHeight / (float)idHeight;
		
		nowSprite = null;
		pressedSprite = null;
		
		LoadGame = false;

		SM.samp = this.samp;
		SM.font = this.font;
		
		scrCtrl.gameMgr = this;
		
		// MAX_GM means no mode has returned yet. It is the same marker GameMode uses for a mode
		// with no parent.
		returnValue.From = eGAMEMODE.MAX_GM;
		returnValue.sprName = string.Empty;
		
	}
	
	protected virtual void ManagerOnStart() {}
	
	protected virtual void LoadGameData() {}
	
	/// <summary>
	/// ModeName is the resource path after its last slash, so "Mode/Title" gives "Title". Init
	/// passes ModeName as the XML root element name, so the definition file's root must match it.
	/// </summary>
	protected void RegistMode(eGAMEMODE md, GameMode gm, string sprdef) {
		gm.sprDefFile = (TextAsset)Resources.Load(sprdef);
		gm.gameMgr = this;
		modeTable[md] = gm;
		gm.ModeName = sprdef.Substring(sprdef.LastIndexOf("/") + 1);
	}
	
	/// <summary>
	/// The mode's Update runs before InputManager, so during it nowCursor and nowSprite still hold
	/// last frame's values.
	/// </summary>
	void Update () {
		if (modeTable[nowGAMEMODE] != null) {
			((GameMode)modeTable[nowGAMEMODE]).Update();
		}
		InputManager();
	}
	
	void OnGUI() {
		SM.DoGUI();
	}
	
	/// <summary>
	/// Re-initialises the current mode without clearing SM. Start uses this for the first mode.
	/// </summary>
	public void ChangeMode() {
		((GameMode)modeTable[nowGAMEMODE]).Init ();
	}
	
	/// <summary>
	/// Replaces the current mode instead of stacking on it: all sprites of every mode are dropped
	/// from SM before the new mode's Init rebuilds its own.
	/// </summary>
	public void ChangeMode(eGAMEMODE gm) {
		
		SM.spr.Clear();
		SM.sprOrder.Clear();
		
		nowGAMEMODE = gm;
		((GameMode)modeTable[nowGAMEMODE]).Init();
	}
	
	/// <summary>
	/// The overlay's Init has already created its sprites when setModeOrigin moves its root sprites
	/// to x, y.
	/// </summary>
	public float OverlapMode(eGAMEMODE gm, int x, int y, bool isModal) {
		float ret = OverlapMode (gm, isModal);
		
		((GameMode)modeTable[nowGAMEMODE]).setModeOrigin(x, y);
		
		return ret;
	}
	
	/// <summary>
	/// ZOrder is set before the switch and Init, so preCreateSprite already sees the higher level
	/// while the overlay's sprites are built. For example, a base mode at 0 and an overlay at 1
	/// give Z offsets of 0 and 10000. The covered mode's sprites are disabled, not deleted, so
	/// RemoveMode can re-enable them.
	/// </summary>
	public float OverlapMode(eGAMEMODE gm, bool isModal) {
		
		int nowZorder = ((GameMode)modeTable[nowGAMEMODE]).ZOrder;
		((GameMode)modeTable[gm]).ZOrder = nowZorder + 1;
		
		foreach (Sprite s in SM.spr.Values) {
			if (s.Info.Affiliation == ((GameMode)modeTable[nowGAMEMODE]).UID) {
				s.Info.Enabled = false;
			}
		}
		
		((GameMode)modeTable[gm]).parentMode = nowGAMEMODE;
		nowGAMEMODE = gm;
		((GameMode)modeTable[nowGAMEMODE]).Init();
		return ((GameMode)modeTable[nowGAMEMODE]).UID;
	}
	
	/// <summary>
	/// Does nothing when the current mode has no parent (parentMode is MAX_GM). Otherwise it
	/// deletes the closing mode's sprites by UID and makes the parent current. It then re-enables
	/// the parent's sprites and calls the parent's OnModeReturned.
	/// </summary>
	public void RemoveMode() {
		if (((GameMode)modeTable[nowGAMEMODE]).parentMode != eGAMEMODE.MAX_GM) {
			returnValue.From = nowGAMEMODE;
			
			SM.DeleteByUID(((GameMode)modeTable[nowGAMEMODE]).UID);
			
			nowGAMEMODE = ((GameMode)modeTable[nowGAMEMODE]).parentMode;
			
			foreach (Sprite s in SM.spr.Values) {
				if (s.Info.Affiliation == ((GameMode)modeTable[nowGAMEMODE]).UID) {
					s.setEnabled(true);
				}
			}
			
			Debug.Log ("Calling... OnModeReturned " + nowGAMEMODE);
			((GameMode)modeTable[nowGAMEMODE]).OnModeReturned(null);
		}
	}
	
	/// <summary>
	/// id is a mode UID as returned by OverlapMode. Only that mode's sprites are removed; the
	/// current mode stays as it is.
	/// </summary>
	public void ClearOverLapped(float id) {
		SM.DeleteByUID(id);
	}
	
	public Sprite getSpr(string key) {
		// ほぼデバッグ用。Spriteを直接取得します。GameMode経由で取得すること推奨。
		return (Sprite)SM.spr[key];
	}
	
	public void ReloadTexture(string sprname, string filename) {
		SM.texCtrl.Reload(sprname, filename);
	}
	
	/// <summary>
	/// Divides by the ratios to turn screen pixels into design coordinates. For example, x 640 at
	/// rateW 2 gives 320.
	/// </summary>
	public Vector3 ScrXY_IdXY(Vector3 p) {
		return new Vector3 (p.x / rateW, p.y / rateH, p.z);
	}
	
	public void InputManager() {
		prevCursor = nowCursor;
		nowCursor = Input.mousePosition;
		// Input.mousePosition has its origin at the bottom left. Flipping y gives a top-left
		// origin in screen pixels, which is what GetTopSprite receives.
		nowCursor.y = scrHeight - nowCursor.y;
		nowWheel = Input.GetAxis("Mouse ScrollWheel");
		
		// Keeping last frame's sprite lets the hover and leave handlers fire once on each change
		// instead of every frame.
		prevSprite = nowSprite;
		nowSprite = SM.GetTopSprite(nowCursor);
		
		MouseButtonStat[0] = Input.GetMouseButton(0);
		MouseButtonStat[1] = Input.GetMouseButton(1);
		MouseButtonStat[2] = Input.GetMouseButton(2);
		
		// OnMouseMove gets design coordinates, not the screen pixels kept in nowCursor.
		if (prevCursor != nowCursor) {
			((GameMode)modeTable[nowGAMEMODE]).OnMouseMove(ScrXY_IdXY(nowCursor));
		}
		
		if (prevSprite != nowSprite) {
			if (prevSprite != null) {
				if (prevSprite.OnMouseOut != null ) { prevSprite.OnMouseOut(prevSprite); }
				
				// A sprite the cursor has left goes back to DOWN if toggled, otherwise to NORMAL.
				// This undoes the HOVERED state set below.
				if (prevSprite.Info.Toggled)
				{
					prevSprite.Info.ButtonStat = eButtonState.DOWN;
				}
				else
				{
					prevSprite.Info.ButtonStat = eButtonState.NORMAL;
				}
			}
			if (nowSprite != null) {
				if (nowSprite.OnMouseHover != null ) { nowSprite.OnMouseHover(nowSprite); }
			}
		}
		
		if (nowSprite != null) {
			SM.DebugLine = "SprNum = " + SM.spr.Count + " NowSpr = " + nowSprite.Info.Name + "TexNum = " + SM.texCtrl.texlist.Count + " " + AddtionalMsg;
		}
		
		// This runs after the leave handling, so a button under the cursor shows HOVERED unless a
		// press below turns it DOWN in the same frame.
		if (nowSprite != null && nowSprite.Info.Type == eSpriteType.ST_BUTTON)
		{
			nowSprite.Info.ButtonStat = eButtonState.HOVERED;
		}
		
		// A left press counts only over a sprite. Remembering that sprite lets a release over the
		// same sprite count as a click.
		if (Input.GetMouseButtonDown(0) && nowSprite != null) {	// LEFT Click
			((GameMode)modeTable[nowGAMEMODE]).OnLButtonDown(nowSprite);
			pressedSprite = nowSprite;
			
			nowSprite.bDrag = true;
			nowSprite.DragPos = ScrXY_IdXY(nowCursor);
			
			if (nowSprite.Info.Type == eSpriteType.ST_BUTTON) {
				nowSprite.Info.ButtonStat = eButtonState.DOWN;
			}
		}
		
		// A release over a different sprite still sends OnLButtonUp but no OnLClick. This block
		// runs only while a sprite is under the cursor.
		if (Input.GetMouseButtonUp(0) && nowSprite != null) {
			((GameMode)modeTable[nowGAMEMODE]).OnLButtonUp(nowSprite);
			if (pressedSprite == nowSprite) { ((GameMode)modeTable[nowGAMEMODE]).OnLClick(nowSprite); }
			
			SM.resetDrag();
			pressedSprite = null;
			
			if (nowSprite.Info.Type == eSpriteType.ST_BUTTON)
			{
				nowSprite.Info.ButtonStat = eButtonState.NORMAL;
			}
		}
		
		// Unlike the left button, right-button events fire even with no sprite under the cursor
		// and pass null. The GameMode handlers check for null.
		if (Input.GetMouseButtonDown(1)) {		// RIGHT Click
			((GameMode)modeTable[nowGAMEMODE]).OnRButtonDown(nowSprite);
			pressedSprite = nowSprite;
		}
		
		if (Input.GetMouseButtonUp(1)) {
			((GameMode)modeTable[nowGAMEMODE]).OnRButtonUp(nowSprite);
			if (pressedSprite == nowSprite) { ((GameMode)modeTable[nowGAMEMODE]).OnRClick(nowSprite); }
			pressedSprite = null;
		}
		
		// GetAxis returns 0 while the wheel is still, so at most one wheel event fires per frame.
		if (nowWheel < 0) {
			((GameMode)modeTable[nowGAMEMODE]).OnWheelDown(nowSprite);
	    }
		
		if (nowWheel > 0) {
			((GameMode)modeTable[nowGAMEMODE]).OnWheelUp(nowSprite);
	    }
	}
	/// <summary>
	/// Only lines starting with '#' count. Each is split on single spaces and the value taken from
	/// the third field, so "#X = 40" sets X to 40. Unknown keys are ignored, but a missing third
	/// field or a non-number where one is needed throws. Each #NAME closes the sprite built so far
	/// and the last one is closed at the end, so two #NAME blocks make two sprites.
	/// </summary>
	public void makeSprite(TextAsset defFile) {

		SpriteInfo cSpr = new SpriteInfo();
		Sprite sp = new Sprite();
		cSpr.Clear();
		
		StringReader sr = new StringReader(defFile.text);
		string	readstr;
		bool    dirty = false;
		
		while ((readstr = sr.ReadLine()) != null) {
			if (readstr.Length == 0) continue;
			
			if (readstr[0] != '#') continue;
			
			string[] desc = readstr.Split(' ');
			
			switch (desc[0].ToUpper()) {
			case "#NAME":
				// dirty becomes true once any field has been read, so the first #NAME does not
				// emit an empty sprite.
				if (dirty) {
					sp.Info = cSpr;
					createNewSprite(sp);
					cSpr = new SpriteInfo();
					cSpr.Clear();
					sp = new Sprite();
				}
				cSpr.Name = desc[2].ToUpper();
				dirty = true;
				break;
			case "#FILE":
				// The file name is upper-cased before it goes to the texture cache.
				cSpr.File = desc[2].ToUpper();
				sp.Texture = SM.texCtrl.Add(cSpr.File);
				dirty = true;
				break;
			case "#TYPE":
				// An unrecognised type word leaves Type as Clear set it.
				if (desc[2].ToUpper() == "PLANE") { cSpr.Type = eSpriteType.ST_PLANE; }
				if (desc[2].ToUpper() == "BUTTON") { cSpr.Type = eSpriteType.ST_BUTTON; }
				if (desc[2].ToUpper() == "TEXT") { cSpr.Type = eSpriteType.ST_TEXT; }
				dirty = true;
				break;
			case "#X":
				dirty = true;
				cSpr.X = int.Parse(desc[2]);
				break;
			case "#Y":
				cSpr.Y = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#U":
				dirty = true;
				cSpr.U = int.Parse(desc[2]);
				break;
			case "#V":
				cSpr.V = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#UW":
				cSpr.UW = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#VH":
				cSpr.VH = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#WIDTH":
				cSpr.Width = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#HEIGHT":
				cSpr.Height = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#COL":
				cSpr.Col = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#CELL":
				cSpr.Cell = int.Parse(desc[2]);
				dirty = true;
				break;
			case "#VISIBLE":
				if (desc[2].ToUpper() == "FALSE") { cSpr.Visible = false; }
				if (desc[2].ToUpper() == "TRUE") { cSpr.Visible = true; }
				dirty = true;
				break;
			}
		}
		
		sp.Info = cSpr;
		if (dirty) {
			createNewSprite(sp);
		}
		
	}
	
	/// <summary>
	/// Adds 10000 per ZOrder level of the current mode, so Z 5 in a mode at level 2 becomes 20005.
	/// A Parent of "#CENTER" centres the sprite on the design screen: width 200 with idWidth 640
	/// gives X 220. The marker is then cleared so it is not looked up as a parent. si is changed in
	/// place.
	/// </summary>
	public Sprite preCreateSprite(SpriteInfo si) {
		si.Z = si.Z + ((GameMode)modeTable[nowGAMEMODE]).ZOrder * 10000;
		if (si.Parent == "#CENTER") {
			si.X = (idWidth - si.Width)/2;
			si.Y = (idHeight - si.Height)/2;
			si.Parent = string.Empty;
		}
		Sprite sp = new Sprite();
		sp.Texture = SM.texCtrl.Add(si.File);
		sp.Info = si;
		
		return sp;
	}
	
	public ArrayList makeSpritefromXML(TextAsset defFile, string rootKey) {
		
		XmlDocument doc = new XmlDocument();
		// With no resolver, the document's external references are not resolved.
		doc.XmlResolver = null;
		doc.LoadXml(defFile.text);
		
		// ダイナミックにインスタンスを生成し、ルート要素名を指定する。
		XmlSerializer xs = new XmlSerializer(typeof(SpriteInfo[]), new XmlRootAttribute(rootKey));
		
		// XMLをSpriteInfo配列としてデシリアライズする。
		SpriteInfo[] infoset = (SpriteInfo[])xs.Deserialize(new XmlNodeReader(doc));
		
		// ret collects the SpriteInfo objects, not the Sprites, in document order.
		ArrayList ret = new ArrayList();
		foreach (SpriteInfo info in infoset) {
			Sprite sp = preCreateSprite(info);
			ret.Add(info);
			createNewSprite(sp);
		}
		
		// 親子関係の構築
		foreach (Sprite s in ((GameMode)modeTable[nowGAMEMODE]).OwnerList) {
			// Children are linked only after all sprites exist, so a child may come before its
			// parent in the file. The parent is found in SM.spr by the Parent string.
			if (s.Info.Parent != string.Empty && SM.spr.ContainsKey(s.Info.Parent)) {
				((Sprite)SM.spr[s.Info.Parent]).ChildList.Add(s);
			}
		}
		
		// 座標を更新させる
		foreach (Sprite s in  ((GameMode)modeTable[nowGAMEMODE]).OwnerList) {
			if (s.Info.Parent != string.Empty && SM.spr.ContainsKey(s.Info.Parent)) {
				((Sprite)SM.spr[s.Info.Parent]).updateChildPosition(0, 0);
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Fills in defaults before registering. A Col of 0 becomes 1, and UW/VH take the texture's
	/// size whenever there is a texture, replacing any #UW/#VH value. Cell sizes of 0 fall back to
	/// Width and Height. The mode's UID goes into Affiliation, which OverlapMode, RemoveMode and
	/// DeleteByUID use to find a mode's sprites.
	/// </summary>
	public void createNewSprite(eGAMEMODE gm, Sprite spr) {
		if (spr.Info.Col == 0) {
			spr.Info.Col = 1;
		}
		
		if (spr.Texture != null) {
			spr.Info.UW = spr.Texture.width;
			spr.Info.VH = spr.Texture.height;
		}
		
		if (spr.Info.CellWidth == 0) {
			spr.Info.CellWidth = spr.Info.Width;
		}
		if (spr.Info.CellHeight == 0) {
			spr.Info.CellHeight = spr.Info.Height;
		}
		spr.Info.Affiliation = ((GameMode)modeTable[gm]).UID;
		
		SM.CreateSprite(spr);
		((GameMode)modeTable[gm]).OwnerList.Add(spr);
	}
	
	public void createNewSprite(Sprite spr) {
		createNewSprite(nowGAMEMODE, spr);
	}
	
	/// <summary>
	/// Expects the sprite to belong to the current mode, since only that mode's OwnerList is
	/// changed.
	/// </summary>
	public void deleteSprite(Sprite spr) {
		((GameMode)modeTable[nowGAMEMODE]).OwnerList.Remove(spr);
		SM.DeleteSprite(spr.Info.Name);
	}
	
	public void setAlpha(float a) {
		SM.alpha = a;
	}
	
	public void PlayingBGM() {
		AudioClip clip = null;
		
		// obj.name is the GameObject's name, set to bgmname when the source was made. Sources
		// whose object has been destroyed compare equal to null in Unity and are skipped.
		foreach(AudioSource obj in bgmObj) {
			if (obj != null && obj.name == bgmInfo.bgmname) {
				clip = obj.clip;
				break;
			}
		}
		
		if (clip == null) {
			clip = Resources.Load("Sound/" + bgmInfo.bgmname, typeof(AudioClip)) as AudioClip;
		}
		
		GameObject sound_obj = new GameObject(bgmInfo.bgmname);
		sound_obj.transform.position = transform.position;
		AudioSource source = sound_obj.AddComponent<AudioSource>();
		bgmObj.Add(source);
		source.clip = clip;
		
		if (sysInfo == null) {
			Debug.Log("sysInfo is null");
		}
		// BGM_Volume is on a 0-10 scale, so 7 gives 0.7.
		source.volume = (float)sysInfo.BGM_Volume / 10;
		source.Play ();
		Destroy(sound_obj, clip.length);
	}
	
	/// <summary>
	/// Plays the track once, then has PlayingBGM start a fresh copy at outTime and every outTime -
	/// inTime after that. For example, a 60 s clip with inTime 5 and outTime 0 gets a second copy
	/// at 60 s and a third at 115 s, so from the third on each copy starts 5 s before the previous
	/// one ends.
	/// </summary>
	public void PlayBgm() {
		AudioClip clip = Resources.Load("Sound/" + bgmInfo.bgmname, typeof(AudioClip)) as AudioClip;
		GameObject sound_obj = new GameObject(bgmInfo.bgmname);
		sound_obj.transform.position = transform.position;
		AudioSource source = sound_obj.AddComponent<AudioSource>();
		source.name = bgmInfo.bgmname;
		bgmObj.Add(source);
		
		source.clip = clip;
		if (sysInfo == null) {
			Debug.Log("sysInfo is null");
		}
		source.volume = (float)sysInfo.BGM_Volume / 10;
		
		source.Play ();
		Destroy(sound_obj, clip.length);
		
		// An outTime of 0 means the end of the clip, and that length is written back into bgmInfo.
		if (bgmInfo.outTime == 0) {
			bgmInfo.outTime = clip.length;
		}
		InvokeRepeating("PlayingBGM", bgmInfo.outTime, bgmInfo.outTime - bgmInfo.inTime);
	}
	
	public void StopBgm() {
		foreach(AudioSource obj in bgmObj) {
			if (obj != null) {
				obj.Stop();
			}
		}
		bgmObj.Clear();
		// CancelInvoke with no arguments stops every pending Invoke on this component, not only
		// the BGM repeat.
		CancelInvoke();
	}
	
	/// <summary>
	/// Applies the stored sysInfo.BGM_Volume to each live BGM source.
	/// </summary>
	public void SetBGMVolume(int v) {
		foreach(AudioSource obj in bgmObj) {
			if (obj != null) {
				obj.volume = (float)sysInfo.BGM_Volume/10;
			}
		}
	}
	
	/// <summary>
	/// Volume is on a 0-10 scale. Returns null when the clip is missing or when this object already
	/// has 10 AudioSources. Each source is on this object and goes when its clip ends.
	/// </summary>
	public AudioSource PlaySe(string fname, bool loop) {
		AudioClip clip = Resources.Load("Sound/" + fname, typeof(AudioClip)) as AudioClip;
		if (clip == null)
        {
			return null;
        }
		
		GameObject sound_obj = new GameObject(fname);
		sound_obj.transform.position = transform.position;
		AudioSource[] current = gameObject.GetComponents<AudioSource>();
		
		if (current.Length < 10) {
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			source.volume = (float)sysInfo.SE_Volume / 10;
			source.Play ();
			Destroy(sound_obj, clip.length);
			Destroy(source, clip.length);
			return source;
		}
		return null;
	}

	public void setMainTexture(Texture tex) {
		renderer.material.mainTexture = (Texture)tex;
	}
	
	/// <summary>
	/// Centres the GUITexture at viewport point (0.5, 0.5) and gives this object's AudioSource the
	/// movie's soundtrack. Playback is not started here.
	/// </summary>
	public void setMovieTexture(MovieTexture tex) {
		
		guiTexture.transform.position = new Vector3(0.5f, 0.5f, 0.0f);
		
		audio.clip = tex.audioClip;
		guiTexture.texture = (Texture)tex;		
	}
	
	public void ChangeTexture(Sprite s, string newfile) {
		ReloadTexture(s.Info.File, newfile);
		// The texture is read back from the cache under the sprite's unchanged File key.
		s.Texture = (Texture2D)SM.texCtrl.texlist[s.Info.File];
	}
	
	public void ChangeTextureEx(Sprite s, string newfile, int w, int h) {
		SM.texCtrl.ReloadEx(s.Info.File, newfile, w, h);
		s.Texture = (Texture2D)SM.texCtrl.texlist[s.Info.File];
		// UW/VH become the sprite's display size, not the texture's size as in createNewSprite.
		s.Info.UW = s.Info.Width;
		s.Info.VH = s.Info.Height;
	}
}
