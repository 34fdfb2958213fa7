/// <summary>
/// アドベンチャーモードで実施する軌跡を登録しておくフォーマット
/// </summary>
public struct AdvSrfInfo
{
	public string	Label;		// ラベル
	public string	Com;		// コマンド
	public string	Para;		// パラメータ
	public string	Std1;		// 左の立ち絵
	public string	Std2;		// 右の立ち絵
	public string	Std3;		// 中央の立ち絵
	public string	Talker;		// ボイスの話し手
	public string	Msg;		// 表示するメッセージ
}

/// <summary>
/// アドベンチャー内コマンドリスト
/// </summary>
public enum AdvCom
{
	MSG,				// View MSG
	WAIT,				// Wait send
	SE					// SE
}

// --- eFONTSIZE ---
// C#ならではのフォントサイズ定義
public enum eFONTSIZE
{
	FS_SMALL = 0,		// 小さい
	FS_NORMAL,			// ちょっとでかい
	FS_LARGE,			// まあでかい
	FS_HUGE,			// すんごいでかい
};

// --- GAMESYSTEM ---
// システムの用意した定義(変更しちゃダメ)
public enum eMouseButtonStat
{
    MSL = 0,			// MouseStatusLeft
    MSR,				// MouseStatusRight
    MSC,				// MouseStatusCenter
    MSX1,				// MouseStatusX1
    MSX2,				// MouseStatusX2
    /// <summary>
    /// Count of buttons, 5.
    /// </summary>
    MS_MAX
};

// --- GameMode ---
public enum eGAMEMODE
{
	GM_LOGO = 0,
	GM_TITLEMENU,
	GM_CHARASELECT,
	GM_GAMEBOARD,
	GM_ROLLDICE,
	GM_SAVELOAD,
	GM_CONFIG,
	GM_TUTORIAL,
	GM_ADV,
	GM_ASKPURCHASE,
	GM_ASKWHICH,
	GM_DISPSERIF,
	GM_MIKUJI,
	GM_BROWSEAREA,
	GM_YSENODLG,
	GM_OKDLG,
	GM_LABEL,
	GM_SRF,
	GM_KORIN,
	GM_SYSDLG,
	GM_HISTORY,
	/// <summary>
	/// Count of modes, 21. Keep it last.
	/// </summary>
	MAX_GM
};

// --- Sound ---
public struct BGMInfo
{
	public string	bgmname;	// B.G.M.名
	public float	inTime;		// フェードイン時間(秒)
	public float	outTime;	// フェードアウト時間(秒)
};

// --- Controll ---
public enum eCtrl
{
	BG = 0,
	Slider,
};

// --- Controll ---
public enum eButtonState
{
	NORMAL = 0,
	HOVERED,
	DOWN,
	DISABLED,
};

// --- Fonts ---
public enum eFontEffect
{
	NONE = 0,
	OUTLINE,
	SHADOW
};

// --- Language ---
public enum eMLCommand
{
	/// <summary>
	/// -1 lies outside the range. MLCMD_MAX is the count, 4.
	/// </summary>
	MLCMD_NONE = -1,	// [none]
	MLCMD_LF = 0,		// [改行]
	MLCMD_FONT,			// [font face=""]
	MLCMD_BOLD,			// [b]
	MLCMD_ITALIC,		// [i]
	MLCMD_MAX			// [max]
};

// --- GameLogo ---
enum eLOGO_STEP
{
	lsDISP_LOGO,		// ロゴ描いて良いよ!
	lsWAIT_LOGO,		// ロゴ描いたよ!
	lsERASE_LOGO,		// ロゴ消して良いよ!
	lsDISP_WARNING,		// 注意書きを表示
	lsWAIT_WARNING,		// 注意書き表示中
	lsERASE_WARNING,	// 注意書きを消す
	lsPLAY_MOVIE,	
	lsWAIT_MOVIE,		// ムービー再生待ち
	lsQUIT_LOGO,		// ロゴを終了
};
enum eLOGO_TIME
{
	/// <summary>
	/// All three share one value, so they are aliases and ToString may report any of the names.
	/// </summary>
	LT_FADEIN = 1000,
	LT_WAIT   = 1000,
	LT_FADEOUT = 1000,
};

