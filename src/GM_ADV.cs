/*
 * Runs a scripted adventure scene as a game mode. SetScrCtrl attaches a ScriptCtrl and registers
 * the script's functions and named values. Each frame, OnUpdate executes the script while actMode
 * is PROCESS. When a script function sets WAITTIME or WAITUSER, the script pauses until a timer
 * expires, a click, the auto timer, Ctrl or skip resumes it. Script functions put the speaker
 * name, message and standing pictures on named sprites and append each message to the history.
 * Button clicks and the results of overlapped dialogs open the system, save/load, config, history
 * and yes/no modes, or end the scene through RemoveMode.
 */
using UnityEngine;
using System.Collections;
using System;

public class GM_ADV : GameMode
{
	/// <summary>
	/// Must be set through SetScrCtrl before OnUpdate reaches PROCESS, because Init and execute
	/// dereference it.
	/// </summary>
	private		ScriptCtrl		scrCtrl;
	/// <summary>
	/// Drives OnUpdate: PROCESS runs the script, WAITTIME waits for reactTime, and WAITUSER waits
	/// for input or for the auto or skip path.
	/// </summary>
	private		eAdvMode		actMode;
	/// <summary>
	/// Absolute Time.time deadline for WAITTIME; -1 when no wait is pending.
	/// </summary>
	private		float			reactTime = -1.0f;
	private		bool			skipMode;
	/// <summary>
	/// Absolute time of the next auto-advance; any value at or below 0 means auto mode is off.
	/// </summary>
	private		float			autoMode = -1.0f;
	
	/// <summary>
	/// Set by SysBtn and consumed at the start of the next OnUpdate, so the system dialog opens
	/// from the update rather than from the click handler.
	/// </summary>
	private		bool			bTrigSysCfg = false;
	
	public		GM_ADV()
	{
		UID = 8.0f;
	}
	
	public		override		void		OnStart()
	{
		// The two shadow copies get the same font height as the base label, so they stay aligned
		// with it.
		getSpr( "NameLabel"    ).Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr( "NameLabelS1"  ).Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr( "NameLabelS2"  ).Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr( "Msg"          ).Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr( "MsgS1"        ).Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr( "MsgS2"        ).Info.FontHeight = eFONTSIZE.FS_LARGE;
	}
	
