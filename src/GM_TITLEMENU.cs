/*
 * Runs the title screen. It starts the title BGM and opens child modes on top of itself for new or
 * free games (character select), loading (GM_SAVELOAD in load mode), config, and exit (an OK
 * dialog). OnModeReturned reads gameMgr.returnValue to decide whether to start the game board,
 * quit, or restart the BGM. In the editor, holding F1 resets and saves system info, and in debug
 * mode F11 and F12 set a debug script value and extra achievement bits.
 */
using UnityEngine;

public class GM_TITLEMENU : GameMode
{
    /// <summary>
    /// 0 after NewGame, 1 after FreeGame.
    /// </summary>
    int stat;
    public GM_TITLEMENU()
    {

    }
    public override void OnStart()
    {
        Debug.Log( "OnStart " + ModeName );
        
        // bgmInfo has to be filled in before PlayBgm reads it.
        gameMgr.bgmInfo.bgmname = "TOHO_BGM0";
        gameMgr.bgmInfo.inTime = 0f;
        gameMgr.bgmInfo.outTime = 0f;
        gameMgr.PlayBgm();
    }

    public override void OnUpdate(){
        // Input.GetKey is true on every frame the key is held, so this reset, including
        // SysSaveData, runs once per held frame. It replaces Achieve with 64 cleared bits and then
        // sets bits 0 to 3.
        if( Application.isEditor && Input.GetKey(KeyCode.F1) ){
            // システム情報を初期化
            ((TOHOPOLY)gameMgr).sysInfo.BGM_Volume = 3;
            ((TOHOPOLY)gameMgr).sysInfo.SE_Volume = 3;
            ((TOHOPOLY)gameMgr).sysInfo.Language = eLangMsg.Japanese;
            ((TOHOPOLY)gameMgr).sysInfo.floatVar[0] = 0.5f;
            ((TOHOPOLY)gameMgr).sysInfo.intVar[0] = 5;
            // 実績再設定
            ((TOHOPOLY)gameMgr).Achieve = new System.Collections.BitArray( 64 );
            // クリア記録等もこちらに記録するので
            ((TOHOPOLY)gameMgr).Achieve[ 0 ] = true;
            ((TOHOPOLY)gameMgr).Achieve[ 1 ] = true;
            ((TOHOPOLY)gameMgr).Achieve[ 2 ] = true;
            ((TOHOPOLY)gameMgr).Achieve[ 3 ] = true;
            ((TOHOPOLY)gameMgr).SysSaveData();
            Debug.Log( "SystemInfo Inited." );
        }

        // デバッグモード切替
        if( gameMgr.isDebugMode() ){
            // Stores "1" under "debugmode" in the script controller on each frame F11 is held.
            if( Input.GetKey(KeyCode.F11) ){
                gameMgr.scrCtrl.setValue("debugmode", "1");
            }
            // Sets achievement bits 4 to 7 in memory only; nothing here calls SysSaveData to store
            // them.
            if( Input.GetKey(KeyCode.F12) ){
                ((TOHOPOLY)gameMgr).Achieve[ 4 ] = true;
                ((TOHOPOLY)gameMgr).Achieve[ 5 ] = true;
                ((TOHOPOLY)gameMgr).Achieve[ 6 ] = true;
                ((TOHOPOLY)gameMgr).Achieve[ 7 ] = true;
            }

        }

    }
    public override void OnLClick(object obj){
        Sprite spr = (Sprite)obj;
        switch( spr.Info.Name ){
        // Dims the menu to half alpha, loads GameInfo fresh with LoadGame false, then opens
        // character select in story mode; setStoryMode is called on the mode that OverlapMode just
        // made current.
        case "NewGame":
            // New Game Start
            stat = 0;
            setAlphaAll( 0.5f );
            ((TOHOPOLY)gameMgr).LoadGameInfo();
            gameMgr.LoadGame = false;
            gameMgr.PlaySe( "se099", false );
            OverlapMode( eGAMEMODE.GM_CHARASELECT, true );
            ((GM_CHARASELECT)gameMgr.CurrentMode).setStoryMode();
            break;
        // Stops the BGM and opens the save/load screen. setSaveLoadMode(false) must follow
        // OverlapMode, since it works on that mode's sprites.
        case "LoadGame":
            gameMgr.PlaySe( "se099", false );
            gameMgr.StopBgm();
            OverlapMode( eGAMEMODE.GM_SAVELOAD, true );
            ((GM_SAVELOAD)gameMgr.CurrentMode).setSaveLoadMode( false );
            break;
        // Same as NewGame except that setStoryMode is not called.
        case "FreeGame":
            stat = 1;
            setAlphaAll( 0.5f );
            ((TOHOPOLY)gameMgr).LoadGameInfo();
            gameMgr.LoadGame = false;
            gameMgr.PlaySe( "se099", false );
            OverlapMode( eGAMEMODE.GM_CHARASELECT, true );
            break;
        case "Config":
            gameMgr.PlaySe( "se099", false );
            OverlapMode( eGAMEMODE.GM_CONFIG, true );
            break;
        case "Tutorial":
            gameMgr.PlaySe( "se099", false );
            gameMgr.StopBgm();
            ChangeMode(eGAMEMODE.GM_TUTORIAL);
            break;
        case "Exit":
            gameMgr.PlaySe( "se099", false );
            // Whatever the OK dialog returns, OnModeReturned then quits the application.
            OverlapMode( eGAMEMODE.GM_OKDLG, true );
            ((GM_OKDLG)gameMgr.CurrentMode).setText( "ゲームを終了します。" );
            break;
        }
    }
    /// <summary>
    /// Restores full alpha after the child modes that dimmed the menu, then branches on which mode
    /// returned.
    /// </summary>
    public override void OnModeReturned(object obj){
        base.OnModeReturned (obj);
        switch( gameMgr.returnValue.From ){
        case eGAMEMODE.GM_OKDLG:
            Debug.Log("Game Terminated.");
            Application.Quit();
            break;
        case eGAMEMODE.GM_CHARASELECT:
            setAlphaAll( 1f );
            // Value 0 from character select starts the game board; any other value stays on the
            // title.
            if( gameMgr.returnValue.Value == 0 ){
                Debug.Log( "BORAD WILL START" );
                ChangeMode( eGAMEMODE.GM_GAMEBOARD );
            }
            break;
        case eGAMEMODE.GM_SAVELOAD:
            setAlphaAll( 1f );
            // GM_SAVELOAD closes with 100 + slot after a load, so a value above 99 means gi
            // already holds the loaded game; LoadGame is set to true before changing to the board.
            if( gameMgr.returnValue.Value > 99 ){
                // ロードした上でゲームボードに移行する
                gameMgr.LoadGame = true;
                Debug.Log( "BORAD WILL START" );
                ChangeMode( eGAMEMODE.GM_GAMEBOARD );
            }else{
                // Back or cancel from the save/load screen: the BGM stopped when it opened is
                // started again.
                gameMgr.bgmInfo.bgmname = "TOHO_BGM0";
                gameMgr.bgmInfo.inTime = 0f;
                gameMgr.bgmInfo.outTime = 0f;
                gameMgr.PlayBgm();
            }
            break;
        }
    }
}
