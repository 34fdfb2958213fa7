/*
 * Defines the save and status types and TOHOPOLY, the game manager that holds the shared game
 * state: players, board squares, language and speech-template text, script variables with the
 * gosub and switch stacks used by ScriptCtrl, achievement flags and the board grid. At start it
 * registers each game mode with its sprite resource. Loading first reads System.dat with a binder
 * that ignores assembly versions, then fills the player, area, language and template tables from
 * XML text resources. SysSaveData writes the wait time and achievement flags back into the system
 * record and rewrites System.dat.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// バージョン情報を無視して型を解決するバインダ
/// </summary>
public class IgnoreVersionBinder : SerializationBinder
{
    public IgnoreVersionBinder()
    {
    }

    public override System.Type BindToType(string assemblyName, string typeName)
    {
        //typeNameのバージョンなどの部分を削除
        //角カッコ内のバージョンなどの部分も削除        
        int pos1, pos2;
        for (pos1 = typeName.IndexOf('['); pos1 >= 0; pos1 = typeName.IndexOf('[', pos1))
        {
            pos1 = typeName.IndexOf(',', pos1);
            pos2 = typeName.IndexOf(']', pos1);
            typeName = typeName.Remove(pos1, pos2 - pos1);
        }

        //型を取得して返す
        System.Type ret = System.Type.GetType(typeName, false);
        return ret;
    }
}

/// <summary>
/// The XmlArrayItem attributes tell XmlSerializer what the untyped ArrayLists hold: PlayerInfo in
/// entryInfo and AreaInfo in areaInfo.
/// </summary>
[System.Serializable]
public struct GameInfo
{
    public int nowTurn;
    public int userID;
    public int gameMode;
    public int advLine;
    public eGameStatus stat;
    [XmlArrayItem(typeof(PlayerInfo))]
    public ArrayList entryInfo;		// PlayerInfo
    [XmlArrayItem(typeof(AreaInfo))]
    public ArrayList areaInfo;
    public ArrayList valueTableKey;
    public ArrayList valueTableValue;
    public ArrayList mikujiCost;
    public ArrayList itemCost;
    public ArrayList SubStack;
    public ArrayList SwitchStack;
    public string SaveComment;	// Saving Comment
}

public enum eDefaultInfo
{
    MapWidth = 16,  // コマ
    MapHeight = 9,
    StartPlace = 0 	// スタート地点
};

public enum eGameStatus
{
    PrepareTurn = 0,
    ScriptProcess,		// お話
    WaitCommand,		// 停止
    Progress,			// 前進
    DiceRoll,			// 出目決定
    AskingWhich,		// 進路選択
    AskingPurchase,		// 土地売買
    AskingForSale,		// 売却
    AskingEarthquake,	// 天災
    Browsing,			// ブラクリ
    SelectRelease,		// 解放権
    CheckPushing,		// 決定キー押出中
    EndTurn,			// ターン終了
    AskFirst,			// 確認その１
    AskSecond,			// 確認その２
    AskRelease,			// 棄権
    AskReturnTitle,		// タイトルに戻る
    AskGameOver,		// ゲームオーバー
    MsgRelease,			// メッセージ表示
    MsgReleaseByPushing,// 押し出し型メッセージ表示
    MsgReleaseAllCheck,
    MsgSelectArea,		// 侵略先町選択
    MsgSelectStreet,
    AdvPrepareTurn,		// ADVモードでのターンチェック
    AdvProgressing,		// ADVモードでの進行
    AdvStopped,			// ADVモードでの停止	
    AdvCollisioned,		// ADVモードでのプレイヤー衝突
    AdvPurchased,		// ADVモードでの購入
    AdvPyramided,		// ADVモードでのピラミ
    AdvPaid,			// ADVモードでの払い
    AdvDroppedout,		// ADVモードでの倒産発生
    AdvWin,				// ADVモードでの勝利
    Wait,				// 単純なウエイト
    WaitEffect,			// 一定時間の戦闘シーン演出
    CheckAllPower,		// 全滅判定
    SelectArea,
    SelectStreet,
    ItemShop,			// 商店街
    WinLabel,
    GameWin,
    GameLose
};

public struct ReturnValue
{
    public eGAMEMODE From;			// どこからのコールバック値か
    public string sprName;
    public int Value;
};

public struct TmplSrfInfo
{
    public string START1;
    public string START2;
    public string BUY1;
    public string BUY2;
    public string NOTBUY1;
    public string NOTBUY2;
    public string PAID;
    public string LOSE;
    public string ITEMBUY;
    public string ITEMNOTBUY;
}

public class TOHOPOLY : GameManager
{
    public GameInfo gi;
    public PlayerInfo[] playerInfo;			// PlayerTable
    public AreaInfo[] areaInfo;			// AreaTable
    public float waitTime;
    public LangMsg[] langMsg;					// LangMsg
    public TmplSrfInfo[] TmplSrf;					// Template Srf
    public Hashtable valueTable;				// valueTable
    public Stack SubStack;
    public Stack SwitchStack;
    /// <summary>
    /// Holds 64 flags, more than eAcheive has members. SysLoadData replaces it with the stored
    /// bits, and SysSaveData copies them back.
    /// </summary>
    public BitArray Achieve = new BitArray(64);	// アチーブメントテーブル
    /// <summary>
    /// Written as nine rows of sixteen, the MapHeight by MapWidth of eDefaultInfo; the outermost
    /// ring of entries is all -1.
    /// </summary>
    public short[] Cell = {
        -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
        -1, 21, 25, 27, 26, 28, 29, 30, -1, -1, 34, 35, 41, 40, -1, -1,
        -1, 24, -1, -1, -1, -1, -1, 31, 32, 53, 33, -1, -1, 42, 43, -1,
        -1, 23, 22, 52, 37, 36, 38, 39, -1, -1, -1, -1, -1, -1, 1, -1,
        -1, -1, 51, -1, -1, -1, -1, -1, -1, 4, 5, 48, 47, 2, 0, -1,
        -1, -1, 50, -1, -1, -1, -1, -1, 7, 6, -1, -1, -1, -1, 3, -1,
        -1, -1, 20, -1, -1, 17, 16, 15, 44, -1, -1, -1, -1, -1, 45, -1,
        -1, -1, 19, 49, 18, 14, -1, -1, 13, 10, 12, 11, 46, 9, 8, -1,
        -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1
    };
    public ArrayList his = new ArrayList();
    /// <summary>
    /// Creates every collection except gi.entryInfo, which ManagerOnStart makes, so ScriptCtrl's
    /// casts to TOHOPOLY find a value table and both stacks even before Clear. The live Hashtable
    /// and Stacks are separate objects from the ArrayLists in gi.
    /// </summary>
    private TOHOPOLY()
    {
        idWidth = 1024;
        idHeight = 576;
        gi.areaInfo = new ArrayList();
        gi.mikujiCost = new ArrayList();
        gi.itemCost = new ArrayList();
        gi.valueTableKey = new ArrayList();
        gi.valueTableValue = new ArrayList();
        this.valueTable = new Hashtable();
        this.SubStack = new Stack();
        this.SwitchStack = new Stack();
        gi.SubStack = new ArrayList();
        gi.SwitchStack = new ArrayList();
    }
    /// <summary>
    /// Registers each eGAMEMODE member except MAX_GM, pairing it with a new mode object and its
    /// sprite resource path under Text/.
    /// </summary>
    protected override void ManagerOnStart()
    {
        // load sys menuess
        this.RegistMode(eGAMEMODE.GM_LOGO, new GM_LOGO(), "Text/sprLogo");
        this.RegistMode(eGAMEMODE.GM_TITLEMENU, new GM_TITLEMENU(), "Text/sprTitleMenu");
        this.RegistMode(eGAMEMODE.GM_CHARASELECT, new GM_CHARASELECT(), "Text/sprCharaSelect");
        this.RegistMode(eGAMEMODE.GM_GAMEBOARD, new GM_GAMEBOARD(), "Text/sprGameBoard");
        this.RegistMode(eGAMEMODE.GM_ROLLDICE, new GM_ROLLDICE(), "Text/sprRollDice");
        this.RegistMode(eGAMEMODE.GM_SAVELOAD, new GM_SAVELOAD(), "Text/sprSaveLoad");
        this.RegistMode(eGAMEMODE.GM_CONFIG, new GM_CONFIG(), "Text/sprConfig");
        this.RegistMode(eGAMEMODE.GM_TUTORIAL, new GM_TUTORIAL(), "Text/sprTutorial");
        this.RegistMode(eGAMEMODE.GM_ADV, new GM_ADV(), "Text/sprAdv");
        this.RegistMode(eGAMEMODE.GM_ASKPURCHASE, new GM_ASKPURCHASE(), "Text/sprAskPurchase");
        this.RegistMode(eGAMEMODE.GM_ASKWHICH, new GM_ASKWHICH(), "Text/sprAskWhich");
        this.RegistMode(eGAMEMODE.GM_DISPSERIF, new GM_DISPSERIF(), "Text/sprDispSerif");
        this.RegistMode(eGAMEMODE.GM_MIKUJI, new GM_MIKUJI(), "Text/sprMikuji");
        this.RegistMode(eGAMEMODE.GM_BROWSEAREA, new GM_BROWSEAREA(), "Text/sprBrowseArea");
        this.RegistMode(eGAMEMODE.GM_YSENODLG, new GM_YSENODLG(), "Text/sprYesNoDlg");
        this.RegistMode(eGAMEMODE.GM_OKDLG, new GM_OKDLG(), "Text/sprOkDlg");
        this.RegistMode(eGAMEMODE.GM_LABEL, new GM_LABEL(), "Text/sprLabel");
        this.RegistMode(eGAMEMODE.GM_SRF, new GM_SRF(), "Text/sprSrf");
        this.RegistMode(eGAMEMODE.GM_KORIN, new GM_KORIN(), "Text/sprKorin");
        this.RegistMode(eGAMEMODE.GM_SYSDLG, new GM_SYSDLG(), "Text/sprSysDlg");
        this.RegistMode(eGAMEMODE.GM_HISTORY, new GM_HISTORY(), "Text/sprHistory");

        gi.entryInfo = new ArrayList();
    }

    /// <summary>
    /// System data loads first. A missing System.dat makes the FileStream constructor throw, and
    /// the XML tables are then never loaded.
    /// </summary>
    protected override void LoadGameData()
    {
        this.SysLoadData();
        this.LoadGameInfo();
    }

    public void SysLoadData()
    {
        // SysLoadData reads and SysSaveData writes the same path under Application.dataPath.
        string fname_sys = Application.dataPath + "/Sys/" + "System.dat";

        FileStream fs = new FileStream(fname_sys, FileMode.Open);
        try
        {
            BinaryFormatter dc = new BinaryFormatter();
            // The binder lets data written by a build with different assembly versions still map
            // to the current types.
            dc.Binder = new IgnoreVersionBinder();

            this.sysInfo = (SysInfo)dc.Deserialize(fs);
        }
        finally
        {
            // finally closes the file even when deserializing throws.
            fs.Close();
        }

        // Index 0 of floatVar is the MoveWait slot of eFloatVar.
        this.waitTime = this.sysInfo.floatVar[0];

        this.Achieve = new BitArray(sysInfo.Achievement);
    }
    public void SysSaveData()
    {
        string fname_sys = Application.dataPath + "/Sys/" + "System.dat";

        // Current values go into sysInfo before it is written, the reverse of SysLoadData; CopyTo
        // needs sysInfo.Achievement to be large enough for all 64 bits.
        this.sysInfo.floatVar[0] = this.waitTime;
        this.Achieve.CopyTo(this.sysInfo.Achievement, 0);

        // FileMode.Create replaces an existing file or creates a new one.
        FileStream fs = new FileStream(fname_sys, FileMode.Create);
        try
        {
            BinaryFormatter sz = new BinaryFormatter();

            sz.Serialize(fs, this.sysInfo);
        }
        finally
        {
            fs.Close();
        }
    }

    /// <summary>
    /// Each table goes through the same steps: load a TextAsset from Resources, parse it into an
    /// XmlDocument, and deserialize an array whose root element is Player, Area, Lang or Tmpl_Srf.
    /// A missing resource leaves txtAsset null, so reading .text throws.
    /// </summary>
    public void LoadGameInfo()
    {
        TextAsset txtAsset;
        XmlDocument xmlDoc;
        XmlSerializer xmlSrl;

        //============================== Player.xml
        txtAsset = (TextAsset)Resources.Load("Text/Player");
        xmlDoc = new XmlDocument();
        // With XmlResolver set to null, the document resolves no external DTDs or entities while
        // parsing.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(txtAsset.text);
        // The XmlRootAttribute names the array's root element; without it XmlSerializer would
        // expect ArrayOfPlayerInfo.
        xmlSrl = new XmlSerializer(typeof(PlayerInfo[]), new XmlRootAttribute("Player"));
        // Replaces the whole playerInfo array on each call.
        playerInfo = xmlSrl.Deserialize(new XmlNodeReader(xmlDoc)) as PlayerInfo[];

        //============================== Area.xml
        txtAsset = (TextAsset)Resources.Load("Text/Area");
        xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(txtAsset.text);
        xmlSrl = new XmlSerializer(typeof(AreaInfo[]), new XmlRootAttribute("Area"));
        areaInfo = xmlSrl.Deserialize(new XmlNodeReader(xmlDoc)) as AreaInfo[];

        //============================== Lang.xml
        txtAsset = (TextAsset)Resources.Load("Text/Lang");
        xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(txtAsset.text);
        xmlSrl = new XmlSerializer(typeof(LangMsg[]), new XmlRootAttribute("Lang"));
        langMsg = xmlSrl.Deserialize(new XmlNodeReader(xmlDoc)) as LangMsg[];

        //============================== Tmpl_Srf.xml
        txtAsset = (TextAsset)Resources.Load("Text/Tmpl_Srf");
        xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(txtAsset.text);
        xmlSrl = new XmlSerializer(typeof(TmplSrfInfo[]), new XmlRootAttribute("Tmpl_Srf"));
        TmplSrf = xmlSrl.Deserialize(new XmlNodeReader(xmlDoc)) as TmplSrfInfo[];
    }
}