	public		override		void		OnUpdate()
	{
		if( bTrigSysCfg ){	bTrigSysCfg = false;	OverlapMode( eGAMEMODE.GM_SYSDLG, true );}

		switch( actMode ){
			case	eAdvMode.PROCESS:
				((TOHOPOLY)gameMgr).gi.advLine = scrCtrl.globalLine;
				// A false result from execute ends the scene: it returns 0, clears advLine, turns
				// skip and auto off, and removes this mode.
				if( scrCtrl.execute() ){
				} else {
					gameMgr.returnValue.Value	= 0;
					((TOHOPOLY)gameMgr).gi.advLine = -1;
					skipMode	= false;
					autoMode	= -1;
					RemoveMode();
				}
				break;
			case	eAdvMode.WAITTIME:
				// Example: wait "1.5" at time 10.0 sets reactTime to 11.5, and the script resumes
				// on the first frame after that time.
				if( Time.time > reactTime ){
					reactTime = -1;
					actMode = eAdvMode.PROCESS;
				}
				break;
		}
		// Auto mode advances only from WAITUSER. If its time passes during another state, it fires
		// at the next WAITUSER. The timer is rearmed for AUTOSPEED * 0.1 seconds, so an AUTOSPEED
		// of 30 means 3 seconds.
		if( autoMode > 0 ){
			if( Time.time > autoMode ){
				if( actMode == eAdvMode.WAITUSER ){
					actMode = eAdvMode.PROCESS;
					autoMode = Time.time + gameMgr.sysInfo.AUTOSPEED * 0.1f;
				}
			}
		}
		// A release over a button sprite is left to that button. If the message frame is hidden,
		// the click only shows it again. Otherwise the click advances the script and cancels skip
		// and auto.
		if( Input.GetMouseButtonUp( 0 ) ){
			if( gameMgr.nowSprite == null ||
				gameMgr.nowSprite.Info.Type != eSpriteType.ST_BUTTON ){
				if( actMode == eAdvMode.WAITUSER ){
					if( getSpr( "MsgFrame" ).Info.Visible ){
						actMode		= eAdvMode.PROCESS;
						skipMode	= false;
						autoMode	= -1.0f;
						getSpr( "AutoBtn" ).Info.Toggled = false;
					} else	showMsgWindow( true );
				}
			}
		}
		// Holding left Ctrl, or skip mode, passes every WAITUSER on the frame it is reached;
		// WAITTIME still waits out its timer.
		if( 	Input.GetKey( KeyCode.LeftControl ) || skipMode ){
			if( actMode == eAdvMode.WAITUSER ){
				actMode = eAdvMode.PROCESS;
			}
		}
	}
	// //////////////////////////
	public		override	void		OnLClick( object obj )
    {
        // Expects a Sprite; any other object makes the cast throw.
        Sprite	cnsp = (Sprite)obj;
        Debug.Log( "OnLClick : " + cnsp.Info.Name );
        switch( cnsp.Info.Name ){
            case	"BackBtn":
					OverlapMode( eGAMEMODE.GM_HISTORY, true );
					((GM_HISTORY)gameMgr.CurrentMode).setHistory( ((TOHOPOLY)gameMgr).his );
					break;
				case	"SkipBtn":
					skipMode	= true;
					break;
				case 	"AutoBtn":
					// Schedules the first auto-advance; a user click in OnUpdate clears the toggle
					// again.
					autoMode	= Time.time + gameMgr.sysInfo.AUTOSPEED * 0.1f;
					cnsp.Info.Toggled = true;
					
					break;
				case "SysBtn":
					// A screenshot is saved under the application data folder before the system
					// dialog is requested.
					Application.CaptureScreenshot(Application.dataPath+"/TohoSave/temp.png");
					bTrigSysCfg = true;
					break;
            case "CloseBtn": 
	            	// The window can be closed only while the script is waiting for the user.
	            	if( actMode == eAdvMode.WAITUSER )	showMsgWindow( false );
	            	break;
    	}
    }
	// //////////////////////////
	public override	void	OnModeReturned( object obj )
	{
		base.OnModeReturned( obj );
		// System dialog results: 1 and 2 open save/load with setSaveLoadMode false and true, 3
		// opens config, 4 does nothing, 5 opens a yes/no dialog, and 6 opens the history.
		if( gameMgr.returnValue.From == eGAMEMODE.GM_SYSDLG ){
			switch( gameMgr.returnValue.Value ){
				case	1:
						OverlapMode( eGAMEMODE.GM_SAVELOAD, true );
						((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode( false );
						break;
				case	2:
						OverlapMode( eGAMEMODE.GM_SAVELOAD, true );
						((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode( true );
						break;
				case	3:
						OverlapMode( eGAMEMODE.GM_CONFIG, true );
						break;
				case	4:
						break;
				case	5:
						OverlapMode( eGAMEMODE.GM_YSENODLG, true );
						((GM_YSENODLG)gameMgr.CurrentMode).setText( "ゲームを中断しますか？" );
						break;
				case	6:	// History
						OverlapMode( eGAMEMODE.GM_HISTORY, true );
						((GM_HISTORY)gameMgr.CurrentMode).setHistory( ((TOHOPOLY)gameMgr).his );
						break;
			}
		}
		if( gameMgr.returnValue.From == eGAMEMODE.GM_SAVELOAD ){
			// A save/load result above 99 ends this scene.
			if( gameMgr.returnValue.Value > 99 ){
				skipMode	= false;
				autoMode	= -1.0f;
				RemoveMode();
			}
		}
		if( gameMgr.returnValue.From == eGAMEMODE.GM_YSENODLG ){
			// A yes/no answer of 0 ends the scene through RemoveMode(5) and clears advLine.
			if( gameMgr.returnValue.Value == 0 ){
				skipMode	= false;
				autoMode	= -1.0f;
				RemoveMode( 5 );
				((TOHOPOLY)gameMgr).gi.advLine = -1;
			}
		}
	}
	
	
	// //////////////////////////
	public	void	JumpLabel( string label )
	{
		// Both jumps resume processing at once, even from WAITTIME or WAITUSER.
		scrCtrl.Jump( label );
		actMode = eAdvMode.PROCESS;
	}
	public	void	GlobalJump( int line )
	{
		scrCtrl.GlobalJump( line );
		actMode = eAdvMode.PROCESS;
	}
	
	public	void	SetScrCtrl( ScriptCtrl scr )
	{
		// Init dereferences scrCtrl, so the assignment must come first.
		scrCtrl	= scr;
		Init();
		((TOHOPOLY)gameMgr).gi.advLine = 0;
	}
	public	void	Init()
	{
		// Binds script command names to the csf handlers. Of these handlers, only csfWaitClick and
		// csfWinGame return true.
		scrCtrl.addFunc( "log"            , new ScriptFunc( csfAddLine      ) );
		scrCtrl.addFunc( "logValue"       , new ScriptFunc( csfAddLineValue ) );
		scrCtrl.addFunc( "dispStd"        , new ScriptFunc( csfDispStd      ) );
		scrCtrl.addFunc( "dispName"       , new ScriptFunc( csfDispName     ) );
		scrCtrl.addFunc( "dispSerif"      , new ScriptFunc( csfDispSerif    ) );
		scrCtrl.addFunc( "playSe"         , new ScriptFunc( csfDispSe       ) );
		scrCtrl.addFunc( "wait"           , new ScriptFunc( csfWait         ) );
		scrCtrl.addFunc( "waitClick"      , new ScriptFunc( csfWaitClick    ) );
		scrCtrl.addFunc( "ending"	      , new ScriptFunc( csfWinGame		) );
		scrCtrl.addFunc( "setAreaInfo"    , new ScriptFunc( csfSetAreaInfo  ) );

		// Named values that the handlers resolve with scrCtrl.getValue and then int.Parse, such as
		// the layer in csfDispStd.
		scrCtrl.setValue( "博麗神社"         ,  "0" );
		scrCtrl.setValue( "白玉楼"           , "21" );
		scrCtrl.setValue( "賽の河原"         , "22" );
		scrCtrl.setValue( "有頂天"           , "26" );
		scrCtrl.setValue( "天狗の住処"       , "31" );
		scrCtrl.setValue( "守矢神社本殿"     , "36" );
		scrCtrl.setValue( "社務所"           , "37" );
		scrCtrl.setValue( "紅魔館"           , "40" );
		scrCtrl.setValue( "レミリアの居室"   , "41" );
		scrCtrl.setValue( "大図書館"         , "42" );
		scrCtrl.setValue( "霧の湖"           , "43" );
		scrCtrl.setValue( "風神の湖"         , "38" );
	    scrCtrl.setValue( "魔理沙の家"       , "14" );
		scrCtrl.setValue( "太陽の畑"         ,  "8" );
		
		scrCtrl.setValue( "center"       ,  "1"	);
		scrCtrl.setValue( "left"         ,  "2"	);
		scrCtrl.setValue( "right"        ,  "3"	);


		scrCtrl.setValue( "霊夢"         ,  "1"	);
		scrCtrl.setValue( "早苗"         ,  "2"	);
		scrCtrl.setValue( "文"           ,  "3"	);
		scrCtrl.setValue( "咲夜"         ,  "4"	);

		if( gameMgr.isDebugMode() ){
		}
	}
	
	public	void	DrawTalker( string text )
	{
		// The base label and its two shadows always get the same text; only the base is checked
		// for null.
		Sprite		spNameBase	= getSpr( "NameLabel" );
		Sprite		spNameShadow1	= getSpr( "NameLabelS1" );
		Sprite		spNameShadow2	= getSpr( "NameLabelS2" );
		if( spNameBase == null )	return;
		spNameBase.Info.Text			= text;
		spNameShadow1.Info.Text		= text;
		spNameShadow2.Info.Text		= text;
		
		// An empty name hides all three labels.
		if( text.Length == 0 ){	spNameBase.Info.Visible		= false;
								spNameShadow1.Info.Visible	= false;
								spNameShadow2.Info.Visible	= false;
		} else {				spNameBase.Info.Visible		= true;
								spNameShadow1.Info.Visible	= true;
								spNameShadow2.Info.Visible	= true;
		}
	}

	public	void	DrawMessage( string text )
	{
		Sprite		spMsgBase	= getSpr( "Msg" );
		Sprite		spMsgShadow1	= getSpr( "MsgS1" );
		Sprite		spMsgShadow2	= getSpr( "MsgS2" );
		if( spMsgBase == null )	return;
		spMsgBase.Info.Text		= text;
		spMsgShadow1.Info.Text	= text;
		spMsgShadow2.Info.Text	= text;

		// The history entry uses the label's current text, so dispName must run before dispSerif.
		// Example: name "A" and message "B" give "A\r\nB\r\n\r\n". An empty message is recorded
		// too.
		string temp = getSpr( "NameLabel" ).Info.Text + "\r\n" + getSpr( "Msg" ).Info.Text + "\r\n\r\n";
		((TOHOPOLY)gameMgr).his.Add( temp );
		
		if( text.Length == 0 ){
				showMsgWindow( false );
		}else{	showMsgWindow( true );
		}
	}
	
	public	void	DrawStand( string fname, int layer, int alpha )
	{
		// Example: layer 2 uses sprite "STD2" and texture key "STD002".
		string		sname		= "STD" + layer;
		string		texname		= "STD" + layer.ToString( "000" );
		Sprite		spTxtSTD	= getSpr( sname );
		if( spTxtSTD == null )	return;

		if( fname.Length != 0 ){
			gameMgr.ReloadTexture( texname, fname );
			spTxtSTD.Texture		= (Texture2D)gameMgr.SM.texCtrl.texlist[texname];
			spTxtSTD.Info.Visible	= true;
			// Alpha is a percentage, so 50 becomes 0.5.
			spTxtSTD.Info.Alpha		= alpha / (float)100;
		} else {
			// An empty file name hides that layer.
			spTxtSTD.Info.Visible	= false;
		}
	}

	public	void	showMsgWindow( bool tf )
	{
		getSpr( "MsgFrame"   ).Info.Visible	= tf;
		getSpr( "BackBtn"    ).Info.Visible	= tf;
		getSpr( "SkipBtn"    ).Info.Visible	= tf;
		getSpr( "AutoBtn"    ).Info.Visible	= tf;
		getSpr( "SysBtn"     ).Info.Visible	= tf;
		getSpr( "CloseBtn"   ).Info.Visible	= tf;
		getSpr( "NameLabel"  ).Info.Visible	= tf;
		getSpr( "NameLabelS1").Info.Visible	= tf;
		getSpr( "NameLabelS2").Info.Visible	= tf;
		getSpr( "Msg"        ).Info.Visible	= tf;
		getSpr( "MsgS1"      ).Info.Visible	= tf;
		getSpr( "MsgS2"      ).Info.Visible	= tf;
		// Buttons are enabled and disabled together with their visibility, so a hidden button
		// cannot be clicked.
		getSpr( "BackBtn" ).setEnabled( tf );
		getSpr( "SkipBtn" ).setEnabled( tf );
		getSpr( "AutoBtn" ).setEnabled( tf );
		getSpr( "SysBtn" ).setEnabled( tf );
		getSpr( "CloseBtn" ).setEnabled( tf );
	}
	
	// //////////////////////////
	public	bool		csfAddLine		( string argv ){
		Debug.Log( argv );
		return false;
	}
	public	bool		csfAddLineValue	( string argv ){
		Debug.Log( scrCtrl.getValue( argv ) );
		return false;
	}
	public	bool		csfDispStd		( string argv ){
		char[]		sep = {' '};
		// Splitting on single spaces and dropping empty pieces tolerates repeated spaces. The
		// first word (layer) and third word (alpha) go through getValue and int.Parse, and the
		// second word is the file name. Fewer than three words throws.
		string[]	dum = argv.Split( sep );
		ArrayList	list = new ArrayList();
		foreach( string elem in dum ){	if( elem.Length != 0 ) list.Add( elem );	}
		DrawStand( (string)list[1], int.Parse( scrCtrl.getValue( (string)list[0] ) ), int.Parse( scrCtrl.getValue( (string)list[2] ) ) );
		return false;
	}
	public	bool		csfDispName		( string argv ){	DrawTalker( argv );	return false;}
	public	bool		csfDispSerif	( string argv ){	DrawMessage( argv ); return false;}
	/// <summary>
	/// Trim removes surrounding whitespace from the sound name.
	/// </summary>
	public	bool		csfDispSe		( string argv ){	gameMgr.PlaySe( argv.Trim(), false );	return false;}
	
	/// <summary>
	/// The argument is a number of seconds, parsed with float.Parse.
	/// </summary>
	public	bool		csfWait			( string argv ){	actMode = eAdvMode.WAITTIME;	reactTime = Time.time + float.Parse( argv );	return false;}
	public	bool		csfWaitClick	( string argv ){	actMode = eAdvMode.WAITUSER;	return true;}
	
	public	bool		csfWinGame		( string argv ){
		char[] sep = {' '};
		string[] dum = argv.Split( sep );
		ArrayList list = new ArrayList();
		foreach( string elem in dum ){	if( elem.Length != 0 ) list.Add( elem.ToLower() );	}
		// Example: "2" sets Achieve[5]. The system data is saved, 5 is returned and the scene
		// ends.
		int idx = int.Parse( (string)list[0] ) + 3;
		((TOHOPOLY)gameMgr).Achieve[0 + idx] = true;
		Debug.Log( "Extra Chara Open = " + idx );
		((TOHOPOLY)gameMgr).SysSaveData();
		gameMgr.returnValue.Value	= 5;
		((TOHOPOLY)gameMgr).gi.advLine = -1;
		skipMode	= false;
		autoMode	= -1.0f;
		RemoveMode();
		return true;
	}
	public	bool		csfSetAreaInfo	( string argv ){
		char[] sep = {' '};
		string[] dum = argv.Split( sep );
		ArrayList list = new ArrayList();
		// Words are lowercased, so they match info.Name only when that name is lowercase. Every
		// matching area is updated. For "dir", the value is cast to byte and wraps above 255. For
		// "item", the item is also created on the parent board mode.
		foreach( string elem in dum ){	if( elem.Length != 0 ) list.Add( elem.ToLower() );	}
		foreach( AreaInfo info in ((TOHOPOLY)gameMgr).gi.areaInfo ){
			if( info.Name == (string)list[0] ){
				switch( (string)list[1] ){
					case	"dir":		info.Dir  = (byte)int.Parse( (string)list[2] );				break;
					case	"item":		info.item =       int.Parse( (string)list[2] );
										((GM_GAMEBOARD)gameMgr.GetMode( parentMode )).CreateDynamicItem( (string)list[0], info.item );
										break;
				}
			}
		}
		return false;
	}
}