// --- Save ---
public enum eSaveConst
{
	MaxPage = 4,
	SlotInPage = 8,
	/// <summary>
	/// MaxPage * SlotInPage = 4 * 8 = 32.
	/// </summary>
	MaxSlot = 32,
};

// --- System ---
public enum eFloatVar
{
	MoveWait = 0,		// コマが移動する際のウエイト時間
};

public enum eAdvMode
{
	HALT = 0,    // 処理終わったけど～メッセージ表示終わってない
	PROCESS,     //  アドベンチャーモードで通常処理
	DISPSTD,	 // 立ち絵を表示して良いよ
	DISPSERIF,   // テキスト表示して良いよ
	WAITTIME,    // 時間制限制御付きWait処理
	WAITUSER     // ユーザ要求型Wait処理
};

// --- GAMESYSTEM ---

public enum eAcheive
{
	EnableChara1 = 0,
	EnableChara2,
	EnableChara3,
	EnableChara4,
	EnableChara5,
	EnableChara6,
	EnableChara7,
	EnableChara8,
	ClearedChara1,
	ClearedChara2,
	ClearedChara3,
	ClearedChara4,
	ClearedChara5,
	ClearedChara6,
	ClearedChara7,
	ClearedChara8,
	MonopoliedStreet1,
	MonopoliedStreet2,
	MonopoliedStreet3,
	MonopoliedStreet4,
	MonopoliedStreet5,
	MonopoliedStreet6,
	MonopoliedStreet7,
	MonopoliedStreet8,
	MonopoliedStreet9,
	MonopoliedStreet10,
	MonopoliedStreet11,
	MonopoliedStreet12,	// MAX_STREET
	ClearFirst,
	LoseFirst,
	EnabledAll,
	ClearAll,
	MonopoliedAll,
	NoPyramiding,
	FastClear,
	FirstBuy,
	FirstMonopolied,
	FirstPyramid,
	FirstPyramidMax,
	FirstDefeated,
	RoundNoPayment,
	PlayNTimes,
	/// <summary>
	/// Values run 0 to 42, below the 64 bits of TOHOPOLY.Achieve.
	/// </summary>
	ClearFromBottom
};

/// <summary>
/// プログラム中で独自に利用する整数変数のアクセス
/// </summary>
public enum eIntVar
{
	IsPyramided = 0,		// このターン中にピラミしたことがあるかどうか
	SumPayment  = 1,		// このターン中に支払った料金の合計
	RoundNum = 2,			// このターンの内で何周目なのか
	MaxAsset = 3,			// 持った最大の総資産
	MinAsset = 4,			// 持った最小の総資産
	/// <summary>
	/// Jumps to 100, so 5 to 99 are unused.
	/// </summary>
	PlayNum = 100,			// プレイした回数
};

public enum eItem
{
	None = 0,				// アイテム無し
	YinYang = 1,
	Amulet = 2,
	Sake = 3,
	Bomb = 4,
	Feather = 5,
	Note2 = 6,
	Note3 = 7,
	Note4 = 8,
	Note5 = 9,
	Note6 = 10,
	Note7 = 11,
	Note8 = 12,
	Note9 = 13,
	Note10 = 14,
	Note11 = 15,
	Note12 = 16,
	/// <summary>
	/// 18 values from None to SpiritAway, equal to eGB_Const.MAX_ITEMTYPE.
	/// </summary>
	SpiritAway = 17,
};

// 説明文
public enum eItemText
{
	YinYang = 0,
	Amulet = 1,
	Sake = 2,
	Bomb = 3,
	Feather = 4,
	Note = 5,
	SpiritAway = 6
};
