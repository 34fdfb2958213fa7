/*
 * Runs the board game itself: it builds the board from the cell map, drives each turn through the
 * shared status value in the game info, and carries that status across every overlay mode it opens
 * (dice, dialogs, fortune, shop, story scenes). OnUpdate calls calcStatus every frame, and
 * calcStatus dispatches on the status to handle turn start, commands, movement, pushing, purchase
 * and payment, and turn end. When an overlay returns, OnModeReturned reads its return value and
 * sets the next status, so a dialog opened in one state is always resolved in the matching case
 * there. The current player is always the entry at nowTurn modulo the entry count. Computer
 * players reach the same results through the COM_ and Think_ helpers instead of dialogs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GM_GAMEBOARD : GameMode
{
	/// <summary>
	/// Board layout in screen units. A cell at grid (ix, iy) is drawn at X = CELL_LEFT + ix*122 -
	/// iy*CELL_LEFTBACK and Y = CELL_TOP + iy*122, so each row slides 50 left. Example: (2,1) gives
	/// X = 96 + 244 - 50 = 290 and Y = -40 + 122 = 82.
	/// </summary>
	private const int CELL_LEFT = 3*16*2;
	private const int CELL_TOP = -40;
	private const int LAND_H = 64;
	private const int LAND_V = 120;
	private const int CELL_WIDTH = 256;
	private const int CELL_HEIGHT = 160;
	private const int CELL_LEFTBACK = 50;
	private const int CELL_H_MGN = 122;
	private const int CELL_V_MGN = 122;
	/// <summary>
	/// CHARA_WIDTH (100) also serves as a game amount: the fortune unit, the power restored when a
	/// spare life is used, and the income base.
	/// </summary>
	private const int CHARA_WIDTH = 100;
	private const int CHARA_HEIGHT = 120;
	
	/// <summary>
	/// Holds GameWin or GameLose while the result label is shown, so the return from GM_LABEL knows
	/// to leave for the title menu; other label returns leave it alone.
	/// </summary>
	private eGameStatus stat2;
	private PlayerInfo userPlayer;
	/// <summary>
	/// Index into areaInfo of the plot the human clicked in SelectRelease, used once AskRelease is
	/// confirmed.
	/// </summary>
	private int forsell;
	/// <summary>
	/// Sets the state after a release brings power back to zero or more: 0 ends the turn, 1 resumes
	/// push checking, 2 returns to the all-player power check.
	/// </summary>
	private int ReleaseMode;
	/// <summary>
	/// Entry index of the player checkPushing tests for a collision. It moves to the pushed player
	/// so a chain of pushes is checked one frame at a time.
	/// </summary>
	private int PushChara;
	/// <summary>
	/// Debug forced roll, set by the number keys in OnUpdate; -1 means none. It is consumed by the
	/// next roll that reads it.
	/// </summary>
	private int chaetDice=-1;
	private string AdvLabel;
	/// <summary>
	/// When set, OnUpdate reopens the popup with alwaysText every frame, and CellOnMouseOut leaves
	/// it open, so selection prompts stay on screen.
	/// </summary>
	private bool alwaysPopup;
	private string alwaysText;
	/// <summary>
	/// Set by the title button click and consumed on the next OnUpdate, which opens the system
	/// dialog.
	/// </summary>
	private bool bTrigSysCfg;
	/// <summary>
	/// Affiliation the human picked in SelectStreet, applied if AskingEarthquake is confirmed.
	/// </summary>
	private int Earthquake;
	/// <summary>
	/// Target status and time for the Wait state; WaitStat fills both and calcStatus switches once
	/// Time.time passes waitTime.
	/// </summary>
	private eGameStatus waitStat;
	private float waitTime;
	public ArrayList sprCell = new ArrayList();
	/// <summary>
	/// Base item prices, indexed by item number. gi.itemCost starts as a copy, and each purchase
	/// adds the base price again, so after k buys item r costs (k+1)*ItemCost[r]: item 3 goes 200,
	/// 400, 600.
	/// </summary>
	private int[] ItemCost = new int[]{100,100,50,200,50,50,50,50,50,50 , 50,50,50,50,50,50,50,150};
	
    
    private GameInfo GI {
	    get {
		    return ((TOHOPOLY)gameMgr).gi;
	    }
    }
    /// <summary>
    /// Story mode is game mode 1. It enables scenario loading, trigger detours and the writing of
    /// story variables.
    /// </summary>
    private bool isStory {
		get {
			return ((TOHOPOLY)gameMgr).gi.gameMode == 1;
		}
	}
	
	
    /// <summary>
    /// A new game builds the run-time state from templates; a loaded game keeps its saved state and
    /// only finds the human. Both paths then build sprites and scores and start the music.
    /// </summary>
    public override void OnStart() {
        if(!gameMgr.LoadGame){
			((TOHOPOLY)gameMgr).gi.nowTurn=0;
			((TOHOPOLY)gameMgr).gi.advLine = -1;
			gameMgr.scrCtrl.Clear();
			((TOHOPOLY)gameMgr).gi.stat = eGameStatus.PrepareTurn;
			getSpr("FONT").Info.Text=" ";
			getSpr("FONT").Info.FontHeight=eFONTSIZE.FS_HUGE;
			
		    ((TOHOPOLY)gameMgr).gi.mikujiCost = new System.Collections.ArrayList();
		    for(int i=0;i<12;i++) {
			    ((TOHOPOLY)gameMgr).gi.mikujiCost.Add(0);
		    }
            ((TOHOPOLY)gameMgr).gi.itemCost = new System.Collections.ArrayList();
            for(int i=0;i<18;i++) {
			    ((TOHOPOLY)gameMgr).gi.itemCost.Add(ItemCost[i]);
		    }
		    
			// Area data is copied from the template list, and every level is reset to 0 for the
			// new game.
			GI.areaInfo.Clear();
	        for(int i=0; i<((TOHOPOLY)gameMgr).areaInfo.Length;i++) {
		        GI.areaInfo.Add(((TOHOPOLY)gameMgr).areaInfo[i]);
	        }
	        for(int i=0;i<GI.areaInfo.Count;i++) {
		        ((AreaInfo)GI.areaInfo[i]).Value = 0; 
	        }
	        // The cell map is 16 columns wide: index i lies at x = i % 16, y = i / 16, so 37 is
	        // (5, 2). Cells holding -1 have no area.
	        for(int i=0;i<((TOHOPOLY)gameMgr).Cell.Length;i++) {
		        if(((TOHOPOLY)gameMgr).Cell[i] != -1) {
			        bool bowner = false;
			        int aid = ((TOHOPOLY)gameMgr).Cell[i];
			        AreaInfo a = (AreaInfo)GI.areaInfo[aid];
			        a.mapx = i%16;
			        a.mapy = i/16;
			        // The per-player resets run once for every board cell; they set the same
			        // values each time. The player who owns a plot at start takes it as home: its
			        // income point, current position and start position.
			        for(int k=0;k<GI.entryInfo.Count;k++) {
				        PlayerInfo p = (PlayerInfo)GI.entryInfo[k];
				        p.DiceUseNum = p.DiceNum;
				        p.ForcedStop = false;
				        if(p.User == 0) {
				            ((TOHOPOLY)gameMgr).gi.userID = p.ID;
				            userPlayer = p;
				        }
				        if(a.Owner == p.ID) {
					        bowner = true;
					        Debug.Log("Owner's area" + a.Name);
					        p.IncomePoint = a.ID;
					        p.X = (short)(i%16);
					        p.Y = (short)(i/16);
					        p.StartX = p.X;
					        p.StartY = p.Y;
					        Debug.Log("Chara set pos = " + p.X + " "+ p.Y);
				        }
			        }
			        // A plot that starts with an owner whose ID matches no entry is made free
			        // again.
			        if(!bowner && a.Owner>0) {
				        ((AreaInfo)GI.areaInfo[aid]).Owner = 0;
			        }
		        }
	        }
		}else{
			for(int k=0;k<GI.entryInfo.Count;k++) {
				PlayerInfo p = (PlayerInfo)GI.entryInfo[k];
				if(p.User == 0) {
			        ((TOHOPOLY)gameMgr).gi.userID = p.ID;
			        userPlayer = p;
			    }
			}
		}
	    if(isStory) {
		LoadScn();
	    }
	    getSpr("Btn_Title").setEnabled(false);
        getSpr("Btn_Title").Info.Visible = false;
	    for(int i=0;i<GI.entryInfo.Count;i++) {
		    evalPlayerAsset(((PlayerInfo)GI.entryInfo[i]).ID);
		    // Score panel frames are chosen by character ID - 1, so panel i shows the face of
		    // entry i.
		    getSpr("ScorePanel"+(i+1)).Info.Cell = ((PlayerInfo)GI.entryInfo[i]).ID-1;
	    }

		// アイテムのカーソル
		for(int i=1;i<=4;i++) {
			getSpr("Item"+i).OnMouseHover = new Sprite._OnMouseHover(ItemOnMouseHover);
			getSpr("Item"+i).OnMouseOut = new Sprite._OnMouseOut(ItemOnMouseOut);
		}
		BuildScreen();
		BuildItem();
		updateScore();
		
		if(gameMgr.LoadGame) {
			LoadGameOperate();
		}
		getSpr("DiceBtn").setEnabled(false);
		getSpr("Map").OnMouseMove = new Sprite._OnMouseMove(MapOnMouseMove);
		gameMgr.StopBgm();
		// User IDs below 5 have their own music track; all others share track 5.
		if(GI.userID < 5) {
            gameMgr.bgmInfo.bgmname = "TOHO_BGM" + GI.userID;
		}else{
            gameMgr.bgmInfo.bgmname = "TOHO_BGM5";
		}
        gameMgr.bgmInfo.inTime = 0.0f;
        gameMgr.bgmInfo.outTime = 0.0f;
        gameMgr.PlayBgm();
    }
    
    public override void OnUpdate() {
	    // The system dialog opens one frame after the title button click, outside the click
	    // handler.
	    if(bTrigSysCfg) {
		    bTrigSysCfg = false;
		    OverlapMode(eGAMEMODE.GM_SYSDLG,true);
		    
	    }
        calcStatus();
        gameMgr.AddtionalMsg = "stat:"+((TOHOPOLY)gameMgr).gi.stat;
	    // Character sprites are positioned every frame, which also drives their bobbing in
	    // setPosCharaSpr.
	    for(int i=0;i<GI.entryInfo.Count;i++) {
		    setPosCharaSpr(i);
	    }
	    if(alwaysPopup) {
		    getSpr("Popup").Info.Visible = true;
		    getSpr("PopupMsg").Info.Visible = true;
		    getSpr("PopupMsg").Info.Text = alwaysText;
        }
        // Debug mode only: number keys force the next roll (0 means 10), and function keys put an
        // item number into slot 0 of the current player.
        if(gameMgr.isDebugMode()) {
	        if(Input.GetKey("2")) chaetDice = 2;
	        if(Input.GetKey("3")) chaetDice = 3;
	        if(Input.GetKey("4")) chaetDice = 4;
	        if(Input.GetKey("5")) chaetDice = 5;
	        if(Input.GetKey("6")) chaetDice = 6;
	        if(Input.GetKey("7")) chaetDice = 7;
	        if(Input.GetKey("8")) chaetDice = 8;
	        if(Input.GetKey("9")) chaetDice = 9;
	        if(Input.GetKey("0")) chaetDice = 10;
	        if(Input.GetKey(KeyCode.F1)) ((PlayerInfo)GI.entryInfo[GI.nowTurn%GI.entryInfo.Count]).item[0] = 1; // 陰陽
	        if(Input.GetKey(KeyCode.F2)) ((PlayerInfo)GI.entryInfo[GI.nowTurn%GI.entryInfo.Count]).item[0] = 2; // 御守り
	        if(Input.GetKey(KeyCode.F3)) ((PlayerInfo)GI.entryInfo[GI.nowTurn%GI.entryInfo.Count]).item[0] = 3; // 御神酒
	        if(Input.GetKey(KeyCode.F4)) ((PlayerInfo)GI.entryInfo[GI.nowTurn%GI.entryInfo.Count]).item[0] = 4; // 石ころ
	        if(Input.GetKey(KeyCode.F5)) ((PlayerInfo)GI.entryInfo[GI.nowTurn%GI.entryInfo.Count]).item[0] = 5; // 天狗の羽
	        if(Input.GetKey(KeyCode.F6)) ((PlayerInfo)GI.entryInfo[GI.nowTurn%GI.entryInfo.Count]).item[0] = 17; // 神隠し
		}
    }
    
    /// <summary>
    /// Every overlay mode ends here. The return value's From field picks the case, and its Value
    /// carries the result, such as a dice total, a direction bit, a dialog button (0 = yes) or a
    /// shop item.
    /// </summary>
    public override void OnModeReturned(object obj) {
	    base.OnModeReturned(obj);
	    Debug.Log("from "+gameMgr.returnValue.From);
	    int plid = GI.nowTurn % GI.entryInfo.Count;
	    PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
		switch(gameMgr.returnValue.From) {
			case eGAMEMODE.GM_LABEL:
			// A label shown for the turn start returns with stat2 unchanged and does nothing here;
			// only the win and lose labels lead to the title menu.
			if(stat2 == eGameStatus.GameWin || stat2 == eGameStatus.GameLose) {
                stat2 = eGameStatus.PrepareTurn;
                gameMgr.StopBgm();
                ChangeMode(eGAMEMODE.GM_TITLEMENU);
            }
            break;
			case eGAMEMODE.GM_MIKUJI:
			// Fortune results. Most raise that result's counter n and move n * 100 power, then go
			// to CheckAllPower so any player pushed below zero is handled.
			switch(gameMgr.returnValue.Value) {
				// Result 3 grants a spare life, used later when power drops below zero.
				case 3:
					drawEffect(p.X, p.Y, 0);
					p.Left++;
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break;
				// Every other alive player pays n * 100 to the current player. Example: on the
				// second draw with three rivals alive, n = 2, each pays 200 and the current player
				// gains 600.
				case 0: {
					short val = 0;
					drawEffect(p.X, p.Y, 0);
					int n = (int)GI.mikujiCost[gameMgr.returnValue.Value];
					n++;
					GI.mikujiCost[gameMgr.returnValue.Value] = n;
					for(int i=0;i<GI.entryInfo.Count;i++) {
						if(!((PlayerInfo)GI.entryInfo[i]).alive) continue;
						if(GI.entryInfo[i] != p) {
							val += (short)(n*CHARA_WIDTH);
							((PlayerInfo)GI.entryInfo[i]).MPower -= (short)(n*CHARA_WIDTH);
						}
					}
					p.MPower += val;
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break; }
				// Finds the alive player with the most power. topPow starts at 0, so if no one has
				// more than 0, plid stays the current player and nothing moves; the first of equal
				// leaders wins.
				case 1: {
					// トップが別の人だったら
					int topPow = 0;
					for(int i=0;i<GI.entryInfo.Count;i++){
						if(!((PlayerInfo)GI.entryInfo[i]).alive) continue;
						if(topPow < ((PlayerInfo)GI.entryInfo[i]).MPower) {
							topPow = ((PlayerInfo)GI.entryInfo[i]).MPower;
							plid = i;
						}
					}
					if(plid >= 0 && GI.entryInfo[plid] != p) {
						drawEffect(p.X, p.Y, 0);
						// 1位の人からコストを取る
						int n = (int)GI.mikujiCost[gameMgr.returnValue.Value];
						n++;
						GI.mikujiCost[gameMgr.returnValue.Value] = n;
						((PlayerInfo)GI.entryInfo[plid]).MPower -= (short)(n*CHARA_WIDTH);
						p.MPower += (short)(n*CHARA_WIDTH);
					}
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break; }
				case 4:
					// The human picks the plot to upgrade through a dialog and a cell click. The
					// computer picks at random among its own plots below level 6 that are worth less
					// than its current power, and pays for it as the human does.
					if(p.User == 0) {
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.MsgSelectArea;
						OverlapMode(eGAMEMODE.GM_OKDLG,true);
						((GM_OKDLG)gameMgr.CurrentMode).setText("地鎮する土地を選んでください。");
					}else{
						ArrayList l = new ArrayList();
						foreach(AreaInfo a in GI.areaInfo) {
							if(a.NowVelue() < p.MPower && a.Owner == p.ID && a.Value < 6) {
								l.Add((int)a.ID);
							}
						}
						if(l.Count>0) {
							int n = (int)l[UnityEngine.Random.Range(0,l.Count)];
							drawEffect(((AreaInfo)GI.areaInfo[n]).mapx,((AreaInfo)GI.areaInfo[n]).mapy, 1);
							p.MPower -= (short)(((AreaInfo)GI.areaInfo[n]).NowVelue()*p.BuyRate);
							((AreaInfo)GI.areaInfo[n]).Value += p.BuyPower;
							if(((AreaInfo)GI.areaInfo[n]).Value>6) ((AreaInfo)GI.areaInfo[n]).Value = 6;
							evalPlayerAsset(((AreaInfo)GI.areaInfo[n]).Owner);
							updateScore();
						}
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					}
					break;
				// Result 2 simply pays n * 100 to the current player.
				case 2: {
					drawEffect(p.X, p.Y, 0);
					int n = (int)GI.mikujiCost[gameMgr.returnValue.Value];
					n++;
					GI.mikujiCost[gameMgr.returnValue.Value] = n;
					p.MPower += (short)(n*CHARA_WIDTH);
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break; }
				// Every alive player goes back to its start cell; the status is left as it was.
				case 5: // 現状復帰
					for(int i=0;i<GI.entryInfo.Count;i++) {
						if(!((PlayerInfo)GI.entryInfo[i]).alive) continue;
						drawEffect(((PlayerInfo)GI.entryInfo[i]).X, ((PlayerInfo)GI.entryInfo[i]).Y, 2);
						((PlayerInfo)GI.entryInfo[i]).X = ((PlayerInfo)GI.entryInfo[i]).StartX;
						((PlayerInfo)GI.entryInfo[i]).Y = ((PlayerInfo)GI.entryInfo[i]).StartY;
					}
					break;
				case 6: // ホワイトアウト
					// The current player goes back to its start, then push checking runs there, so
					// a collision or the purchase prompt is handled on the start cell.
					drawEffect(p.X, p.Y, 2);
					p.X = p.StartX;
					p.Y = p.StartY;
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckPushing;
					PushChara = plid;
					break;
				case 7:
					// 最下位が別の人だったら
					int minPow = 999999;
					for(int i=0;i<GI.entryInfo.Count;i++){
						if(!((PlayerInfo)GI.entryInfo[i]).alive) continue;
						if(minPow > ((PlayerInfo)GI.entryInfo[i]).MPower) {
							minPow = ((PlayerInfo)GI.entryInfo[i]).MPower;
							plid = i;
						}
					}
					if(plid >= 0 && GI.entryInfo[plid] != p) {
						drawEffect(p.X, p.Y, 2);
						int n = (int)GI.mikujiCost[gameMgr.returnValue.Value];
						n++;
						GI.mikujiCost[gameMgr.returnValue.Value] = n;
						((PlayerInfo)GI.entryInfo[plid]).MPower += (short)(n*CHARA_WIDTH);
						p.MPower -= (short)(n*CHARA_WIDTH);
					}
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break;
				case 8:
					if(p.User == 0) {
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.MsgSelectStreet;
						OverlapMode(eGAMEMODE.GM_OKDLG,true);
						((GM_OKDLG)gameMgr.CurrentMode).setText("地域に属している土地を選んでください。");
					}else{
						// Computer choice: count its own plots per affiliation 1 to 12, take the
						// smallest count (starting from 100) and pick at random among the
						// affiliations with that count.
						int [] l = new int[13];
						foreach(AreaInfo a in GI.areaInfo) {
							if(a.Owner == p.ID) {
								l[(int)a.Affiliation] ++;
							}
						}
						int topS = CHARA_WIDTH;
						for(int i=1;i<13;i++) {
							if(l[i]<topS) {
								topS = l[i];
							}
						}
						ArrayList li = new ArrayList();
						for(int i=1;i<13;i++) {
							if(l[i] == topS) {
								li.Add(i);
							}
						}
						int r = UnityEngine.Random.Range(0,li.Count);
						// Each owned plot in the chosen affiliation costs its owner a tenth of
						// current power, so an owner of two plots there loses twice: 1000 goes to
						// 900, then 810.
						foreach(AreaInfo a in GI.areaInfo) {
							if(a.Affiliation == (int)li[r] && a.Owner > 0) {
								PlayerInfo p2 = getPlayerFromCharaID(a.Owner);
								p2.MPower -= (short)(p2.MPower/10);
								drawEffect(p2.X, p2.Y, 2);
							}
						}
						
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
						updateScore();
					}
					break;
				case 9: { // 災厄
					// Random.Range with ints excludes the upper bound, so the land type is 1 to
					// 12. Each owned plot of that type costs its owner a tenth of its land value,
					// which includes the ×5 for a full set.
					int n = UnityEngine.Random.Range(1,13);
					for(int i=0;i<GI.areaInfo.Count;i++){
						AreaInfo a = (AreaInfo)GI.areaInfo[i];
						if(a.Landatr == n && a.Owner > 0) {
							int widx = getEntryIDFromCharaID(a.Owner);
							if(widx >= 0) {
								PlayerInfo wp = (PlayerInfo)GI.entryInfo[widx];
								wp.MPower -= (short)(evalLandValue((int)a.ID)/10);
								drawEffect(a.mapx, a.mapy, 1);
								drawEffect(wp.X, wp.Y, 2);
							}
						}
					}
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break; }
				case 10:
					drawEffect(p.X, p.Y, 2);
					// Costs the current player a tenth of its Mana, the summed worth of its plots.
					p.MPower -= (short)(p.Mana/10);
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break;
				case 11: // 地動
					// Every owned plot on the board costs its owner a tenth of its land value.
					for(int i=0;i<GI.areaInfo.Count;i++) {
						AreaInfo a = ((AreaInfo)GI.areaInfo[i]);
						if(a.Owner > 0) {
							int widx = getEntryIDFromCharaID(a.Owner);
							if(widx >= 0) {
								PlayerInfo wp = (PlayerInfo)GI.entryInfo[widx];
								wp.MPower -= (short)(evalLandValue((int)a.ID)/10);
								drawEffect(a.mapx, a.mapy, 0);
								drawEffect(wp.X, wp.Y, 3);
							}
						}
					}
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
					break;
				}
				updateScore();
			break;
			case eGAMEMODE.GM_ROLLDICE:
			Debug.Log("Dice Stopped.");
			((TOHOPOLY)gameMgr).gi.stat = eGameStatus.Progress;
			p.tmpTime = Time.time;
			Debug.Log("ReturnValue:" + gameMgr.returnValue.Value);
			p.step = (short)gameMgr.returnValue.Value;
			getSpr("DiceBtn").setEnabled(false);
			p.DiceUseNum = p.DiceNum;
			break;
			
			case eGAMEMODE.GM_ASKWHICH:
			// The value is the chosen direction bit: 1 is x-1, 2 is y+1, 4 is x+1 and 8 is y-1,
			// matching the west, south, east and north flags given to the dialog. The step count
			// itself is lowered in progress.
			switch(gameMgr.returnValue.Value) {
				case 1:
					p.X--;
					gameMgr.PlaySe("SE001",false);
					break;
				case 2:
					p.Y++;
					gameMgr.PlaySe("SE001",false);
					break;
				case 4:
					p.X++;
					gameMgr.PlaySe("SE001",false);
					break;
				case 8:
					p.Y--;
					gameMgr.PlaySe("SE001",false);
					break;
			}
			for(int i=0;i<GI.entryInfo.Count;i++) {
				setPosCharaSpr(i);
			}
			setMapLocation(p.X, p.Y);
			break;
			
			case eGAMEMODE.GM_OKDLG:
			Debug.Log("Return Form GM_OKDLG stat:" + ((TOHOPOLY)gameMgr).gi.stat + " value:"+gameMgr.returnValue.Value);
			alwaysPopup = true;
			// An OK message leads to its selection state. The text is kept in alwaysText so the
			// prompt stays visible while the human clicks cells.
			switch(((TOHOPOLY)gameMgr).gi.stat) {
				case eGameStatus.MsgRelease:
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectRelease;
					alwaysText ="解放する土地を選んでください。";
					ReleaseMode = 0;
					break;
				case eGameStatus.MsgReleaseByPushing:
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectRelease;
					alwaysText ="解放する土地を選んでください。";
					ReleaseMode = 1;
					break;
				case eGameStatus.MsgReleaseAllCheck:
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectRelease;
					alwaysText ="解放する土地を選んでください。";
					ReleaseMode = 2;
					break;
				case eGameStatus.MsgSelectArea:
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectArea;
					alwaysText ="地鎮する土地を選んでください。";
					getSpr("PopupBtn").Info.Visible = true;
					break;
				case eGameStatus.MsgSelectStreet:
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectStreet;
					alwaysText ="地域を選んでください。";
					break;
			}
			break;
			case eGAMEMODE.GM_YSENODLG:
			Debug.Log("Return Form GM_YSENODLG stat:" + ((TOHOPOLY)gameMgr).gi.stat + " value:"+gameMgr.returnValue.Value);
			// Yes/no answers; Value 0 is yes. The status says which question was asked.
			switch(((TOHOPOLY)gameMgr).gi.stat) {
				case eGameStatus.AskFirst: // 買い
					if(gameMgr.returnValue.Value == 0) {
						Debug.Log("購入");
						drawEffect(p.X, p.Y, 1); // 購入エフェクト
						AreaInfo a = getAreaInfo(p.X,p.Y);
						// A first purchase costs the plot's value times the buy rate and adds that
						// value to Mana. The level rises only for a buy power above 2.
						p.MPower -= (short)(a.NowVelue()*p.BuyRate);
						p.Mana += (a.NowVelue());
						if(p.BuyPower>2) {
							a.Value += (p.BuyPower);
						}
						a.Owner = p.ID;
						updateCell(a.ID);
						if(isStory) {
							gameMgr.scrCtrl.setValue("Own" + a.Name, p.ID.ToString());
						}
						updateScore();
						// In story mode the purchase trigger scene runs before the turn ends;
						// otherwise the turn ends after a half-second wait.
						if(isStory) {
							((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvPurchased;
						}else{
							WaitStat(eGameStatus.EndTurn,0.5f);
						}
					}else{
						WaitStat(eGameStatus.EndTurn,0.5f);
					}
					break;
				case eGameStatus.AskSecond: // 買い増し
					if(gameMgr.returnValue.Value == 0) {
						Debug.Log("買い増し");
						drawEffect(p.X, p.Y, 1); // 購入エフェクト
						AreaInfo a = getAreaInfo(p.X,p.Y);
						p.MPower -= (short)(a.NowVelue()*p.BuyRate);
						// A further purchase raises the level by the buy power without the cap of
						// 6 applied on the computer path; askingPurchase only offers it below 6.
						a.Value += p.BuyPower;
						evalPlayerAsset(a.Owner);
						a.Owner = p.ID;
						updateCell(a.ID);
						updateScore();
						if(isStory) {
							((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvPurchased;
						}else{
							WaitStat(eGameStatus.EndTurn,0.5f);
						}
					}else{
						WaitStat(eGameStatus.EndTurn,0.5f);
					}
					break;
				case eGameStatus.AskRelease:
					if(gameMgr.returnValue.Value == 0) {
						// The plot is freed and set to level 0 first, so the refund of half of
						// NowVelue is taken at level 0.
						AreaInfo a = (AreaInfo)GI.areaInfo[forsell];
						a.Owner = 0;
						a.Value = 0;
						if(isStory) {
							gameMgr.scrCtrl.setValue("Own" + a.Name, "0");
						}
						// A release caused by pushing or by the all-player check may happen
						// outside the human's own turn, so the refund goes to the alive human
						// rather than to the turn player.
						if(ReleaseMode != 0) {
							for(int i=0;i<GI.entryInfo.Count;i++){
								PlayerInfo pl = (PlayerInfo)GI.entryInfo[i];
								if(pl.alive && pl.User == 0) {
									p = pl;
									break;
								}
							}
						}
						drawEffect(p.X, p.Y, 3);
						short add = (short)(a.NowVelue()/2f);
						p.MPower += add;
						evalPlayerAsset(p.ID);
						updateCell(a.ID);
						Debug.Log("needMana="+p.MPower + " add:" + add);
						updateScore();
						// With power back at zero or more, the flow resumes where it left off
						// according to ReleaseMode. Otherwise the human keeps selecting while
						// plots remain, and is asked about game over when none do.
						if(p.MPower >= 0) {
							alwaysPopup = false;
							if(ReleaseMode == 0) {
								WaitStat(eGameStatus.EndTurn,0.5f);
							}else if(ReleaseMode == 1) {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckPushing;
							}else if(ReleaseMode == 2) {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
							}
						}else{
							Debug.Log("まだ足りない stat="+((TOHOPOLY)gameMgr).gi.stat);
							int remCount = 0;
							foreach(AreaInfo a2 in GI.areaInfo) {
								if(a2.Owner == p.ID) {
									remCount ++;
								}
							}
							if(remCount > 0) {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectRelease;
							} else {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskGameOver;
								OverlapMode(eGAMEMODE.GM_YSENODLG,true);
								((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです<BR>このゲームの経過を見ますか？");
							}
						}
					}else{
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectRelease;
					}
					break;
				case eGameStatus.AskGameOver:
					alwaysPopup = false;
					if(gameMgr.returnValue.Value == 0) {
						// Yes eliminates the turn player. The turn ends only if Defeated did not
						// decide the game, which would already have set the win or lose flow.
						if(!Defeated(plid)) {
							endTurn();
						}
					}else{
						gameMgr.LoadGame = false;
						gameMgr.StopBgm();
						ChangeMode(eGAMEMODE.GM_TITLEMENU);
					}
					break;
				case eGameStatus.AskReturnTitle:
					if(gameMgr.returnValue.Value == 0) {
						gameMgr.LoadGame = false;
						gameMgr.StopBgm();
						ChangeMode(eGAMEMODE.GM_TITLEMENU);
					}
					break;
				case eGameStatus.AskingEarthquake:
					if(gameMgr.returnValue.Value == 0) {
						// The confirmed affiliation costs each owner a tenth of current power per
						// plot there, as fortune result 8 does for the computer.
						foreach(AreaInfo a in GI.areaInfo) {
							if(a.Affiliation == Earthquake && a.Owner > 0) {
								PlayerInfo p2 = getPlayerFromCharaID(a.Owner);
								p2.MPower -= (short)(p2.MPower/10);
								drawEffect(p2.X, p2.Y, 2);
							}
						}
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
						alwaysPopup = false;
						updateScore();
					}else{
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.SelectStreet;
					}
					break;
			}
			break;
			case eGAMEMODE.GM_KORIN:
			// Value is the bought item number; 0 or less means nothing was bought. The price is
			// taken from the human even when all four slots are full.
			if(gameMgr.returnValue.Value > 0) {
		        int r=gameMgr.returnValue.Value;
			    ArrayList costt = ((TOHOPOLY)gameMgr).gi.itemCost;
				userPlayer.MPower -= (short)int.Parse(costt[r].ToString());
				for(int i=0;i<4;i++) {
					if(userPlayer.item[i] == 0) {
						userPlayer.item[i] = r;
						Debug.Log("item["+i+"]" + r);
						break;
					}
				}
				// Each purchase raises that item's price by its base price.
				int n = (int)((TOHOPOLY)gameMgr).gi.itemCost[r];
				n += ItemCost[r];
				((TOHOPOLY)gameMgr).gi.itemCost[r] = n;
			}
			((TOHOPOLY)gameMgr).gi.stat = eGameStatus.EndTurn;
			updateScore();
			break;
			case eGAMEMODE.GM_SYSDLG: {
				int cmd = gameMgr.returnValue.Value;
				// System menu commands: 1 and 2 open the save/load screen in its two modes, 3 the
				// config, 5 the quit question, 6 the game history; 4 does nothing.
				switch(cmd) {
				case 1:
					OverlapMode(eGAMEMODE.GM_SAVELOAD,true);
					((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode(false);
					break;
				case 2:
					OverlapMode(eGAMEMODE.GM_SAVELOAD,true);
					((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode(true);
					break;
				case 3:
					OverlapMode(eGAMEMODE.GM_CONFIG,true);
					break;
				case 4:
					break;
				case 5:
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskReturnTitle;
					OverlapMode(eGAMEMODE.GM_YSENODLG,true);
					((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームを中断しますか？");
					break;
				case 6: {
					OverlapMode(eGAMEMODE.GM_HISTORY,true);
					((GM_HISTORY)gameMgr.CurrentMode).setHistory(((TOHOPOLY)gameMgr).his);
					break; }
				}
				}
				break;
			case eGAMEMODE.GM_SAVELOAD:
				// Values above 99 mean a game was loaded, so the scenario and screen are rebuilt
				// from the loaded state.
				if(gameMgr.returnValue.Value > 99) {
					if(isStory) LoadScn();	// the loaded game's own scenario, as OnStart loads it
					LoadGameOperate();
				}
				break;
			case eGAMEMODE.GM_ADV:
				// 5 from a story scene leaves for the title menu.
				if(gameMgr.returnValue.Value == 5){
					gameMgr.LoadGame = false;
					gameMgr.StopBgm();
					ChangeMode(eGAMEMODE.GM_TITLEMENU);
				}else if(gameMgr.returnValue.Value > 99) {
					if(isStory) LoadScn();
					LoadGameOperate();
				}
				break;
		}
    }
    
    /// <summary>
    /// Clicks on the map cells are recognised by the CellOwner name prefix after the named buttons
    /// are checked; the status decides what a cell click means.
    /// </summary>
    public override void OnLClick(object obj) {
	    Sprite s = (Sprite)obj;
	    Debug.Log(s.Info.Name);
	    
	    int plid = GI.nowTurn % GI.entryInfo.Count;
	    switch(s.Info.Name) {
		    case "DiceBtn":
		    // The roll is set in order of priority: a debug forced roll, then a charm's reserved
		    // roll (used once), then an automatic route roll, otherwise a free roll.
		    if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.WaitCommand){
			    OverlapMode(eGAMEMODE.GM_ROLLDICE,true);
				getSpr("Btn_Title").setEnabled(false);
			    getSpr("Btn_Title").Info.Visible = false;
    
			    PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
			    Debug.Log("Ply Dice num = " + p.DiceNum);
			    ((GM_ROLLDICE)gameMgr.CurrentMode).setDiceNum(p.DiceUseNum);
			    if(p.ReservedDice < 0) {
				    if(p.AutoDice) {
					    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(CheckRoute(p.X, p.Y));
				    }else{
					    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(-1);
				    }
			    }else{
				    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(p.ReservedDice);
				    p.ReservedDice = -1;
			    }
			    // チートして振る場合
			    if(chaetDice>0) {
			        ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(chaetDice);
			        chaetDice = -1;
			    }
			}
			break;
			case "Btn_Title":
				// A screenshot is saved to the save folder before the system dialog opens.
				UnityEngine.Application.CaptureScreenshot(UnityEngine.Application.dataPath + "/TohoSave/temp.png");
			    bTrigSysCfg = true;
			break;
			case "Item1":
			case "Item2":
			case "Item3":
			case "Item4":
				// "Item3" gives Substring(4) = "3", so slot index 2.
				ItemOnLClick(plid, int.Parse(s.Info.Name.Substring(4))-1);
			break;
			case "PopupBtn":
			    getSpr("PopupBtn").Info.Visible = false;
			    alwaysPopup = false;
		        ((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
		        updateScore();
			break;
	    }
	    if(s.Info.Name.IndexOf("CellOwner")==0) {
		    if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.SelectRelease) {
			    // Cell sprites are named "CellOwner" plus three digits, so Substring(9,3) of
			    // "CellOwner007" gives area 7.
			    int aid = int.Parse(s.Info.Name.Substring(9,3));
			    AreaInfo a = (AreaInfo)GI.areaInfo[aid];
			    // Only the human's own plots can be released.
			    if(a.Owner == GI.userID) {
				    ((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskRelease;
				    alwaysPopup = true;
				    forsell = aid;
				    
				    OverlapMode(eGAMEMODE.GM_YSENODLG,true);
			        ((GM_YSENODLG)gameMgr.CurrentMode).setText("この土地を開放しますか？");
			    }
		    }
		    if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.SelectArea) {
			    int aid = int.Parse(s.Info.Name.Substring(9,3));
			    AreaInfo a = (AreaInfo)GI.areaInfo[aid];
			    // Upgrade choice: own plot below level 6, paid at the plot's value times the buy
			    // rate, only if isEnoughMPower passes for the turn player.
			    if(a.Owner == GI.userID && a.Value < 6) {
					int plid2 = GI.nowTurn % GI.entryInfo.Count;
					if(isEnoughMPower(plid2)) {
						PlayerInfo p = (PlayerInfo)GI.entryInfo[plid2];
						p.MPower -= (short)(a.NowVelue()*p.BuyRate);
						a.Value += p.BuyPower;
						evalPlayerAsset(a.Owner);
						
						getSpr("PopupBtn").Info.Visible = false;
						alwaysPopup = false;
						drawEffect(a.mapx, a.mapy, 1); // 購入エフェクト
						updateCell(a.ID);
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckAllPower;
						updateScore();
					}
				}
			}
			if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.SelectStreet) {
			    int aid = int.Parse(s.Info.Name.Substring(9,3));
			    AreaInfo a = (AreaInfo)GI.areaInfo[aid];
			    if(a.Affiliation>0) {
			        Earthquake = a.Affiliation;
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskingEarthquake;
					OverlapMode(eGAMEMODE.GM_YSENODLG,true);
					// The affiliation name comes from the language table at affiliation + 31.
					string str = ((TOHOPOLY)gameMgr).langMsg[Earthquake+31].Japanese;
				    ((GM_YSENODLG)gameMgr.CurrentMode).setText(str + "でよろしいですか？");
				}
			}
		}
    }
    
    // Function

		public void WaitStat(eGameStatus nextStat, float wtime) {   
			// Any status passes through Wait: calcStatus keeps Wait until Time.time exceeds
			// waitTime, then switches to nextStat.
			waitTime = Time.time + wtime;
			waitStat = nextStat;
			((TOHOPOLY)gameMgr).gi.stat = eGameStatus.Wait;
		}
		private void calcStatus() {
			// The state machine pauses while an effect animation is visible, so each effect
			// finishes before the game moves on.
			if(getSpr("Effect01").Info.Visible) return;
			int plid = GI.nowTurn % GI.entryInfo.Count;
			// Turn number counts full rounds: with four entries and nowTurn 9, the text shows 3
			// and entry 1 is moving.
			getSpr("TurnText").Info.Text = (GI.nowTurn/GI.entryInfo.Count+1).ToString();
			PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			// A resting player loses one rest and the turn passes at once, without the status
			// switch.
			if(p.Rest>0) {
				p.Rest--;
				endTurn();
			}else if(p.alive) switch(((TOHOPOLY)gameMgr).gi.stat) { // ゲーム進行
			case eGameStatus.PrepareTurn: // ターンの開始
			    // Humans get WaitCommand after the turn label; computers (User 1) go straight to
			    // it. A story turn-start trigger overrides both with a scene.
			    prepareTurn(plid);
			    if(p.User == 1) {
				    ((TOHOPOLY)gameMgr).gi.stat = eGameStatus.WaitCommand;
				}
			    if(isStory && isFiredTrigger(eTrigger.TRIG_TurnStart)) {
				    ((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvPrepareTurn;
				}
				break;
			case eGameStatus.WaitCommand: // コマンド待ち
			    waitCommand(plid);
				break;
			// Each Adv state writes story variables, opens the scene at the trigger's label, and
			// sets the status the game continues with after the scene.
			case eGameStatus.AdvPrepareTurn: // ターンの開始トリガー
				setFlags(eTrigger.TRIG_TurnStart);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(eTrigger.TRIG_TurnStart.ToString());
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.WaitCommand;
				break;
			case eGameStatus.WinLabel: // 勝利ラベルへ
				stat2 = eGameStatus.GameWin;
				OverlapMode(eGAMEMODE.GM_LABEL,true);
				((GM_LABEL)gameMgr.CurrentMode).setLabel(0);
				break;
			case eGameStatus.AdvWin:
				setFlags(eTrigger.TRIG_Win);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Win));
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.WinLabel;
				break;
			case eGameStatus.AdvPurchased: // 購入トリガー
				setFlags(eTrigger.TRIG_Buy);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Buy));
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.EndTurn;
				break;
			case eGameStatus.AdvPyramided:
				break;
			case eGameStatus.AdvPaid: // 支払いトリガー
				setFlags(eTrigger.TRIG_Paying);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Paying));
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.EndTurn;
				break;
			case eGameStatus.AdvProgressing: // 通り過ぎトリガー
				setFlags(eTrigger.TRIG_Through);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Through));
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.Progress;
				break;
			case eGameStatus.AdvStopped: // 停止トリガー
				setFlags(eTrigger.TRIG_Stop);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Stop));
				Debug.Log("AdvStopped");
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskingPurchase;
				break;
			case eGameStatus.AdvDroppedout: // 脱落トリガー
				setFlags(eTrigger.TRIG_Dropout);
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).JumpLabel(getLabelName(eTrigger.TRIG_Dropout));
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.EndTurn;
				break;
			
			case eGameStatus.Progress: // 進行リーダー
			    progress(plid);
				break;
			case eGameStatus.Wait:
				if(Time.time > waitTime) {
					((TOHOPOLY)gameMgr).gi.stat = waitStat;
				}
				break;
			case eGameStatus.AskingPurchase: // パワー支払等の確認
			    askingPurchase(plid);
				break;
			// Every alive player below zero power first uses a spare life (reset to 100).
			// Otherwise a computer releases plots on its own and counts as settled, while the
			// human gets the release dialog and is not counted.
			case eGameStatus.CheckAllPower:
				Debug.Log("case eGameStatus.CheckAllPower:");
				int fullCount2 = 0;
				int aliveCount = 0;
				for(int i=0;i<GI.entryInfo.Count;i++){
					PlayerInfo p2 = (PlayerInfo)GI.entryInfo[i];
					if(!p2.alive) continue;
					aliveCount++;
					if(p2.MPower < 0) {
	                    if(p2.Left>0) {
		                    drawEffect(p2.X, p2.Y, 0);
		                    p2.Left --;
		                    p2.MPower = CHARA_WIDTH;
	                    }else{
	                    	if(p2.User==0) {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.MsgReleaseAllCheck;
								OverlapMode(eGAMEMODE.GM_OKDLG,true);
								((GM_OKDLG)gameMgr.CurrentMode).setText("パワーが足りません。<BR>土地を開放してパワーを補充してください。");
							}else{
								Debug.Log("CheckAllPower 開放 " + p2.ID);
								COM_Release(i);
								fullCount2 ++;
							}
						}
					}else{
						fullCount2 ++;
					}
				}
				updateScore();
				// The turn ends only when every alive player is settled; while the human is
				// releasing, the status has already moved to the release flow.
				if(fullCount2 == aliveCount) {
					endTurn();
				}
				break;
			case eGameStatus.CheckPushing:
				checkPushing();
				break;
			case eGameStatus.EndTurn:
				endTurn();
				break;
			default:
				break;
			}else{
				((TOHOPOLY)gameMgr).gi.nowTurn++; // 脱落プレイヤは飛ばす
			}
		}
		private void prepareTurn(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			// bPaid is cleared each turn so endTurn only detours to the paid scene for a payment
			// made this turn.
			p.bPaid = false;
			setMapLocation(p.X, p.Y);
			if(p.User == 0) {
				OverlapMode(eGAMEMODE.GM_LABEL,true);
				((GM_LABEL)gameMgr.CurrentMode).setLabel(2);
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.WaitCommand;
			}
		}
	    /// <summary>
	    /// Humans get the dice and title buttons. A computer first uses items, then rolls at once
	    /// with the same roll priority, except that a debug forced roll applies only to a free
	    /// roll.
	    /// </summary>
	    private void waitCommand(int ply) {
		    getSpr("TurnInfo").Info.Visible = false;
		    if(((PlayerInfo)GI.entryInfo[ply]).User == 0) {
				getSpr("Btn_Title").setEnabled(true);
			    getSpr("Btn_Title").Info.Visible = true;
			    getSpr("DiceBtn").setEnabled(true);
		    }else if(((PlayerInfo)GI.entryInfo[ply]).User == 1) {
		        COM_ItemUse(ply);
			    // COMの操作
			    OverlapMode(eGAMEMODE.GM_ROLLDICE,true);
			    PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			    Debug.Log("Com Dice num = " + p.DiceNum);
			    ((GM_ROLLDICE)gameMgr.CurrentMode).setDiceNum(p.DiceUseNum);
			    // A charm's reserved roll comes first, as for the human, and is used once.
			    if(p.ReservedDice >= 0) {
				    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(p.ReservedDice);
				    p.ReservedDice = -1;
			    }else if(p.AutoDice) {
				    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(CheckRoute(p.X, p.Y));
			    }else{
				    ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(-1);
			        if(chaetDice>0) {
			            ((GM_ROLLDICE)gameMgr.CurrentMode).setCheat(chaetDice);
			            chaetDice = -1;
			        }
			    }
		    }
	    }
		private void progress(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			// Steps are paced at SPEED / 10 seconds after tmpTime; holding Left Control skips the
			// wait.
			if(!Input.GetKey(KeyCode.LeftControl) && Time.time < p.tmpTime + gameMgr.sysInfo.SPEED/10f) // テスト
			{
				return;
			}
			Debug.Log("stat:progress " + ply + " step " + p.step + " wait " + gameMgr.sysInfo.SPEED);
			if(p.step > 0) {
				getSpr("StepNum").Info.Visible = true;
				// The step display frame is step - 1, so 5 steps left shows frame 4.
				getSpr("StepNum").Info.Cell = p.step-1;
				bool bEffect = progressOneStep(ply);
				// The income check is skipped on a branch step, because progressOneStep returns
				// true there. A trap is still checked, and a trap can change step before it is
				// lowered.
				if(!bEffect) {
					checkIncomePoint(ply);
				}
				checkTrap(ply);
				p.step--;
				if(p.step>0 && isStory && isFiredTrigger(eTrigger.TRIG_Through)) {
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvProgressing;
				}
			}else{
				getSpr("StepNum").Info.Visible = false;
				// 押し出しをする
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckPushing;
				PushChara = ply;
			}
		}
		private void checkPushing() {
		    PlayerInfo p = (PlayerInfo)GI.entryInfo[PushChara];
			int pushedByWho = -1;
			// Only the first other alive player on the same cell is taken.
			for(int i=0;i<GI.entryInfo.Count;i++) {
				PlayerInfo p2 = (PlayerInfo)GI.entryInfo[i];
				if(p2 == p) continue;
				if(!p2.alive) continue;
				if(p.X==p2.X && p.Y==p2.Y) {
					pushedByWho = i;
					break;
				}
			}
			if(pushedByWho >= 0) {
				PlayerInfo p2 = (PlayerInfo)GI.entryInfo[pushedByWho];
				// A player with Reflect sends the mover back one cell instead; otherwise the
				// occupant is pushed and becomes the next one checked, so pushes can chain.
				if(p2.Reflect) {
					Pushing(PushChara);
				}else{
					Pushing(pushedByWho);
					PushChara = pushedByWho;
				}
			}else{
				// With no collision, the story stop trigger runs if present, otherwise the
				// purchase step. askingPurchase then uses the turn player, not PushChara.
				if(isStory && isFiredTrigger(eTrigger.TRIG_Stop)) {
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvStopped;
				}else{
					Debug.Log("CheckPush トリガチェック");
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskingPurchase;
				}
			}
		}
		/// <summary>
		/// Moves a player one cell along its cell's direction, choosing at random at a branch. A
		/// player pushed onto someone else's plot pays there.
		/// </summary>
		private void Pushing(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			gameMgr.PlaySe("se002",false);
			p.prevX = p.X;
			p.prevY = p.Y;
			switch(a.Dir) {
				case 1: p.X-=1;break;
				case 2: p.Y+=1;break;
				case 4: p.X+=1;break;
				case 8: p.Y-=1;break;
				default:
				ArrayList l = new ArrayList();
				if((a.Dir & 8) > 0) {
					l.Add(8);
				}
				if((a.Dir & 4) > 0) {
					l.Add(4);
				}
				if((a.Dir & 2) > 0) {
					l.Add(2);
				}
				if((a.Dir & 1) > 0) {
					l.Add(1);
				}
				int r = UnityEngine.Random.Range(0,l.Count);
				switch((int)l[r]) {
					case 1: p.X-=1;break;
					case 2: p.Y+=1;break;
					case 4: p.X+=1;break;
					case 8: p.Y-=1;break;
				}
				break;
			}
			// The turn player being pushed back (the Reflect case) pays nothing.
			if(ply == (GI.nowTurn % GI.entryInfo.Count)) return; // 自分が押されても
			
			int pushedByWho = -1;
			for(int i=0;i<GI.entryInfo.Count;i++) {
				PlayerInfo p2 = (PlayerInfo)GI.entryInfo[i];
				if(p2 == p) continue;
				if(!p2.alive) continue;
				if(p.X==p2.X && p.Y==p2.Y) {
					pushedByWho = i;
					break;
				}
			}
			if(pushedByWho!=-1) {
				PlayerInfo p2 = (PlayerInfo)GI.entryInfo[pushedByWho];
				// Landing next to a Reflect player ends the push without payment.
				if(p2.Reflect) {
					// ゲートにぶつかれば終了
					return;
				}
			}
			a = getAreaInfo(p.X, p.Y);
			// The pushed player loses the outgo cost for the plot it lands on. The particles are
			// drawn toward the owner, but only the payer's power changes here.
			if(a.Owner != ((PlayerInfo)GI.entryInfo[ply]).ID && a.Owner != 0){
				Debug.Log("押し出しポイントロスト");
				((PlayerInfo)GI.entryInfo[ply]).bPaid = true;
				drawEffect(p.X, p.Y, 2);
				short val = (short)OutgoCost(ply);
				PlayerInfo owner = getPlayerFromCharaID(a.Owner);
                drawPowerParticle(p.X,p.Y,owner.X,owner.Y,val);
				p.MPower -= val;
				updateScore();
 				// Below zero, a spare life is used first; then a player with plot worth releases
 				// (the human by dialog); a player with none is out.
 				if(p.MPower < 0) {
                    if(p.Left > 0) {
 	                    drawEffect(p.X, p.Y, 0);
 	                    p.Left --;
 	                    p.MPower = CHARA_WIDTH;
                    }else if(p.Mana > 0) {
						if(p.User==0) {
							((TOHOPOLY)gameMgr).gi.stat = eGameStatus.MsgReleaseByPushing;
							OverlapMode(eGAMEMODE.GM_OKDLG,true);
							((GM_OKDLG)gameMgr.CurrentMode).setText("パワーが足りません。<BR>土地を開放してパワーを補充してください。");
						}else{
							COM_Release(ply);
						}
                    }else{
                    	if(p.User==0) {
							((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskGameOver;
							OverlapMode(eGAMEMODE.GM_YSENODLG,true);
							((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです<BR>このゲームの経過を見ますか？");
						}else{
							Defeated(ply);
							updateScore();
						}
					}
				}else{
					updateScore();
				}
			}
		}

	    private PlayerInfo getPlayerFromCharaID(int ID) {
		    foreach(PlayerInfo p in GI.entryInfo) {
			    if(p.ID == ID) {
				    return (PlayerInfo)p;
			    }
		    }
		    return null;
	    }
	    private bool isEnoughMPower(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			AreaInfo a = getAreaInfo(((PlayerInfo)GI.entryInfo[ply]).X,((PlayerInfo)GI.entryInfo[ply]).Y);
			Debug.Log("isEnoughMana " + a.NowVelue() + " " + p.MPower);
			// The test is strict: cost at the player's current cell times the buy rate must be
			// below current power, so exactly equal power is not enough.
			return a.NowVelue()*p.BuyRate < p.MPower;
		}
	    private int PurchaceCost(int ply) {
		    int val = 0;
		    return val;
		}
	    private int OutgoCost(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			// Rent is the land value (×5 for a full set) times the payer's rate, truncated to an
			// int.
			int val = (int)(evalLandValue((int)a.ID, true)*p.PayRate);
		    return val;
		}
		private void askingPurchase(int ply) {

			AreaInfo a = getAreaInfo(((PlayerInfo)GI.entryInfo[ply]).X,((PlayerInfo)GI.entryInfo[ply]).Y);
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			Debug.Log("askingPurchase " + a.Name +" "+ a.Owner + " user:"+p.User);
			// Negative income marks special cells: -2 and -8 open the fortune in modes 0 and 1,
			// and -1 is the shop. Computer players run the fortune automatically and shop without
			// a dialog.
			if(a.Income < 0) {
				if(a.Income < -1) {
					OverlapMode(eGAMEMODE.GM_MIKUJI,true);
					if(a.Income==-8)
						((GM_MIKUJI)gameMgr.CurrentMode).setMikujiMode(1);
					if(a.Income==-2)
						((GM_MIKUJI)gameMgr.CurrentMode).setMikujiMode(0);
					if(p.User==1)
						((GM_MIKUJI)gameMgr.CurrentMode).setAuto(true);
					
				}else if(a.Income == -1) {
					if(p.User == 0) {
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.ItemShop;
						OverlapMode(eGAMEMODE.GM_KORIN,true);
						((GM_KORIN)gameMgr.CurrentMode).setMPower(userPlayer.MPower);
		            }else{
			            COM_ItemShop(ply);
			            endTurn();
			            updateScore();
		            }
				}
				return;
			}
			// Free plot: offered when the player can afford it and was not stopped by a trap. A
			// computer decides in COM_Purchase, and the turn then ends after a half-second wait.
			if(a.Owner == 0) {		// 購入
				if(isEnoughMPower(ply) && !p.ForcedStop) {
					if(p.User == 0) {
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskFirst;
						OverlapMode(eGAMEMODE.GM_YSENODLG,true);
				        ((GM_YSENODLG)gameMgr.CurrentMode).setText("この土地にパワーを使いますか？");
					}else{
						COM_Purchase(ply);
						WaitStat(eGameStatus.EndTurn,0.5f);
					}
				}else{
					endTurn();
				}
			}else if(a.Owner == ((PlayerInfo)GI.entryInfo[ply]).ID) { // 買い増し
				// Own plot: further purchases stop at level 6.
				if(a.Value < 6 && isEnoughMPower(ply) && !p.ForcedStop) {
					if(p.User == 0) {
						((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskSecond;
					    OverlapMode(eGAMEMODE.GM_YSENODLG,true);
				        ((GM_YSENODLG)gameMgr.CurrentMode).setText("さらにパワーを使いますか？");
			        }else{
						COM_Purchase(ply);
						WaitStat(eGameStatus.EndTurn,0.5f);
					}
				}else{
					endTurn();
				}
			}else{ 							// 支払い or 御守り
				// Someone else's plot: holding item 2 cancels the rent and uses up the item.
				int du2 = isHavingItem(ply, 2);
				if(du2>=0) {
					Debug.Log("お守り発動");
					drawEffect(p.X, p.Y, 0);
					DeleteItem(p,du2);
					endTurn();
				}else{
					Debug.Log("ポイントロスト");
					short val = 0;
					p.bPaid = true;
					drawEffect(p.X, p.Y, 2);
					
					val = (short)OutgoCost(ply);
					PlayerInfo owner = getPlayerFromCharaID(a.Owner);
					Debug.Log("所有者：" + a.Owner + " x: " + owner.X + " Y:" + owner.Y);
                    drawPowerParticle(p.X, p.Y, owner.X, owner.Y, val);
					// Rent moves from payer to owner. The owner's entry is looked up by character
					// ID.
					int pidx = getEntryIDFromCharaID(a.Owner);
					((PlayerInfo)GI.entryInfo[pidx]).MPower += val;
					p.MPower -= val;
					updateScore();
 					// A payer below zero uses a spare life, else releases plots if it has plot
 					// worth, else is out. The human's cases go through dialogs and end the turn
 					// from there.
 					if(p.MPower < 0) {
	                    if(p.Left > 0) {
		                    drawEffect(p.X, p.Y, 0);
		                    p.Left --;
		                    p.MPower = CHARA_WIDTH;
		                    updateScore();
		                    endTurn();
	                    }else if(p.Mana > 0) {
							if(p.User==0) {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.MsgRelease;
								OverlapMode(eGAMEMODE.GM_OKDLG,true);
								((GM_OKDLG)gameMgr.CurrentMode).setText("パワーが足りません。<BR>土地を開放してパワーを補充してください。");
							}else{
								COM_Release(ply);
								endTurn();
							}
	                    }else{
	                    	if(p.User==0) {
								((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AskGameOver;
								OverlapMode(eGAMEMODE.GM_YSENODLG,true);
								((GM_YSENODLG)gameMgr.CurrentMode).setText("ゲームオーバーです。<BR>このゲームの経過を見ますか？");
							}else{
								if(!Defeated(ply)) {
									endTurn();
								}
							}
						}
					}else{
						if(p.User == 1) {
		                	Sprite chrSpr = getSpr("Chara" + p.ID);
		                	// After paying, a computer says a line one time in four.
		                	int sel = UnityEngine.Random.Range(0,4);
							if(sel == 0){
			                	OverlapMode(eGAMEMODE.GM_SRF,true);
			                	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].PAID);
							}
						}
						updateScore();
						endTurn();
					}
				}
			}
			// ForcedStop lasts only until this purchase check, so a trap only blocks buying on the
			// cell where it stopped the player.
			p.ForcedStop = false;
		}
		private void endTurn() {
		    // endTurn does nothing while a win or dropout flow is pending, so those states are not
		    // overwritten by a turn change.
		    if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.AdvWin) return;
		    if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.AdvDroppedout) return;
		    if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.WinLabel) return;
	        int plid = GI.nowTurn % GI.entryInfo.Count;
	        PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
	        // In story mode a payment this turn first leads to the paid scene; bPaid is cleared so
	        // the next endTurn call advances normally.
	        if(isStory && p.bPaid) {
		    	((PlayerInfo)GI.entryInfo[plid]).bPaid = false;
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvPaid;
    		} else {
		        // Eliminations take effect here: each player's alive copies GoingToBealive, which
		        // Defeated sets to false, so a player out mid-turn stays drawn until the turn
		        // passes.
		        foreach(PlayerInfo pl in GI.entryInfo) {
			        pl.alive = pl.GoingToBealive;
		        }
    			((TOHOPOLY)gameMgr).gi.nowTurn++;
    			((TOHOPOLY)gameMgr).gi.stat = eGameStatus.PrepareTurn;
			}
		}
	    
	    private int getEntryIDFromCharaID(int cid) {
		    int idx = -1;
		    for(int i=0;i<GI.entryInfo.Count;i++) {
			    if(((PlayerInfo)GI.entryInfo[i]).ID == cid) {
				    idx = i;
				    break;
			    }
		    }
		    return idx;
	    }
	    private AreaInfo getAreaInfo(int x, int y) {
		    // Grid to cell index on the 16-wide map, so (5,2) is 37. Returns null for a cell with
		    // no area.
		    int cid = x + y*16;
		    if(0>((TOHOPOLY)gameMgr).Cell[cid] || ((TOHOPOLY)gameMgr).Cell[cid] >= GI.areaInfo.Count) {
			    Debug.Log("getAreaInfo error");
			    return null;
		    }
		    return (AreaInfo)GI.areaInfo[((TOHOPOLY)gameMgr).Cell[cid]];
	    }
		/// <summary>
		/// Moves the player one cell. Returns true when the cell is a branch, where a human picks
		/// the way in GM_ASKWHICH and the move happens on return.
		/// </summary>
		private bool progressOneStep(int ply) {
			bool r = false;
			AreaInfo a = getAreaInfo(((PlayerInfo)GI.entryInfo[ply]).X, ((PlayerInfo)GI.entryInfo[ply]).Y);
			Debug.Log("area = "+a.Name + " " + a.Dir);
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			p.tmpTime = UnityEngine.Time.time;
			p.prevX = p.X;
			p.prevY = p.Y;
			// A single bit gives the one way on; any other value, including two or more bits, is a
			// branch.
			switch(a.Dir) { 
				case 1: p.X-=1;gameMgr.PlaySe("SE001",false);break;
				case 2: p.Y+=1;gameMgr.PlaySe("SE001",false);break;
				case 4: p.X+=1;gameMgr.PlaySe("SE001",false);break;
				case 8: p.Y-=1;gameMgr.PlaySe("SE001",false);break;
				case 3: // 2方のうちどちらかにしかいけない時
				case 5:
				case 7:
				default:
					r = true;
					if(p.User == 0) {
						setMapLocation(p.X, p.Y);
					    Sprite s = getSpr("CellOwner" + (a.ID.ToString("D3")));
					    Debug.Log("nowCell="+a.ID + " s "+(s.Info.rx+s.Info.X)+" "+(s.Info.ry+s.Info.Y));
					    // The choice dialog opens at the cell sprite's screen position, with one
					    // flag per allowed direction.
					    OverlapMode(eGAMEMODE.GM_ASKWHICH,s.Info.rx+s.Info.X,s.Info.ry+s.Info.Y,true);
					    bool n = (a.Dir & 8) > 0;
					    bool e = (a.Dir & 4) > 0;
					    bool s2 = (a.Dir & 2) > 0;
					    bool w = (a.Dir & 1) > 0;
					    ((GM_ASKWHICH)gameMgr.CurrentMode).setDir(n,e,s2,w);
					}else{
				    	ArrayList l = new ArrayList();
						if((a.Dir & 8) > 0) {
							l.Add(8);
						}
						if((a.Dir & 4) > 0) {
							l.Add(4);
						}
						if((a.Dir & 2) > 0) {
							l.Add(2);
						}
						if((a.Dir & 1) > 0) {
							l.Add(1);
						}
						int r2 = UnityEngine.Random.Range(0,l.Count);
						int re = int.Parse(l[r2].ToString());
						// At area 22, computer IDs 2, 8 and 6 override the random way when their
						// power is below the highest plot value on the board: ID 2 goes east (4),
						// IDs 8 and 6 go west (1).
						if(a.ID == 22) { // 金銀御殿分岐
							int maxval = 0;
							foreach(AreaInfo ai in GI.areaInfo) {
								int val = ai.NowVelue();
								if(maxval < val)
									maxval = val;
							}
							if(p.ID == 2 && p.MPower < maxval) {
								re = 4;
							}
							if(p.ID == 8 && p.MPower < maxval) {
								re = 1;
							}
							if(p.ID == 6 && p.MPower < maxval) {
								re = 1;
							}
						}
						switch(re) {
							case 1: p.X-=1;gameMgr.PlaySe("SE001",false);break;
							case 2: p.Y+=1;gameMgr.PlaySe("SE001",false);break;
							case 4: p.X+=1;gameMgr.PlaySe("SE001",false);break;
							case 8: p.Y-=1;gameMgr.PlaySe("SE001",false);break;
						}
					}
					break;
			}
			setMapLocation(p.X,p.Y);
			return r;
		}
	    /// <summary>
	    /// Pads s on the right with half the free space, then right-aligns it to width n, which
	    /// centres it. Example: "120" with n = 8 gives 2 spaces, then "   120  ".
	    /// </summary>
	    private string Centering(string s, int n) {
		    string str = s;
		    for(int i=0;i<(n-s.Length)/2;i++) str += " ";
		    return string.Format("{0,"+n+"}", str);
		}
	    private string getLandValueText(int aid) {
		    // Non-property cells show a label instead of a value: -2 and -8 have their own, and
		    // any other negative income shows SHOP.
		    string s = "SHOP";
		    AreaInfo a = (AreaInfo)GI.areaInfo[aid];
		    if(a.Income >= 0) {
	 		    s =	evalLandValue(aid).ToString();
 		    }else{
 		    	if(a.Income == -2) s= "LUCKY!";
				if(a.Income == -8) s = "ACCIDENT";
			}
		    return s;
	    }
		private int evalLandValue(int aid) {
			return evalLandValue(aid, false);
		}
		/// <summary>
		/// A plot's value is NowVelue, times 5 when one player owns every plot of its land type.
		/// Example: 3 plots of a type all owned by player 2 at 40 each give 200. An unowned plot
		/// never counts as a full set.
		/// </summary>
		private int evalLandValue(int aid, bool paying) {
			AreaInfo a = (AreaInfo)GI.areaInfo[aid];
			int mope = 0;
			int ownc = 0;
		    float mlt = 1;
			foreach(AreaInfo a2 in GI.areaInfo) {
				if(a2.Landatr == a.Landatr) {
					mope ++;
					if(a2.Owner == a.Owner && a2.Owner != 0) {
						ownc ++;
					}
				}
			}
			if(ownc == mope) {
				mlt = 5;
			}
			return (int)(a.NowVelue() * mlt);
		}
		private bool isMonopolied(int aid) {
			bool bMonopoly = false;
			AreaInfo a = (AreaInfo)GI.areaInfo[aid];
			int mope = 0;
			int ownc = 0;
			foreach(AreaInfo a2 in GI.areaInfo) {
				if(a2.Landatr == a.Landatr) {
					mope ++;
					if(a2.Owner == a.Owner && a2.Owner != 0) {
						ownc ++;
					}
				}
			}
			if(ownc == mope) {
				bMonopoly = true;
			}
			return bMonopoly;
		}
	    // パワー評価値を計算
		private void evalPlayerAsset(int pid) {
			PlayerInfo player = null;
			foreach(PlayerInfo a in GI.entryInfo) {
				if(a.ID == pid) {
					player = a;
					break;
				}
			}
			if(player == null) {
				return;
			}
			player.Mana = 0;
			foreach(AreaInfo a in GI.areaInfo) {
				if(a.Owner == pid) {
					player.Mana += a.NowVelue();
				}
			}
		}
		
		private bool Defeated(int ply) {
			bool r=false;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			drawEffect(p.X, p.Y, 4);
			gameMgr.PlaySe("SE004",false);
			drawEffect(p.X, p.Y, 4);
			// Only GoingToBealive is cleared here; endTurn copies it to alive.
			p.GoingToBealive = false;
			Debug.Log("脱落ID:"+p.ID);
			// A story dropout trigger sets the dropout scene, which endTurn then leaves alone.
			if(isStory && isFiredTrigger(eTrigger.TRIG_Dropout)) {
				((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvDroppedout;
			}
			int remRivals = 0;
			int remPlys = 0;
			// Counts players out or going out: remRivals counts computers only, remPlys everyone.
			// With four entries, three rivals out means the human wins, and three players out
			// including the human means a loss.
			foreach(PlayerInfo pl in GI.entryInfo) {
				if(!pl.alive || !pl.GoingToBealive) {
					if(pl.User != 0)
						remRivals ++;
				}
				if(!pl.alive || !pl.GoingToBealive) 
					remPlys ++;
			}
			if(remRivals == 3) {
				if(isStory) {
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.AdvWin;
				}else{
					((TOHOPOLY)gameMgr).gi.stat = eGameStatus.WinLabel;
				}
				r=true;
			}else if(remPlys == 3) {
				stat2 = eGameStatus.GameLose;
				OverlapMode(eGAMEMODE.GM_LABEL,true);
				((GM_LABEL)gameMgr.CurrentMode).setLabel(1);
				r = true;
			}
			return r;
		}

		
		private void checkTrap(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			// A carried stone (item 4) removes any trap on the cell and is used up; no trap effect
			// applies.
			int t = isHavingItem(ply,4); // 石
			if(a.item>0 && t>=0) {	// 石があったら
				drawEffect(p.X, p.Y, 0);
				DeleteItem(p, t);
				a.item = 0;
				DeleteDynamicSprite(p.X, p.Y);
				return;
			}
			switch(a.item) { // アイテムがあったら
				case 1: // 陰陽
					// Step is set to 1, and progress lowers it right after, so the player stops on
					// this cell. ForcedStop then blocks buying there.
					p.step = 1;
					p.ForcedStop = true;
					getSpr("StepNum").Info.Visible = false;
					a.item = 0;
					DeleteDynamicSprite(p.X, p.Y);
				break;
				case 3: // お神酒
					// Rest = 2: on the next frame calcStatus uses one rest to end this turn, and
					// the second skips the player's next turn. Movement stops, because step is
					// never used again this turn.
					p.Rest = 2;
					a.item = 0;
					getSpr("StepNum").Info.Visible = false;
					DeleteDynamicSprite(p.X, p.Y);
				break;
				case 17: // 神隠し
					// Each hit takes away one die. At zero the player rests as above and gets its
					// full dice back.
					p.DiceUseNum--;
					if(p.DiceUseNum<=0) {
						p.Rest = 2;
						p.DiceUseNum = p.DiceNum;
						getSpr("StepNum").Info.Visible = false;
					}
					a.item = 0;
					DeleteDynamicSprite(p.X, p.Y);
				break;
			}
		}
		
		private void checkIncomePoint(int ply) {
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			Debug.Log("インカムチェック P"+p.ID+"("+ply+"/ icp:"+p.IncomePoint+") " + a.Name + " aid:"+a.ID);
			// Landing on or passing the home cell pays 100 times the income rate.
			if(a.ID == p.IncomePoint) {
				p.MPower += (short)(CHARA_WIDTH*p.IncomeRate);
				drawEffect(p.X, p.Y, 0);
				updateScore();
			}
		}

    // COM
	    private int CheckRoute(int x, int y) {
		    ArrayList ar = new ArrayList();
		    AreaInfo ai;
		    for(int i=0;i<13;i++) {
			    ai = getAreaInfo(x,y);
			    if(i>1 && ai.Owner==0) {
				    Debug.Log("["+ar.Count + "]="+i);
				    ar.Add(i);
				}
			    if(ai.Dir == 1) x--;
			    else if(ai.Dir == 2) y++;
			    else if(ai.Dir == 4) x++;
			    else if(ai.Dir == 8) y--;
			    else break; // 分岐に着いたらそこまでで選ぶ
		    }
		    int r=-1;
		    if(ar.Count>0) {
			    int n = UnityEngine.Random.Range(0,ar.Count);
			    Debug.Log("r="+n);
			    r = int.Parse(ar[n].ToString());
			}
		    return r;
	    }

		private void BuildScreen() {
			for(int i=0;i<((TOHOPOLY)gameMgr).Cell.Length;i++) {
				if(((TOHOPOLY)gameMgr).Cell[i]>=0) {
					int aid = ((TOHOPOLY)gameMgr).Cell[i];
					int ix = i%16;
					int iy = i/16;
					Debug.Log("ix : "+ix+" iy : "+iy);
					CreateMapCell(aid, ix, iy);
				}
			}
		}
		private void BuildItem() {
			foreach(AreaInfo a in GI.areaInfo) {
				if(a.item>0) {
					InstallItem(a.mapx, a.mapy, a.item, false);
				}
			}
		}
		private void setMapLocation(int x, int y) {
			// Centre of a cell on the map, then the map offset that puts it at the centre of the
			// view. Each offset is clamped so the map's edges stay in view (from view size minus
			// map size up to 0).
			int locx = CELL_LEFT + x*122 - y*CELL_LEFTBACK + LAND_H + 128;
			int locy = CELL_TOP + y*122 + 120+80;
			
			int ox = gameMgr.idWidth/2 - locx;
			int oy = gameMgr.idHeight/2 - locy;
			
			if(0 < ox) ox = 0;
			if(ox < -(getSpr("Map").Info.Width - gameMgr.idWidth)) {
				ox = (gameMgr.idWidth - getSpr("Map").Info.Width);
            }
			
			if(0 < oy) oy = 0;
			if(oy < -(getSpr("Map").Info.Height - gameMgr.idHeight)) {
				oy = (gameMgr.idHeight - getSpr("Map").Info.Height);
            }
            getSpr("Map").Info.X = ox;
            getSpr("Map").Info.Y = oy;
			getSpr("Map").updateChildPosition(0,0);
		}
		/// <summary>
		/// Plays effect number no over the cell: the texture EffectNN is loaded into the Effect01
		/// sprite, and sound number no + 4 is played, so no = 2 plays SE006. calcStatus waits while
		/// it is visible.
		/// </summary>
		private void drawEffect(int x, int y, int no) {
			Sprite s = getSpr("Effect01");
			s.Info.X = CELL_LEFT + x*122 - y*CELL_LEFTBACK + LAND_H;
			s.Info.Y = CELL_TOP + y*122 + 32;
			s.Info.Visible = true;
			s.Info.AnimPos = 0;
			s.Info.AnimCount = 16;
			s.Info.AnimSpeed = 0;
			s._animetime = UnityEngine.Time.time;
			string eno = "Effect"+no.ToString("D2");
			Debug.Log(eno);
			gameMgr.ReloadTexture("Effect01",eno);
			s.Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["Effect01"];
			((Sprite)gameMgr.SM.sprOrder[(object)gameMgr.SM.MakeSprOrderName(getSpr("Effect01"))]).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist["Effect01"];
			gameMgr.PlaySe("SE"+(no+4).ToString("D3"),false);
		}
		private void drawAllMapCell() {
			for(int i=0;i<16;i++) {
				for(int j=0;j<9;j++) {
					drawMapCell(i,j);
				}
			}
		}
		private void drawMapCell(int x, int y) {
			int no = ((TOHOPOLY)gameMgr).Cell[x + y*16];
			if(no != -1) {
				drawMapCell(no);
			}
		}
		private void drawMapCell(int no) {
		}
		/// <summary>
		/// Each area gets three child sprites of the map: the owner tile (frame = owner ID, pixel
		/// hit test, hover handlers), the land-type label and the value text. Names end in the area
		/// ID as three digits, which the click and hover handlers parse back.
		/// </summary>
		private void CreateMapCell(int no, int ix, int iy) {
			{
				Sprite s;
				SpriteInfo spr = new SpriteInfo();
				spr.Name = "CellOwner" + (no.ToString("D3"));
				spr.Type = eSpriteType.ST_PLANE;
				spr.Parent = "Map";
				spr.File = "Owner";
				spr.Width = CELL_WIDTH;
				spr.Height = CELL_HEIGHT;
				spr.X = CELL_LEFT + ix*122 - iy*CELL_LEFTBACK ;
				spr.Y = CELL_TOP + iy*122;
				spr.Z = 200 + no;
				spr.Col = 4;
				spr.Cell = ((AreaInfo)GI.areaInfo[no]).Owner;
				spr.Visible = true;
				spr.Enabled = true;
				spr.PixelCheck = true;
				s = gameMgr.preCreateSprite(spr);
				s.OnLButtonDown = new Sprite._OnButtonDown(CellOnLButton);
				s.OnMouseHover = new Sprite._OnMouseHover(CellOnHover);
				s.OnMouseOut = new Sprite._OnMouseOut(CellOnMouseOut);
				gameMgr.createNewSprite(s);
				getSpr("Map").ChildList.Add(s);
			}
			// 表示する土地名
			{
				Sprite s;
				SpriteInfo spr = new SpriteInfo();
				spr.Name = "CellLand" + (no.ToString("D3"));
				spr.Type = eSpriteType.ST_PLANE;
				spr.Parent = "Map";
				spr.File = "Land";
				spr.Width = 138;
				spr.Height = 42;
				spr.X = CELL_LEFT + ix*122 - iy*CELL_LEFTBACK + LAND_H - 28;
				spr.Y = CELL_TOP + iy*122 + 120;
				spr.Z = 100 + no;
				spr.Col = 3;
				spr.Cell = ((AreaInfo)GI.areaInfo[no]).Landatr;
				spr.Visible = true;
				spr.Enabled = true;
				s = gameMgr.preCreateSprite(spr);
				s.OnLButtonDown = new Sprite._OnButtonDown(CellOnLButton);
				gameMgr.createNewSprite(s);
				getSpr("Map").ChildList.Add(s);
			}
			// 表示するマナの量
			{
				SpriteInfo spr = new SpriteInfo();
				spr.Name = "CellValue" + (no.ToString("D3"));
				spr.Type = eSpriteType.ST_TEXT;
				spr.Parent = "Map";
				spr.Width = 128;
				spr.Height = 40;
				spr.X = CELL_LEFT + ix*122 - iy*CELL_LEFTBACK + LAND_H -16;
				spr.Y = CELL_TOP + iy*122 + 120+6;
				spr.Z = 600 + no;
				spr.Visible = true;
				spr.Enabled = true;
				spr.Text = Centering(getLandValueText(no),8);
				spr.Alpha = 1;
				spr.Red = 0;
				spr.Green = 0;
				spr.Blue = 0;
				spr.FontEffect = eFontEffect.OUTLINE;
				spr.FontHeight = eFONTSIZE.FS_NORMAL;
				Sprite s = gameMgr.preCreateSprite(spr);
				s.OnLButtonDown = new Sprite._OnButtonDown(CellOnLButton);
				gameMgr.createNewSprite(s);
				getSpr("Map").ChildList.Add(s);
			}
		}
		/// <summary>
		/// Hovering an owner tile shows the area name, its value text and, if owned, the owner's
		/// name from playerInfo at owner ID - 1.
		/// </summary>
		public bool CellOnHover(object obj) {
		    getSpr("Popup").Info.Visible = true;
		    getSpr("PopupMsg").Info.Visible = true;
		    
			if(((Sprite)obj).Info.Name.IndexOf("CellOwner") >= 0) {
			    int aid = int.Parse(((Sprite)obj).Info.Name.Substring(9,3));
			    AreaInfo ai = (AreaInfo)GI.areaInfo[aid];
			    string s = ai.Name + "        マナ：" + getLandValueText(ai.ID);
			    if(ai.Owner>0) {
				    s += " " + ((TOHOPOLY)gameMgr).playerInfo[ai.Owner-1].CharaName;
			    }
			    getSpr("PopupMsg").Info.FontHeight = eFONTSIZE.FS_LARGE;
			    getSpr("PopupMsg").Info.Text = s; 
			}
			return true;
		}
		/// <summary>
		/// The popup stays open in MsgRelease or while alwaysPopup holds a prompt; otherwise
		/// leaving a cell hides it.
		/// </summary>
		public bool CellOnMouseOut(object obj) {
			if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.MsgRelease) {
				getSpr("Popup").Info.Visible = true;
				getSpr("PopupMsg").Info.Visible = true;
				getSpr("PopupMsg").Info.FontHeight = eFONTSIZE.FS_LARGE;
			}else if(!alwaysPopup) {
				getSpr("Popup").Info.Visible = false;
				getSpr("PopupMsg").Info.Visible = false;
	        }
			return true;
		}
		/// <summary>
		/// A press on any cell sprite starts dragging the map from the cursor position.
		/// </summary>
		public bool CellOnLButton(object obj) {
			getSpr("Map").bDrag = true;
			getSpr("Map").DragPos = gameMgr.ScrXY_IdXY(gameMgr.nowCursor);
			return true;
		}
		/// <summary>
		/// Moves the map by the cursor travel since the last move, clamped like setMapLocation.
		/// DragPos is updated each time, so each move applies only its own delta.
		/// </summary>
		public bool MapOnMouseMove(object obj) {
			Sprite map = getSpr("Map");
			if(map.bDrag) {
				Vector3 sub = (Vector3)obj - map.DragPos;
				int s1 = map.Info.X + (int)(sub.x);
				int s2 = map.Info.Y + (int)(sub.y);
				if(0 < s1) s1 =  0;
				if(s1 < -(getSpr("Map").Info.Width - gameMgr.idWidth)) {
					s1 = (gameMgr.idWidth - getSpr("Map").Info.Width);
	            }
				if(0 < s2) s2=0;
				if(s2 < -(getSpr("Map").Info.Height - gameMgr.idHeight)) {
					s2 = (gameMgr.idHeight - getSpr("Map").Info.Height);
	            }
				map.Info.X = s1;
				map.Info.Y = s2;
				map.DragPos = (Vector3)obj;
				map.updateChildPosition(0,0);
			}
			return true;
		}
		/// <summary>
		/// Removes every sprite whose key contains DynSpr after the first character, from both the
		/// sprite table and the order table, and restarts the numbering.
		/// </summary>
		private void ParticleDeleteAll() {
			DynSprNo = 0;
			System.Collections.ArrayList ar = new System.Collections.ArrayList();
			foreach(string s in gameMgr.SM.spr.Keys) {
				if(s.IndexOf("DynSpr")>0) {
					ar.Add(s);
				}
			}
			foreach(string s in ar) {
				gameMgr.SM.spr.Remove(s);
			}
			ar = new ArrayList();
			foreach(string s in gameMgr.SM.sprOrder.Keys) {
				if(s.IndexOf("DynSpr")>0) {
					ar.Add(s);
				}
			}
			foreach(string s in ar) {
				gameMgr.SM.sprOrder.Remove(s);
			}
		}
		/// <summary>
		/// Old particles are cleared first. One large particle is drawn per 100 power and one small
		/// per remaining 10: 345 gives 3 large and 4 small.
		/// </summary>
		private void drawPowerParticle(int x, int y, int dx, int dy, int pow) {
			ParticleDeleteAll(); // 消してないと生成したのが残ってしまう
			int PowWidthNum = pow / CHARA_WIDTH;
			int PowWidthRemain = (pow % CHARA_WIDTH)/10;
			for(int i=0;i<PowWidthNum;i++) {
				CreateDynamicSprite(x,y,dx,dy,"Power2",24,24);
			}
			for(int i=0;i<PowWidthRemain;i++) {
				CreateDynamicSprite(x,y,dx,dy,"Power1",12,12);
			}
		}
		private void CreateDynamicSprite(int x, int y, int dx, int dy, string texname, int w, int h) {
            SpriteInfo spr = new SpriteInfo();
            spr.Name = "DynSpr" + DynSprNo;
            DynSprNo++;
            spr.Type = eSpriteType.ST_PLANE;
            spr.Parent = "Map";
            spr.File = texname;
            spr.Width = w;
            spr.Height = h;
            spr.X = CELL_LEFT + x*122 - y*CELL_LEFTBACK + LAND_H + CELL_LEFTBACK;
            spr.Y = CELL_TOP + y*122 + 32 + 60;
            spr.Z = 8000 + (DynSprNo);
		    spr.Visible = true;
		    spr.Enabled = true;
            
            Sprite s = gameMgr.preCreateSprite(spr);
            // Each particle travels from the payer's cell to the owner's cell over 2 seconds.
            s.setParticle(CELL_LEFT + dx*122 - dy*CELL_LEFTBACK + LAND_H + CELL_LEFTBACK, CELL_TOP + dy*122 + 32 + 60, 2f);
			gameMgr.createNewSprite(s);
			getSpr("Map").ChildList.Add(s);
			getSpr("Map").updateChildPosition();
		}
		public void CreateDynamicSprite(int x, int y, int n) {
		    if(n >= 0) {
	            SpriteInfo spr = new SpriteInfo();
	            // Item sprites are named by grid position, so (5,2) is "ItemSpr0502". A cell holds
	            // at most one item sprite, and DeleteDynamicSprite finds it by that name. A
	            // negative n deletes instead.
	            spr.Name = "ItemSpr" + x.ToString("D2") + y.ToString("D2");
	            spr.Type = eSpriteType.ST_PLANE;
	            spr.Parent = "Map";
	            spr.File = "Item";
	            spr.Width = LAND_H;
	            spr.Height = LAND_H;
			    spr.Col = 8;
			    spr.Cell = n;
	            spr.X = CELL_LEFT + x*122 - y*CELL_LEFTBACK + CELL_LEFT;
	            spr.Y = CELL_TOP + y*122 + LAND_H - 16;
	            spr.Z = 8000 + x + y*16;
			    spr.Visible = true;
			    spr.Enabled = true;
	            Sprite s = gameMgr.preCreateSprite(spr);
	            spr.Z = 8000 + x + y*16;
	            spr.Z += (ZOrder * 10000);
	            gameMgr.createNewSprite(eGAMEMODE.GM_GAMEBOARD, s);
	            s.Info.Affiliation = UID;
	            getSpr("Map").ChildList.Add(s);
	            getSpr("Map").updateChildPosition();
		    }else{ // アイテムを削除する場合
		        DeleteDynamicSprite(x,y);
			}
		}
		public void DeleteDynamicSprite(int x, int y) {
			Sprite dst = getSpr("ItemSpr" + x.ToString("D2") + y.ToString("D2"));
			getSpr("Map").ChildList.Remove(dst);
			getSpr("Map").updateChildPosition();
			gameMgr.deleteSprite(dst);
		}
		/// <summary>
		/// Places an item sprite on the first area with the given name.
		/// </summary>
		public void CreateDynamicItem(string areaname, int n) {
			foreach(AreaInfo a in GI.areaInfo) {
				if(a.Name == areaname) {
					CreateDynamicSprite(a.mapx, a.mapy, n);
					break;
				}
			}
		}
		// アイテム

		public bool ItemOnMouseHover(object obj) {
			Sprite s = (Sprite)obj;
			if(s.Info.Visible) {
				getSpr("ItemCur").Info.Visible = true;
				getSpr("ItemCur").Info.X = s.Info.X;
			}
			return true;
		}
		public bool ItemOnMouseOut(object obj) {
			getSpr("ItemCur").Info.Visible = false;
			return true;
		}

		/// <summary>
		/// The item is taken from slot n of the player at index ply, and its effect is applied to that
		/// player. Traps are placed on the cell the player left.
		/// </summary>
		public bool ItemOnLClick(int ply, int n) {
		    PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			if(((TOHOPOLY)gameMgr).gi.stat == eGameStatus.WaitCommand) {
				int it = p.item[n];
				switch(it) {
					case 1: // 陰陽玉
					case 3: // お神酒
					case 17:// 神隠し
						AreaInfo a = getAreaInfo(p.prevX, p.prevY);
						if(a.item == 0) {
							InstallItem(p.prevX, p.prevY, it);
							drawEffect(p.prevX, p.prevY, 1);
							DeleteItem(p, n);
						}
						break;
					// Returns the player to its start and goes to push checking there, so the
					// start cell's collision and purchase are handled.
					case 5: // 天狗の羽
						p.X = p.StartX;
						p.Y = p.StartY;
						drawEffect(p.X, p.Y, 2);
						DeleteItem(p, n);
		                ((TOHOPOLY)gameMgr).gi.stat = eGameStatus.CheckPushing;
		                PushChara = ply;
					break;
					case 6:
					case 7:
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
					case 16: // お札
						// Charms 6 to 16 reserve rolls 2 to 12 for the next roll: charm 9 gives 7.
						p.ReservedDice = it - 6 + 2; // 2-12
						drawEffect(p.X, p.Y, 2);
						DeleteItem(p, n);
					break;
				}
			}
			return true;
		}
		/// <summary>
		/// Places trap n on the cell's area and its sprite; the single-argument form plays the
		/// placing sound.
		/// </summary>
		public void InstallItem(int x, int y, int n) {
			InstallItem(x, y, n, true);
		}
		public void InstallItem(int x, int y, int n, bool se) {
			Debug.Log("InstallItem x:" + x + " y:"+ y + " n:" + n);
			AreaInfo a = getAreaInfo(x,y);
			a.item = n;
			CreateDynamicSprite(x, y, n);
			if(se)
				gameMgr.PlaySe("se011",false);
		}
		/// <summary>
		/// Clears slot n, then one pass over slots 0 to 2 pulls each next item into an empty slot.
		/// Example: deleting slot 0 of [3,5,7,0] gives [5,7,0,0].
		/// </summary>
		public void DeleteItem(PlayerInfo p, int n) {
			p.item[n] = 0;
			for(int i=0;i<3;i++) {
				if(p.item[i] == 0) {
					p.item[i] = p.item[i+1];
					p.item[i+1] = 0;
				}
			}
			updateItem();
		}
		
		private void setPosCharaSpr(int no) {
		    PlayerInfo chr = (PlayerInfo)GI.entryInfo[no];
		    Sprite s = getSpr("Chara" + chr.ID);
		    int plid = GI.nowTurn % GI.entryInfo.Count;
		    // Alive characters bob on a sine of their angle, which rises 10 degrees a frame, with
		    // 8 pixels of swing for the turn player and 3.2 for others. Resting ones sit 16 pixels
		    // lower without bobbing.
		    float mlt = 0.4f;
		    if(plid == no) {
				mlt = 1f;
		    }
		    if(chr.alive) {
		    	s.Info.Visible = true;
			    if(chr.Rest == 0) {
				    chr.degree += 10;
				    if(chr.degree > 360) chr.degree-=360;
				    s.Info.X = CELL_LEFT+chr.X*122-chr.Y*CELL_LEFTBACK + 78;
				    s.Info.Y = CELL_TOP+chr.Y*122+40 + (short)(Mathf.Sin(Mathf.Deg2Rad*chr.degree) *8*mlt) - 40;
			    }else{
				    s.Info.X = CELL_LEFT+chr.X*122-chr.Y*CELL_LEFTBACK + 78;
				    s.Info.Y = CELL_TOP+chr.Y*122+40 + 16 -40;
			    }
		    }else{
		    	s.Info.Visible = false;
		    }
		}
		/// <summary>
		/// Refreshes the owner frame and value text of one area. When its land type is now a full
		/// set, the other plots of that type are refreshed too, since their values rose ×5.
		/// </summary>
		private void updateCell(int no) {
			Debug.Log("updateCell "+no);
			Sprite s = getSpr("CellOwner"+(no.ToString("D3")));
			s.Info.Cell = ((AreaInfo)GI.areaInfo[no]).Owner;
			
			s = getSpr("CellValue"+(no.ToString("D3")));
			s.Info.Text = Centering(getLandValueText(no),8);
			if(isMonopolied(no)) {
				foreach(AreaInfo a in GI.areaInfo) {
					if(((AreaInfo)GI.areaInfo[no]).Landatr == a.Landatr && a.ID != no) {
						s = getSpr("CellValue"+(a.ID.ToString("D3")));
						s.Info.Text = Centering(getLandValueText(a.ID),8);
					}
				}
			}
		}
		private void updateScore() {
		// スコアパネル
			for(int i=0;i<System.Math.Min(GI.entryInfo.Count,4);i++) {
				getSpr("ScorePanel"+(i+1)).Info.X = i*201;
				getSpr("ScorePanel"+(i+1)).Info.Y = 0;
				getSpr("ScorePanel"+(i+1)).Info.Enabled = true;
				getSpr("ScorePanel"+(i+1)).Info.Visible = true;
				getSpr("Score"+(i+1)).Info.Enabled = true;
				getSpr("Score"+(i+1)).Info.Visible = true;
				getSpr("Score"+(i+1)).Info.FontHeight = eFONTSIZE.FS_NORMAL;
				getSpr("Score"+(i+1)).Info.Text = ((PlayerInfo)GI.entryInfo[i]).MPower.ToString();
				getSpr("Mana"+(i+1)).Info.Enabled = true;
				getSpr("Mana"+(i+1)).Info.Visible = true;
				getSpr("Mana"+(i+1)).Info.FontHeight = eFONTSIZE.FS_NORMAL;
				getSpr("Mana"+(i+1)).Info.Text = ((PlayerInfo)GI.entryInfo[i]).Mana.ToString();
				for(int j=0;j<2;j++) {
					getSpr("Star"+(i+1)+"_"+(j+1)).Info.Visible = false;
				}
				for(int j=0;j<System.Math.Min((int)((PlayerInfo)GI.entryInfo[i]).Left,2);j++) {
					getSpr("Star"+(i+1)+"_"+(j+1)).Info.Visible = true;
				}
				getSpr("ScorePanel"+(i+1)).updateChildPosition();
			}
			updateItem();
		}
		private void updateItem() {
			PlayerInfo p = null;
			// Shows the item slots of the first human entry; if there is none, the last entry's
			// items are shown.
			for(int i=0;i<GI.entryInfo.Count;i++) {
				p = (PlayerInfo)GI.entryInfo[i];
				if(p.User == 0)
					break;
			}
			if(p != null) {
				for(int i=0;i<4;i++) {
					if(p.item[i] > 0) {
						getSpr("Item"+(i+1)).setEnabled(true);
						getSpr("Item"+(i+1)).Info.Visible = true;
						getSpr("Item"+(i+1)).Info.Cell = p.item[i];
					}else{
						getSpr("Item"+(i+1)).Info.Visible = false;
					}
				}
			}
		}
		
		// シナリオ
	    public void LoadScn() {
		    // The scenario is chosen by the human's character ID.
		    string sc = "TOHO" + ((TOHOPOLY)gameMgr).gi.userID;
			gameMgr.scrCtrl.loadScenario(sc);
	    }
		private bool isFiredTrigger(eTrigger trig) {
			int plid = GI.nowTurn % GI.entryInfo.Count;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			// A trigger fires when the scenario can jump to a label named like the trigger.
			return gameMgr.scrCtrl.isJumpable(trig.ToString());
		}
		private string getLabelName(eTrigger trig) {
			int plid = GI.nowTurn % GI.entryInfo.Count;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			return trig.ToString();
		}
		/// <summary>
		/// Writes the story variables a scene reads: the turn player's ID, area, round and entry
		/// index, the trigger name, and one position variable per character ID 1 to 4, set to -1
		/// when that character is out.
		/// </summary>
		public void setFlags(eTrigger trig) {
		    if(!isStory) return;
			int tn = GI.nowTurn / GI.entryInfo.Count;
			int plid = GI.nowTurn % GI.entryInfo.Count;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
			AreaInfo a = getAreaInfo(p.X, p.Y);
			gameMgr.scrCtrl.setValue("Chara",p.ID.ToString());
			gameMgr.scrCtrl.setValue("Area",a.ID.ToString());
			gameMgr.scrCtrl.setValue("Turn",tn.ToString());
			gameMgr.scrCtrl.setValue("plturn",plid.ToString());
			gameMgr.scrCtrl.setValue("trig",trig.ToString());
			Debug.Log("Chara "+p.ID+" Area "+a.ID + " Turn " + tn + " plturn "+plid + " trig "+trig);
			for(int i=0;i<GI.entryInfo.Count;i++) {
				PlayerInfo plyr = (PlayerInfo)GI.entryInfo[i];
				AreaInfo plra = getAreaInfo(plyr.X, plyr.Y);
				switch(plyr.ID) {
					case 1:
					if(plyr.alive)
						gameMgr.scrCtrl.setValue("ReimuPos", plra.ID.ToString());
					else
						gameMgr.scrCtrl.setValue("ReimuPos", "-1");
					break;
					case 2:
					if(plyr.alive)
						gameMgr.scrCtrl.setValue("SanaePos", plra.ID.ToString());
					else
						gameMgr.scrCtrl.setValue("SanaePos", "-1");
					break;
					case 3:
					if(plyr.alive)
						gameMgr.scrCtrl.setValue("AyaPos", plra.ID.ToString());
					else
						gameMgr.scrCtrl.setValue("AyaPos", "-1");
					break;
					case 4:
					if(plyr.alive)
						gameMgr.scrCtrl.setValue("SakuyaPos", plra.ID.ToString());
					else
						gameMgr.scrCtrl.setValue("SakuyaPos", "-1");
					break;
				}
			}
		}
		
		// COM
		private void COM_Purchase(int ply) {
			Debug.Log("COM購入");
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			// Think_Purchase decides. The level only rises when the plot was already owned, capped
			// at 6.
			if(Think_Purchase(ply)) {
				drawEffect(p.X, p.Y, 1); // 購入エフェクト
				AreaInfo a = getAreaInfo(p.X,p.Y);
				p.MPower -= (short)(a.NowVelue()*p.BuyRate);
				p.Mana += (a.NowVelue());
				if(a.Owner != 0 && a.Value < 6) {
					a.Value += (p.BuyPower);
					if(a.Value>6) a.Value = 6;
					evalPlayerAsset(a.Owner);
				}
				a.Owner = p.ID;
				updateCell(a.ID);
				updateScore();
				if(isStory) {
					gameMgr.scrCtrl.setValue("Own" + a.Name, p.ID.ToString());
				}
                Sprite chrSpr = getSpr("Chara" + p.ID);
                // After deciding, the computer says one of two lines with one chance in four each.
                int sel = UnityEngine.Random.Range(0,4);
				if(sel == 0){
                	OverlapMode(eGAMEMODE.GM_SRF,true);
                	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].BUY1);
					Debug.Log("BUY1 ("+p.ID+") " + ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].BUY1);
					
				}
				if(sel == 1){
                	OverlapMode(eGAMEMODE.GM_SRF,true);
                	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].BUY2);
					Debug.Log("BUY2 ("+p.ID+") " + ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].BUY2);
					
				}
			}else{
                Sprite chrSpr = getSpr("Chara" + p.ID);
                int sel = UnityEngine.Random.Range(0,4);
				if(sel == 0){
                	OverlapMode(eGAMEMODE.GM_SRF,true);
                	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].NOTBUY1);
					Debug.Log("NOBUY1 ("+p.ID+") " + ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].NOTBUY1);
				}
				if(sel == 1){
                	OverlapMode(eGAMEMODE.GM_SRF,true);
                	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].NOTBUY2);
					Debug.Log("NOBUY2 ("+p.ID+") " + ((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].NOTBUY2);
				}
			}
		}
		private void COM_Release(int ply) {
			Debug.Log("COM開放");
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			// Releases the most valuable own plot, refunding half its value at level 0, until
			// power is no longer negative. With no plot left to release, the player is out and the
			// loop stops.
			while(p.MPower < 0) {
				int aid = Think_Release(p.ID);
				Debug.Log("Think_Release : " + aid);
				drawEffect(p.X, p.Y, 3);
			    if(aid == -1) {
				    Debug.Log("開放できる土地なし");
				    Defeated(ply);
				    updateScore();
				    break;
			    }
	            AreaInfo a = (AreaInfo)GI.areaInfo[aid];
				a.Owner = 0;
				a.Value = 0;
				if(isStory) {
					gameMgr.scrCtrl.setValue("Own" + a.Name, "0");
				}
				short add = (short)(a.NowVelue()/2);
				p.MPower += add;
				evalPlayerAsset(p.ID);
				updateCell(a.ID);
				updateScore();
			}
		}
		// お札などの効果のため、アイテム番号を指定したら何番目にあるか調べる。
		private int isHavingItem(int ply, int no) {
			int isFoundNo = -1;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			for(int i=0;i<4;i++) {
				if(p.item[i] == no) {
					isFoundNo = i;
				}
			}
			return isFoundNo;
		}
		
		private void COM_ItemUse(int ply) {
			int n;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
// 陰陽玉
			n = isHavingItem(ply, 1);
			if(n >= 0) {
				Debug.Log("ComItemUse 陰陽玉");
				AreaInfo a = getAreaInfo(p.prevX, p.prevY);
				// Trap 1 is placed only when the previous cell is the computer's own plot and is
				// empty.
				if(a.item == 0 && a.Owner == p.ID) { // 自分の土地にあるなら使用する
					ItemOnLClick(ply, n);
				}
			}
// お神酒
			n = isHavingItem(ply, 3);
			if(n >= 0) {
				Debug.Log("ComItemUse お神酒");
				AreaInfo a = getAreaInfo(p.prevX, p.prevY);
				if(a.item == 0 && UnityEngine.Random.Range(0,10) == 0) { // 確立で使用する
					ItemOnLClick(ply, n);
				}
			}
// 天狗の羽
			n = isHavingItem(ply, 5);
			// The feather is used if any trap lies on the current cell or within the next 11
			// one-way cells.
			if(n >= 0) {
				Debug.Log("ComItemUse 天狗の羽");
				bool bYes = false;
				int x = p.X;
				int y = p.Y;
				for(int i=0;i<12;i++) {
					AreaInfo a = getAreaInfo(x, y);
					if(a.item != 0) {
						bYes = true;
					}
					if(a.Dir == 8) {
						y--;
					}else if(a.Dir == 4) {
						x++;
					}else if(a.Dir == 2) {
						y++;
					}else if(a.Dir == 1) {
						x--;
					}else break;
				}
				if(bYes) { // 先に爆弾がひとつでもあったら使用する
					ItemOnLClick(ply, n);
				}
			}
// お札を先に使うか？
			bool bDIceItem = false;
		    ArrayList l1 = new ArrayList();
		    ArrayList l2 = new ArrayList();
			for(int i=6;i<=16;i++){ // 2-12 : 6-16
				l1.Add(0);
				l2.Add(0);
			}
			l2.Add(0); l2.Add(0);	// l2 is indexed by the distance, 0 to 12
			for(int i=0;i<4;i++){
				if(p.item[i] >= 6 && p.item[i] <= 16) { // このお札を持っていたら
					l1[p.item[i]-6] = 1;
					bDIceItem = true;
				}
			}
			if(bDIceItem) {
				Debug.Log("ComItemUse お札");
				int x = p.X;
				int y = p.Y;
				for(int i=0;i<l2.Count;i++){ // その先にある台座と、その先にある空いているTileを調べる
					AreaInfo a = getAreaInfo(x, y);
					if(a.item != 0) {
						if(a.Owner == 0 || a.Owner == p.ID) {
							l2[i] = 1;
						}
					}
					if(a.Dir == 8) {
						y--;
					}else if(a.Dir == 4) {
						x++;
					}else if(a.Dir == 2) {
						y++;
					}else if(a.Dir == 1) {
						x--;
					}else break;
				}
				for(int i=6;i<=16;i++) {
					int al = 0;
					if(i-6 < l1.Count) {
						al = (int)l1[i-6];
					}else{
						Debug.Log("al count error i="+i);
					}
					int bl = 0;
					// Charm i gives a roll of i-4, so its target is the path cell at that distance.
					if((i-4) < l2.Count) {
						bl = (int)l2[i-4];
					}else{
						Debug.Log("bl count error i="+i);
					}
					// A charm is used when one is held and its roll would land on a flagged cell.
					// Example: holding charm 9 and an item 7 cells ahead.
					if(al == 1 && bl == 1) {
						n = isHavingItem(ply,i);
						ItemOnLClick(ply, n);
					}
				}
			}
			// 神隠し
			n = isHavingItem(ply, 17);
			if(n >= 0) {
				Debug.Log("ComItemUse 神隠し");
				AreaInfo a = getAreaInfo(p.prevX, p.prevY);
				if(a.item == 0 && UnityEngine.Random.Range(0,10) == 0) { // 確立で使用する
					ItemOnLClick(ply, n);
				}
			}
		}
		private void COM_ItemShop(int ply) {
			int theSlot = -1;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			// Picks from 1 to 17, as the shop offers them. Charm 6 (a roll of 2) is swapped for
			// players with more than two dice, and one-die players never get charms above 10.
			int item = UnityEngine.Random.Range(1,18);
			if(p.DiceNum > 2 && item==6) {
				item = 7;
			}
			if(p.DiceNum == 1 && 11 <= item && item <= 16) {
				item = UnityEngine.Random.Range(6,11);
			}
			// Takes the last empty slot; -1 means the slots are full and nothing is bought.
			for(int i=0;i<4;i++) {
				if(p.item[i]==0) {
					theSlot = i;
				}
			}
    	    Sprite chrSpr = getSpr("Chara" + p.ID);
			if(p.MPower >= (int)((TOHOPOLY)gameMgr).gi.itemCost[item] && theSlot != -1) {
               	OverlapMode(eGAMEMODE.GM_SRF,true);
               	// The line includes the item's name from the language table at item + 13.
               	string srfstr = string.Format(((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].ITEMBUY,((TOHOPOLY)gameMgr).langMsg[item+13].Japanese);
               	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, srfstr);
				int n = int.Parse(((TOHOPOLY)gameMgr).gi.itemCost[item].ToString());
				p.MPower -= (short)n;
				p.item[theSlot] = item;
				
				int k = (int)((TOHOPOLY)gameMgr).gi.itemCost[item];
				// Each purchase raises that item's price by its base price, as for the human.
				k += ItemCost[item];
				((TOHOPOLY)gameMgr).gi.itemCost[item] = k;
				
			}else{
               	OverlapMode(eGAMEMODE.GM_SRF,true);
               	string srfstr = (((TOHOPOLY)gameMgr).TmplSrf[p.ID - 1].ITEMNOTBUY);
               	((GM_SRF)gameMgr.CurrentMode).setSrf(chrSpr.Info.rx+chrSpr.Info.X, chrSpr.Info.ry+chrSpr.Info.Y, srfstr);
			}
		}
		
		
		private bool Think_Purchase(int ply) {
			bool r = false;
			PlayerInfo p = (PlayerInfo)GI.entryInfo[ply];
			AreaInfo a = getAreaInfo(p.X,p.Y);
			switch(p.ID) {
				// Buying rules per character ID. IDs 2, 4 and 5 always buy a plot whose land type
				// is flagged by checkAvailableSameArea. When nothing is flagged (c <= 1), ID 2
				// buys anyway, ID 4 needs the value below half its power, and ID 5 needs the
				// dearest rival value plus this one below its power.
				case 2: //「早苗」は、同じ地域に自分の未所有地がある場合、同色（界隈）の別地域パワーが使用パワー以上ある場合ならば必ず地鎮祭を使用する。
					uint c = checkAvailableSameArea(p.ID);
					if((c & (1<<a.Landatr)) != 0) {
						r = true;
					}else if(c <= 1) {
						r = true;
					}
				break;
				case 1: // 「霊夢」は、自パワーの25%（1/4）以下を賽銭に使用する。
					// ID 1 buys when the value is below a quarter of its power. ID 3 always buys,
					// ID 6 uses the ID 5 sum test alone, ID 7 buys below half its power, and ID 8
					// buys above the board average.
					if(evalLandValue((int)a.ID) < p.MPower*0.25f) {
						r = true;
					}
				break;
				case 3: // 「文」
					r = true;
				break;
				case 4: // 「咲夜」
					c = checkAvailableSameArea(p.ID);
					if((c & (1<<a.Landatr)) != 0) {
						r = true;
					}else if(c <= 1 && evalLandValue((int)a.ID) < p.MPower*0.5f) {
						r = true;
					}
				break;
				case 5: // 「衣玖」は別地域キープ型なので別色（界隈）にも地鎮する。
					c = checkAvailableSameArea(p.ID);
					if((c & (1<<a.Landatr)) != 0) {
						r = true;
					}else if(c <= 1 && (getMaxLandValue(p.ID) + evalLandValue((int)a.ID)) < p.MPower) {
						r = true;
					}
				break;
				case 6: // 「椛」は別地域キープ型なので別色（界隈）にも地鎮する。
					if((getMaxLandValue(p.ID) + evalLandValue((int)a.ID)) < p.MPower) {
						r = true;
					}
				break;
				case 7: // 「チルノ」は、安い土地を大量に買い込みキープしながら有利に進む。
					if(evalLandValue((int)a.ID) < p.MPower*0.5f) {
						r = true;
					}
				break;
				case 8: // 「萃香」
					if(averageLandValue() < evalLandValue((int)a.ID)) {
						r = true;
					}
				break;
			}
			return r;
		}
		/// <summary>
		/// Bit t is set when the player owns a plot of land type t and another plot of that type is
		/// still free. Example: an own type-3 plot plus a free type-3 plot give bit 3, value 8.
		/// </summary>
		private uint checkAvailableSameArea(int pid) { // 地域をビットで所有していたら1を帰す
			uint checked1 = 0;
			uint checked2 = 0;
			foreach(AreaInfo a in GI.areaInfo) {
				if(a.Owner == pid) {
					foreach(AreaInfo b in GI.areaInfo) {
						if(a==b) continue;
						if(a.Landatr == b.Landatr && b.Owner == 0) {
							checked1 |= (uint)(1<<a.Landatr); // 地域数は最大12 // ビットで判定
						}
					}
				}
				if(a.Owner == 0) {
					checked2 |= (1u<<a.Landatr);
				}
 			}
			return (checked1 & checked2);
		}
		/// <summary>
		/// Integer mean of land values over every area, special cells included.
		/// </summary>
		private int averageLandValue() {
			int val = 0;
			foreach(AreaInfo a in GI.areaInfo) {
				val += evalLandValue((int)a.ID);
			}
			return val/GI.areaInfo.Count;
		}
		
		/// <summary>
		/// Highest land value among areas not owned by pid, free ones included; 0 if none.
		/// </summary>
		private int getMaxLandValue(int pid) {
			int val = 0;
			foreach(AreaInfo a in GI.areaInfo) {
				if(pid == a.Owner) continue;
				int val2 = evalLandValue((int)a.ID);
				if(val < val2) {
					val = val2;
				}
			}
			return val;
		}
		
		/// <summary>
		/// Picks the own plot with the highest land value. A plot must exceed 0 to be chosen, so -1
		/// means none qualifies. In story mode the last own plot with affiliation 12 replaces that
		/// choice.
		/// </summary>
		private int Think_Release(int id) {
			int ret = -1;
			int mvalue = 0;
			
			int hit = id;
		switch(hit) { // 手札を順に評価
			case 1: // 霊夢
			case 2: // 早苗
			case 3: // 文
			case 4: // 咲夜
			case 5: // 衣玖
			case 6: // 椛
			case 7: // チルノ
			case 8: // 萃香
				foreach(AreaInfo a in GI.areaInfo) {
					if(id == a.Owner) {
        				int c = evalLandValue((int)a.ID);
        				if(mvalue < c) {
        					mvalue = c;
        					ret = a.ID;
    					}
    				}
				}
				if(isStory) {
					foreach(AreaInfo a in GI.areaInfo) { // 家王様の土地を優先的に返す
						if(id == a.Owner && a.Affiliation == 12) {
							ret = a.ID;
						}
					}
				}
			break;
		}
			return ret;
		}
		
// ロード
	    public void LoadGameOperate() {
			// the loaded game's human and panel faces, as OnStart sets them
			for(int k=0;k<GI.entryInfo.Count;k++) {
				if(((PlayerInfo)GI.entryInfo[k]).User == 0) userPlayer = (PlayerInfo)GI.entryInfo[k];
				getSpr("ScorePanel"+(k+1)).Info.Cell = ((PlayerInfo)GI.entryInfo[k]).ID-1;
			}
			// A saved story line resumes its scene at that line; otherwise the map is centred on
			// the turn player. Every cell and score is then redrawn from the loaded data.
			if(((TOHOPOLY)gameMgr).gi.advLine > 0) {
				int line = ((TOHOPOLY)gameMgr).gi.advLine;	// SetScrCtrl starts the line at 0
				OverlapMode(eGAMEMODE.GM_ADV,true);
				((GM_ADV)gameMgr.CurrentMode).SetScrCtrl(gameMgr.scrCtrl);
				((GM_ADV)gameMgr.CurrentMode).GlobalJump(line);
		    }else{
			    int plid = GI.nowTurn % GI.entryInfo.Count;
			    PlayerInfo p = (PlayerInfo)GI.entryInfo[plid];
				setMapLocation(p.X, p.Y);
			}
			foreach(AreaInfo a in GI.areaInfo) {
				updateCell(a.ID);
			}
			updateScore();
		}
}
