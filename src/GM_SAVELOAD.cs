/*
 * Runs the save/load screen: 32 save slots shown as 4 pages of 8, stored as XML of GameInfo in
 * Application.dataPath/TohoSave/SaveNN with a thumbnail ThumbNN.png beside each. OnStart opens the
 * page holding the most recently written save, and setSaveLoadMode must then be called to pick
 * save or load and draw the slots through UpdatePage and UpdateSlot. Clicking a slot stores it in
 * selslot, and Done opens a yes/no dialog while stat records the pending action. OnModeReturned
 * runs SaveData or LoadData on save number selslot + Page * 8 when the answer is yes, then closes
 * with 0 after saving or 100 + selslot after loading.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

// セーブ、ロード画面
public class GM_SAVELOAD : GameMode
{
    /// <summary>
    /// Current page, 0 to 3; each slot index on it maps to save number Page * 8 + slot.
    /// </summary>
    int Page;
    /// <summary>
    /// True on the save screen, false on the load screen; set only by setSaveLoadMode.
    /// </summary>
    bool bSave;
    public GM_SAVELOAD()
	{
		UID = 5.0F;
	}
    public override void OnStart()
    {
        Page = 0;
        // The TohoSave folder must exist, because Directory.GetFiles throws when it is missing.
        string[] filename = Directory.GetFiles(Application.dataPath + "/TohoSave/");
        System.DateTime dt = System.DateTime.MinValue;
        foreach( string fnm in filename ){
            // Matches names ending in "/Save" plus exactly two characters: "/Save05" is 7
            // characters long, so the match index equals Length - 7.
            if( fnm.IndexOf( "/Save") == fnm.Length - 7 ){
                System.DateTime dt2 = File.GetLastWriteTime( fnm );
                // Keeps the newest write time seen, and Page is updated only when a newer file
                // turns up.
                if( System.DateTime.Compare( dt, dt2 ) < 0 ){
                    dt = dt2;
                    // The last two characters must be digits or int.Parse throws; for example
                    // "Save13" gives 13.
                    int index = int.Parse( fnm.Substring(fnm.Length - 2, 2 ));
                    // An index outside 0 to 31 leaves Page at the value from the previous newest
                    // match. For example, 13 / 8 = 1, so the second page is shown.
                    if( 0 <= index &&  index < 32 ){
                        Page = index / 8;
                    }
                }
            }
        }

        // Page button names are 1-based, so Page 1 toggles "Page2".
        getSpr( "Page" + ( Page + 1 )).Info.Toggled = true;
        getSpr( "Page" + ( Page + 1 )).Info.ButtonStat = eButtonState.DOWN;
    }
	
    /// <summary>
    /// 0-based slot on the current page, or -1 while no slot is selected.
    /// </summary>
    int selslot = -1;
	
    public string[] comment = new string[32];
    public override void OnUpdate(){
    }
    // ネストしたモードが終了したとき刷る処理
    eSaveStat stat;
    /// <summary>
    /// Filled by LoadData with tf false, so that slot previews never replace the game's live
    /// GameInfo.
    /// </summary>
    public GameInfo gameInfo;
    /// <summary>
    /// Acts only when returning from the yes/no dialog with Value 0, which means yes. The closing
    /// value tells GM_TITLEMENU what happened: it treats any value above 99 as a finished load.
    /// </summary>
    public override void OnModeReturned(object obj){
        base.OnModeReturned( obj );
        // 「はい」が押された時
        if( gameMgr.returnValue.From == eGAMEMODE.GM_YSENODLG && gameMgr.returnValue.Value == 0 ){
            switch( stat ){
            case eSaveStat.SAVE:
                // For example, the third slot (selslot 2) on the second page (Page 1) saves to 2 +
                // 8 = 10, the file Save10.
                SaveData( selslot + Page * 8 );
                RemoveMode( 0 );
                break;
            case eSaveStat.LOAD:
                LoadData( selslot + Page * 8, true );
                // 100 + selslot is always at least 100, which marks a load for the parent mode.
                RemoveMode( 100 + selslot );
                // モード戻したん
                break;
            case eSaveStat.OVERWRITE:
                SaveData( selslot + Page * 8 );
                RemoveMode( 0 );
                break;
            }
        }
    }
    public override void OnLClick(object obj){
        Sprite spr = (Sprite)obj;
        if( spr.Info.Name.IndexOf("Slot") == 0 ){
            // スロットをクリックしたみたいですよ
            gameMgr.PlaySe( "se099", false );
            // "Slot3".Substring(4) is "3", so selslot becomes 2; a name like "Slot0" gives -1 and
            // returns here.
            int n = int.Parse( spr.Info.Name.Substring(4) );
            selslot = n - 1;
            if( selslot < 0 ) return;
            // ボタンの反映
            for( int i = 0; i < 8; i++ ){
                getSpr( "Slot" + ( i + 1 )).Info.Toggled = false;
                getSpr( "Slot" + ( i + 1 )).Info.ButtonStat = eButtonState.NORMAL;
            }
            spr.Info.Toggled = true;
            // 決定が有効に
            getSpr( "Done" ).setEnabled(true);
        }
        if( spr.Info.Name.IndexOf("Page") == 0 ){
            gameMgr.PlaySe( "se099", false );
            // "Page2" gives Page 1; UpdatePage then redraws the eight slots for saves 8 to 15.
            int n = int.Parse( spr.Info.Name.Substring(4) );
            Page = (n - 1 );
            // セーブロードページを変更
            UpdatePage();
            // 決定を無効に
            getSpr( "Done" ).setEnabled( false );
            // Same single-toggle rule as the slots, applied to the four page buttons.
            for( int i = 0; i < 4; i++ ){
                getSpr( "Page" + ( i + 1 )).Info.Toggled = false;
                getSpr( "Page" + ( i + 1 )).Info.ButtonStat = eButtonState.NORMAL;
            }
            spr.Info.Toggled = true;
        }
        // 「決定」が選択された
        if( spr.Info.Name == "Done" ){
            gameMgr.PlaySe( "se099", false );
            // Done does nothing until a slot has been picked.
            if( selslot < 0 ) return;
            if( bSave ){
                // An existing save file chooses the overwrite prompt. Both branches cast
                // gameMgr.CurrentMode right after OverlapMode, which relies on the dialog having
                // just become the current mode.
                if( isExistsSaveData( selslot + Page * 8 )){
                    // 上書きしますか？
                    OverlapMode( eGAMEMODE.GM_YSENODLG, true );
                    ((GM_YSENODLG)gameMgr.CurrentMode).setText( "上書きしますか？" );
                    stat = eSaveStat.OVERWRITE;
                }else{
                    // 保存しますか
                    OverlapMode( eGAMEMODE.GM_YSENODLG, true );
                    ((GM_YSENODLG)gameMgr.CurrentMode).setText( "保存しますか？" );
                    stat = eSaveStat.SAVE;
                }
            }else{
                // ロードしますか？
                OverlapMode( eGAMEMODE.GM_YSENODLG, true );
                ((GM_YSENODLG)gameMgr.CurrentMode).setText( "ロードしますか？" );
                stat = eSaveStat.LOAD;
            }
        }
        // 戻るが選択された
        if( spr.Info.Name == "Back" ){
            // Closing with 0 makes GM_TITLEMENU take its non-load branch and restart the title
            // BGM.
            gameMgr.PlaySe( "se099", false );
            RemoveMode( 0 );
        }
    }
	
	
	// Save Load 関係のメソッド
	
    public bool isExistsSaveData( int n ){
        // A negative n counts every existing file from Save00 to Save31, so the result is true
        // when any save exists; otherwise only slot n is checked.
        int exists = 0;
        if( n < 0 ){
            // セーブデータを捜します
            for( int j = 0; j < 32; j++ ){
                // "D2" pads to two digits, so 5 becomes "Save05".
                string dir = Application.dataPath + "/TohoSave/Save" + j.ToString("D2");
                FileInfo fi = new FileInfo( dir );
                if( fi.Exists ){
                    exists++;
                }
            }
        }else{
            string dir = Application.dataPath + "/TohoSave/Save" + n.ToString("D2");
            FileInfo fi = new FileInfo( dir );
            if( fi.Exists ){
                exists++;
            }
        }
        if( exists == 0 ) return false;
        return true;
    }

    public bool isExistsSaveData()
    {
        // -1 selects the scan over all 32 slots.
        return isExistsSaveData(-1);
    }

    /// <summary>
    /// With tf true, the save replaces the live gi and the value table and stacks are rebuilt from
    /// it. With tf false, only the gameInfo field is filled, for slot captions.
    /// </summary>
    public void LoadData( int saveNum, bool tf ){
        // ファイル名の指定
        string dir = Application.dataPath + "/TohoSave/Save" + saveNum.ToString("D2");
        XmlSerializer serializer = new XmlSerializer( typeof( GameInfo ));

        // FileMode.Open throws if the save file does not exist.
        FileStream fs = new FileStream( dir, FileMode.Open );
        try{
            XmlReaderSettings settings = new XmlReaderSettings();
            // With ProhibitDtd set and no XmlResolver, a document containing a DTD fails to parse
            // and no external resource is fetched.
            settings.ProhibitDtd = true;
            settings.XmlResolver = null;
            XmlReader reader = XmlReader.Create( fs, settings );
            if( tf ){
                ((TOHOPOLY)gameMgr).gi = (GameInfo)serializer.Deserialize( reader );
            }else{
                gameInfo = (GameInfo)serializer.Deserialize( reader );
            }
        }finally{
            // The stream is closed also when the file can't be read.
            fs.Close();
        }

        // hashtableに変換
        if( tf ){
            // GameInfo carries the table as parallel key and value lists and the stacks as lists,
            // because XmlSerializer cannot write a Hashtable; these calls turn them back into the
            // live structures.
            gameMgr.ArrayListToHashTable( ((TOHOPOLY)gameMgr).gi.valueTableKey, ((TOHOPOLY)gameMgr).gi.valueTableValue,  ref ((TOHOPOLY)gameMgr).valueTable );
            gameMgr.ArrayListToStack( ((TOHOPOLY)gameMgr).gi.SubStack, ref ((TOHOPOLY)gameMgr).SubStack );
            gameMgr.ArrayListToStack( ((TOHOPOLY)gameMgr).gi.SwitchStack, ref ((TOHOPOLY)gameMgr).SwitchStack );
        }
    }

    /// <summary>
    /// Mirror of LoadData. It flattens the live table and stacks into gi, stamps the time into
    /// SaveComment, writes the XML, and then copies TohoSave/temp.png over ThumbNN.png; that copy
    /// throws if temp.png is missing.
    /// </summary>
    public void SaveData( int saveNum ){
        // ファイル名の指定
        string dir = Application.dataPath + "/TohoSave/Save" + saveNum.ToString("D2");

        gameMgr.HashTableToArrayList( ((TOHOPOLY)gameMgr).valueTable, ref ((TOHOPOLY)gameMgr).gi.valueTableKey, ref ((TOHOPOLY)gameMgr).gi.valueTableValue );
        gameMgr.StackToArrayList( ((TOHOPOLY)gameMgr).SubStack, ref ((TOHOPOLY)gameMgr).gi.SubStack );
        gameMgr.StackToArrayList( ((TOHOPOLY)gameMgr).SwitchStack, ref ((TOHOPOLY)gameMgr).gi.SwitchStack );
        gameMgr.HashTableToArrayList( ((TOHOPOLY)gameMgr).valueTable, ref ((TOHOPOLY)gameMgr).gi.valueTableKey, ref ((TOHOPOLY)gameMgr).gi.valueTableValue );

        // The parts are not zero-padded, so a save at 9:05 is stamped "9:5".
        DateTime dt = DateTime.Now;
        ((TOHOPOLY)gameMgr).gi.SaveComment = dt.Year + "/" + dt.Month + "/" + dt.Day + " " + dt.Hour + ":" + dt.Minute;

        XmlSerializer serializer = new XmlSerializer( typeof(GameInfo) );
        // FileMode.Create truncates an existing file, which is how overwriting a slot works.
        FileStream fs = new FileStream( dir, FileMode.Create );
        try{
            serializer.Serialize( fs, ((TOHOPOLY)gameMgr).gi );
        }finally{
            fs.Close();
        }

        // チャプターの画像をコピー
        File.Copy( Application.dataPath + "/TohoSave/temp.png", Application.dataPath + "/TohoSave/Thumb" + saveNum.ToString("D2") + ".png", true );
    }

    /// <summary>
    /// Maps slots 0 to 7 to Page * 8 + i; for example, Page 3 shows saves 24 to 31.
    /// </summary>
    public void UpdatePage()
    {
        for( int i = 0; i < 8; i++ ){
            UpdateSlot( i, Page * 8 + i );
        }
    }

    /// <summary>
    /// A slot counts as filled when its thumbnail file exists. The save is then read into gameInfo
    /// for its caption, and the thumbnail is loaded at the slot's size; otherwise the slot gets the
    /// "NoData" texture and the langMsg[30] caption. On the load screen, a slot is disabled first
    /// and re-enabled only when a thumbnail exists, so empty slots cannot be picked there.
    /// </summary>
    public void UpdateSlot( int slotNum, int saveNum ){
        string dir = Application.dataPath + "/TohoSave/Thumb" + saveNum.ToString("D2") + ".png";
        Sprite spr = getSpr( "Slot" + ( slotNum + 1 ));
        getSpr( "Caption" + ( slotNum + 1 ) ).Info.Text = ((TOHOPOLY)gameMgr).langMsg[30].Japanese;

        if( !bSave ){
            spr.setEnabled( false );
        }

        if( File.Exists( dir ) ){
            // チャプター情報の取得
            LoadData( saveNum, false );
            getSpr( "Caption" + ( slotNum + 1 ) ).Info.Text = gameInfo.SaveComment;

            // チャプターの画像を変更
            gameMgr.ChangeTextureEx( getSpr( "Thumb" + ( slotNum + 1 ) ), dir, spr.Info.Width, spr.Info.Height );
            // 可視にする
            getSpr( "Slot" + ( slotNum + 1 ) ).setEnabled( true );
        }else{
         gameMgr.ChangeTexture( getSpr( "Thumb" + ( slotNum + 1 ) ), "NoData" );
        }
    }

    /// <summary>
    /// Must run after OverlapMode has made this mode current, as GM_TITLEMENU does. It sets the
    /// Done button's source x on its image to one of two values, 584 for save and 730 for load,
    /// draws the page, and disables Done until a slot is clicked.
    /// </summary>
    public void setSaveLoadMode( bool bSaveLoad ){
        bSave = bSaveLoad;
        // セーブ画面なら
        if( bSave ){
            getSpr( "Done" ).Info.U = 584;
        }else{
            getSpr( "Done" ).Info.U = 730;
        }
        UpdatePage();
        // セーブ・ロード画面の更新
        getSpr( "Done" ).setEnabled( false );
    }
}
