/*
 * Shows the in-game system menu. Each button writes a code from 1 to 6 into
 * gameMgr.returnValue.Value and closes the mode, leaving the action to the parent mode.
 */
using UnityEngine;

// ゲーム中のシステムのメニュー
public class GM_SYSDLG : GameMode
{
	public GM_SYSDLG()
	{
		UID = 19F;
	}
	
	public override void OnStart()
	{
		
	}
    public override void OnUpdate()
    {
        // サブモードでなければロード等の要素は実行できない
        if (((TOHOPOLY)gameMgr).gi.gameMode == 0 && !gameMgr.isDebugMode()) {
            // Re-applied every frame: while gi.gameMode is 0 and debug mode is off, Load, Save and
            // Log stay disabled.
            getSpr("Btn_LOAD").setEnabled(false);
            getSpr("Btn_SAVE").setEnabled(false); 
            getSpr("Btn_LOG").setEnabled(false);
        }
    }
	
	public override void OnLClick( object obj )
	{
		Sprite spr = (Sprite)obj;
		Debug.Log( spr.Info.Name );
		// A click on any other sprite name does nothing, and the menu stays open.
		switch ( spr.Info.Name )
		{
			case "Btn_LOAD":
                gameMgr.returnValue.Value = 1;
                RemoveMode();
				break;
			case "Btn_SAVE":
                gameMgr.returnValue.Value = 2;
                RemoveMode();
				break;
			case "Btn_CONFIG":
                gameMgr.returnValue.Value = 3;
                RemoveMode(); 
				break;
			case "Btn_BACK":
                gameMgr.returnValue.Value = 4;
                RemoveMode(); 
				break;
			case "Btn_TITLE":
                gameMgr.returnValue.Value = 5;
                RemoveMode();
				break;
			case "Btn_LOG":
                gameMgr.returnValue.Value = 6;
                RemoveMode();
				break;
		}
	}
}
