/*
 * Runs a small line-based script language for the game. loadScenario reads a text resource, and
 * Add files each line in a sorted table keyed by label and line number. execute then calls process
 * once per line; process matches the line's first word against the commands registered by Init and
 * runs the bound method. globalLine is the index of the next line in that sorted table, and every
 * jump, skip and exit works by moving it. Script variables, the gosub return stack and the switch
 * value stack live on the owning game manager, so gameMgr must be set and be a TOHOPOLY before
 * Clear, getValue or any command runs.
 */
using UnityEngine;
using System;
using System.Collections;

// --- スクリプト機能 ---
//
// スクリプトによるメソッド呼び出しのための型
public delegate bool ScriptFunc( string argv );

// --- eEquMode ---
// 計算のコマンド種別
public enum eEquMode
{
	/// <summary>
	/// START to EQ_LARGE take 0 to 5 and LET to LARGE take 50 to 52, the same numbers evalEquation
	/// writes into its $NN token for each operator.
	/// </summary>
	NONE = -1,		// SETされてない状態
	START,			// (
	END,			// )
	EQ,				// ==
	NOT_EQ,			// !=
	EQ_SMALL,		// <=
	EQ_LARGE,		// >=
	LET = 50,		// =
	SMALL,			// <
	LARGE,			// >
}

public class ScriptCtrl
{
	public GameManager	gameMgr;			// スクリプトオーナー
	/// <summary>
	/// Each value is the line text with one trailing space added. The SortedList keeps the keys
	/// ordered, so lines are grouped by label and run in local-line order within each label.
	/// </summary>
	SortedList			scrData					// スクリプトデータ
		= new SortedList();		
	/// <summary>
	/// Maps lower-case command names to ScriptFunc delegates; addFunc overwrites a name that is
	/// already present.
	/// </summary>
	Hashtable			scrFunc					// スクリプトから呼ばれるメソッド
		= new Hashtable();
	/// <summary>
	/// The label that Add files new lines under; lines before the first label line go under main.
	/// </summary>
	string				nowLabel = "main"; 		// 利用するラベル
	string				addLabel = string.Empty;// 追加するラベル(変数じゃないよ)
	char[]				delimit = { ' ', '\t' };// 分割する文字
	/// <summary>
	/// Counter within nowLabel. Each label line resets it to 0, so the label line itself sits at
	/// label|000000, which is the key goto looks for.
	/// </summary>
	int					localLine = 0;			// ローカルの行番号）
	/// <summary>
	/// Index in scrData's sorted order of the next line that process will run; any value outside 0
	/// to Count-1 means the script is not running.
	/// </summary>
	public int			globalLine = 0;			// グローバルの行番号
	
	public ScriptCtrl() : base ()
	{
	}
	
	/// <summary>
	/// Registers the 13 built-in commands and must run before execute; without these registrations
	/// process matches no line, so every line is passed over.
	/// </summary>
	public void Init()
	{
		// メソッド名の登録
		this.addFunc("if",			sfIf);
		this.addFunc("then",		sfThen);
		this.addFunc("else",		sfElse);
		this.addFunc("endif",		sfEndif);
		this.addFunc("goto",		sfGoto);
		this.addFunc("gosub",		sfGosub);
		this.addFunc("return",		sfReturn);
		this.addFunc("set",			sfSet);
		this.addFunc("switch",		sfSwitch);
		this.addFunc("endswitch",	sfEndswitch);
		this.addFunc("case",		sfCase);
		this.addFunc("endcase",		sfEndcase);
		this.addFunc("exit",		sfExit);
		
	}
	
	// --- Clear ---
	// スクリプト情報のクリア
	public void Clear()
	{
		// Replaces the script, the variable table and both stacks, but keeps the command
		// registrations made by Init.
		this.scrData					// スクリプトデータ
		= new SortedList();
		( ( TOHOPOLY ) this.gameMgr ).valueTable
		= new Hashtable();
		( ( TOHOPOLY ) this.gameMgr ).SubStack 
		= new Stack();
		( ( TOHOPOLY ) this.gameMgr ).SwitchStack 
		= new Stack();
		this.nowLabel = "main"; 		// 利用するラベル
		this.addLabel = string.Empty;// 追加するラベル(変数じゃないよ)
		this.localLine = 0;			// ローカルの行番号）
		this.globalLine = 0;			// グローバルの行番号
	}

	// --- isInScript ---
	// スクリプトが実行中かしらんな
	public bool isInScript()
	{
		// goto や gosub の行き先のラベルが無いと -1 になる
		return 0 <= this.globalLine && this.globalLine < this.scrData.Count;
	}
	
	// --- isJumpable ---
	// 指定したラベルにジャンプできるンゴか？
	public bool isJumpable( string lbl )
	{
		// Builds the same key that goto uses. For example, isJumpable("Shop") checks shop|000000,
		// which exists once a line "label shop" has been added.
		return this.scrData.ContainsKey( ( lbl + "|000000" ).ToLower() );
	}
	
	// --- getParentheticstring ---
	// 閉じ括弧の中身をゲットするだけのメソッド
	public string getParentheticstring( string s, char start, char end )
	{
		// 始まりと終わりの括弧の位置を取得
		int	posStart	= s.IndexOf( start );
		// Uses the first start and the first end character: for "[ab]c", posStart is 0 and posEnd
		// is 3, so it returns "ab". s must contain both characters, with end after start, or
		// Substring throws.
		int	posEnd		= s.IndexOf( end );
		
		// 囲われた領域を取得して返す
		return s.Substring( posStart + 1, posEnd - ( posStart + 1 ) );
	}

	// --- Add ---
	// スクリプトへの追加
	public void Add( string s )
	{
		// 先頭の空白文字を消しておく
		s = s.TrimStart();
		
		// 区切り文字で分割しておまんす(空白文字を区切りに扱ってるので分割出来たやつにはスペースはない)
		string [] sArray = s.Split( delimit );
		
		//==================================
		// 定型命令で先頭文字にこれがあるやつ
		switch( sArray[ 0 ].ToLower() )
		{
		// --- include侍、ここに参る ---
		case "include":
			// An include line sets nothing here. Like any other line it is still stored below, and
			// process passes over it because include is not a registered command.
			break;
		// --- ラベル貼ってま侍 ---
		case "label":
			// ラベルに置き変えて
			this.nowLabel = sArray[ 1 ].ToLower();
			
			// ローカルの行数指定を先頭に戻しておく
			this.localLine = 0;
			break;
		}

		//=================================
		// メソッドの追加侍
		
		// ラベルとかローカルの行数らへんの情報を区切りのスペースを挟んで結合しとけ
		// メソッドの結合
		addLabel = string.Empty;
		
		// かっこで囲われてるかどうかをチェックする
		if( sArray[ 0 ].IndexOf('[') == 0 ) {
			// かっこで囲われてるやつは追加ラベル扱いにする
			addLabel = this.getParentheticstring( sArray[ 0 ], '[' , ']' );
		}
		// Example: after "label shop" and two plain lines, localLine is 2. The next plain line
		// gets shop|000002, while a line starting [x] at that point gets shop|000002x, which sorts
		// after shop|000002. The trailing space added to the stored text lets a command with no
		// argument, such as endif, still pass the name-plus-space test in process. Storing a key
		// that already exists replaces the earlier line.
		string	strNum = this.nowLabel + "|" + this.localLine.ToString("D6") + addLabel;
		
		// スクリプトにぶちこみ侍
		this.scrData[ strNum ] = s + " " ;
	
		// かっこついてるやつは行数を計算しなくて良いからこっちの改行処理はスキップんるば
		if( addLabel == string.Empty ) {
			// Bracket lines take no line number of their own, so two bracket lines with the same
			// tag at the same position share one key and the second replaces the first.
			this.localLine++;
		}
	}
	
	// --- IsNumeric ---
	// 文字列が数値であるかどうか
	public static bool IsNumeric( string stTarget )
	{
		double	dNullable;
		// Accepts anything double.TryParse takes with NumberStyles.Any under the current culture,
		// so "1.5" or "1,000" count as numeric even though the int.Parse calls in execEvaluation
		// reject them.
		return double.TryParse( stTarget, System.Globalization.NumberStyles.Any,
			null, out dNullable );
	}
	
	// --- setValue, getValue ---
	// 値を格納するやつ
	
	// --- getValue ---
	// 入力された値がもし変数名であるならば、それに格納された値を取得するやつ。
	// 数値だったならば、そのまま数値を返してやる。。
	public string getValue( string ValueName )
	{
		// Numbers come back trimmed but otherwise unchanged, so "007" stays "007". Names are
		// looked up lower-cased, and an unknown name or empty input gives an empty string, which
		// callers treat as having no value.
		string	str		= ValueName.Trim();
		string	ret		= string.Empty;

		// この文字列が数値である場合は
		// 空白を削除したうえで返却してやろうじゃねえか
		if( IsNumeric( str ) == true ) {
			ret		= str;
			return ret;
		}
		
		// このハッシュの中に、小文字に変換してやっても存在しないならば、カラの文字を返却しろ
		if( ( ( TOHOPOLY ) this.gameMgr ).valueTable.ContainsKey( str.ToLower() ) == false ) {
			return ret;
		}
		
		// 格納されている値を返す
		ret		= (string)( ( TOHOPOLY ) this.gameMgr ).valueTable[ str.ToLower() ];
		return ret;
	}
	
	// --- setValue ---
	// 格納していない文字の場合は新規で追加。あったならば、置き換えてしまおうぜ
	public void setValue( string ValueName, string Value )
	{
		// Names are trimmed and lower-cased as in getValue, so Abc and abc are the same variable;
		// the value is stored exactly as given.
		string	str = ValueName.Trim();
		
		( ( TOHOPOLY ) this.gameMgr ).valueTable[ str.ToLower() ] = Value;
	}
	
	// --- execEvaluation ---
	// 数式を評価するやつ
	public bool execEvaluation( string l, string r, eEquMode equ )
	{
		bool	ret = false;
		string	wk;

		// 値は常に格納対象の値に置き換えられる（変数名や定数に関わらず）
		wk = this.getValue( r );
		// The left side is resolved later, per operator, because for LET it is the name being
		// assigned rather than a value. An empty left side, or a right side naming an unset
		// variable, makes every operator return false, so "set x = y" with y unset leaves x
		// unchanged.
		r  = wk;

		// 右辺の値が空（変数名）じゃないし、左辺値がちゃんとある時
		if( l.Length > 0 && r.Length > 0 ) {
			// equの値で分けるやつ
			switch( equ ) {
			case eEquMode.EQ:		// ==
				// 左辺の値は変数かな？らしいんで置き換えちゃいましょうねー。
				wk = this.getValue( l );
				l  = wk;
				// Both sides must resolve to whole numbers in int range; otherwise int.Parse
				// throws FormatException or OverflowException, for example on 1.5.
				if( l.Length > 0 && int.Parse( l ) == int.Parse( r ) ) {
					ret = true;
				}
				break;
			case eEquMode.NOT_EQ:		// !=
				// 左辺の値は変数かな？らしいんで置き換えちゃいましょうねー。
				wk = this.getValue( l );
				l  = wk;
				if( l.Length > 0 && int.Parse( l ) != int.Parse( r ) ) {
					ret = true;
				}
				break;
			case eEquMode.EQ_LARGE:	// >=
				// 左辺の値は変数かな？らしいんで置き換えちゃいましょうねー。
				wk = this.getValue( l );
				l  = wk;
				if( l.Length > 0 && int.Parse( l ) >= int.Parse( r ) ) {
					ret = true;
				}
				break;
			case eEquMode.EQ_SMALL:	// <=
				// 左辺の値は変数かな？らしいんで置き換えちゃいましょうねー。
				wk = this.getValue( l );
				l  = wk;
				if( l.Length > 0 && int.Parse( l ) <= int.Parse( r ) ) {
					ret = true;
				}
				break;
			// Stores the resolved right value, so "a = b" copies b's current value. A numeric left
			// side, as in "5 = 3", stores nothing and gives false.
			case eEquMode.LET:		// =
				// もし左辺が変数なら、値を代入してしまいます
				
				if( IsNumeric( l ) == false )
				{
					// 変数名だったヤツには数値が入るんだな！ヤベェ安心じゃねぇか
					this.setValue( l, r );
					
					// 計算は常に成功してるので。。。たぶん
					ret = true;
				}
				break;
			case eEquMode.SMALL:	// <
				// 左辺の値は変数かな？らしいんで置き換えちゃいましょうねー。
				wk = this.getValue( l );
				l  = wk;
				if( l.Length > 0 && int.Parse( l ) < int.Parse( r ) ) {
					ret = true;
				}
				break;
			case eEquMode.LARGE:	// >
				// 左辺の値は変数かな？らしいんで置き換えちゃいましょうねー。
				wk = this.getValue( l );
				l  = wk;
				if( l.Length > 0 && int.Parse( l ) > int.Parse( r ) ) {
					ret = true;
				}
				break;
			}
		}
		
		// NONE, START and END fall through the switch, so a group with no operator yields false.
		return ret;
	}
	
	// --- evalEquation ---
	// 数式を評価し、その計算結果を返す
	public bool evalEquation( string equ )
	{
		// 返値は0未満(計算失敗)でない限りは1扱いにしてみませう
		bool	ret = true;
		
		// 計算に必要な演算子の割り当て
		string [] opeWd1	 = {		// 括弧と２文字演算子
									"(",
									")",
									"==",
									"!=",
									"<=",
									">="
		};
		// Each index plus 50 gives $50 to $52, matching LET, SMALL and LARGE.
		string [] opeWd2	 = {		
									"=",
									"<",
									">"
		};
		
		// 演算子文字列の確保と割り当て
		int		i;
		// Two-character operators are replaced first, so == becomes $02 before the
		// single-character pass could turn it into two $50 tokens. The spaces around each token
		// let "abc==21" split correctly even with no spaces in the script.
		for( i = 0; i < opeWd1.Length; i++ ) {
			{
				// 先に置き換えを行っていく
				equ = equ.Replace( opeWd1[ i ],
					" $" + i.ToString( "D2" ) + " "
				);
			}
		}
		
		// 演算子文字列の確保と割り当て
		for( i = 0; i < opeWd2.Length; i++ ) {
			{
				// 先に置き換えを行っていく
				equ = equ.Replace( opeWd2[ i ],
					" $" + ( i + 50 ).ToString( "D2" ) + " "
				);
			}
		}

		// 引数の分解
		string [] arg		=
			equ.Split( this.delimit );
		
		// 式に使用する左右の値(このままだと変数かもしれない)
		string	leftW		= string.Empty;
		// Trace of "( abc == 21 )": the tokens $00 abc $02 21 $01 put abc in leftW, set EQ, put 21
		// in rightW, and $01 then runs execEvaluation(abc, 21, EQ).
		string	rightW		= string.Empty;
		
		// 使用する演算子
		eEquMode	use		= eEquMode.START;

		// 分解した演算に使用できる要素を先頭から見ていく
		for( i = 0; i < arg.Length; i++ ) {
			// もし0要素だったならば次 for( --- )へ進む
			// まあif文なんやけどな
			if( arg[ i ].Length == 0 ) {
				// Empty entries come from the doubled spaces around each $NN token.
				continue;
			}

			//------- 値の代入 -----------------------------
			// 引数文字の先頭が$の場合、数式の変数と思え

			// 演算子の先頭確認
			switch( arg[ i ] ) {
			// An opening bracket resets use to START, so the next value starts a new left side. As
			// a result, "( a == 1 ) ( b == 2 )" is true only when both groups are true.
			case "$00":		// (
				use = eEquMode.START;
				continue;
			// A closing bracket evaluates its group at once and sets END, which keeps the check
			// after the loop from evaluating the same group a second time.
			case "$01":		// )
				// 右辺値を入力
				ret &= this.execEvaluation( leftW, rightW, use );
				use = eEquMode.END;
				continue;
			case "$02":		// ==
				use = eEquMode.EQ;
				continue;
			case "$03":		// !=
				use = eEquMode.NOT_EQ;
				continue;
			case "$04":		// <=
				use = eEquMode.EQ_SMALL;
				continue;
			case "$05":		// >=
				use = eEquMode.EQ_LARGE;
				continue;
			//----- ここから一文字演算子
			case "$50":		// =
				use = eEquMode.LET;
				continue;
			case "$51":		// <
				use = eEquMode.SMALL;
				continue;
			case "$52":		// >
				use = eEquMode.LARGE;
				continue;
			}
			
			// 文字の代入処理の行だよ
			if( use == eEquMode.START ) {
				leftW	= arg[ i ];
			} else {
				// Once an operator is set, each further value goes to rightW and overwrites the
				// one before it. Text without brackets, such as "abc = 100", ends the loop with
				// use still LET, so the check after the loop evaluates it; this is how set
				// assigns.
				rightW	= arg[ i ];
			}
		}
		
		// もし( ～～～ )構文が最初に見つからなかった場合は
		// eEquMode.END以外の値のままなんで don't throw me away
		if( use != eEquMode.END ) {
			// 実行
			ret &= this.execEvaluation( leftW, rightW, use );
		}
		
		// 計算結果をめんどくさがるプログラマにお知らせだよ
		return ret;
	}

	// --- <メソッド登録エリア> ---
	// これを実行してやると登録できるんだって。。
	public void addFunc( string funcName, ScriptFunc func )
	{
		// メソッド名を小文字に変換したやつを入れていこうと想いまして。
		this.scrFunc[ funcName.ToLower() ] = func;
	}

	// --- process ---
	// スクリプトを1行実行する
	// 実行したメソッドが中断を要求したかどうかを返す
	public bool process()
	{
		// 返値	captain trueを立ててください
		bool	ret = false;
		
		// 実行するスクリプトをください。
		// index "globalLine" string
		string	s	= (string)this.scrData.GetByIndex( this.globalLine );
		// Advanced before the command runs, so a command sees the index of the following line;
		// gosub pushes that index, and goto, return, exit and skipParagraph overwrite it.
		this.globalLine++;		// 行数、うぃっ！
		
		s		= s.TrimStart();
		// The whole line is lower-cased, arguments included, so command names match in any case
		// and argument text always arrives in lower case.
		s		= s.ToLower();

		// 与えられたメソッド侍、接地暮死を探せ侍！
		foreach( string key in this.scrFunc.Keys ) {
			// 一致しなければ探索続行
			if( s.IndexOf( key + " " ) != 0 )
				continue;

			// 実行するスクリプトをデバッグ出力
			UnityEngine.Debug.Log( "SCR : " + s );
			
			// 登録されたメソッドに引数を渡して実行
			ScriptFunc	func = (ScriptFunc)this.scrFunc[ key ];
			// The argument is everything after the first space, trailing space included. No
			// registered name contains a space, so at most one name plus a space can begin a line,
			// and the Hashtable's order does not matter.
			ret = func( s.Substring( s.IndexOf(" ") + 1 ) );
			// 見つかった後は探索不要なんで、モードを終了しましょう
			break;
		}
		
		// 使う所はないかもしれないけど、中断されるやつに値返却しまして。
		return ret;
	}
	
	// --- GlobalJump ---
	// シナリオの途中に実施するジャンプ
	public void GlobalJump( int line )
	{
		// Sets the raw index in the sorted table; an out-of-range value makes isInScript false and
		// ends execute.
		this.globalLine = line;
	}
	
	// --- execute ---
	// 実行メソッド
	public bool execute()
	{
		// Runs until the index leaves the table or a command returns true; among the built-ins
		// only exit returns true, and it also moves the index past the end.
		while( isInScript() ) {
			// 中断してくれ
			if( process() ) {
				break;
			}
			// 中断要請のない場合は次のメソッド実施
		};
		
		// True means a command stopped the loop with lines still left, and calling execute again
		// resumes at globalLine; false means the script has ended.
		return isInScript();
	}

	// --- Jump ---
	// スクリプトに登録されたラベルへジャンプ
	public void Jump( string label )
	{
		// まあ、もとからGotoのラベルっぽく飛んじゃうので
		this.sfGoto( label );
	}

	// --- loadScenario ---
	// 実行するスクリプトファイルを読み込む
	public void loadScenario( string fname )
	{
		// リソースからテキストを読み込む
		TextAsset	textasset = (TextAsset) Resources.Load( "Script/" + fname );
		
		// 行ごとの配列
		string []	text = textasset.text.Replace("\r\n", "\n").Split('\n');
		
		// たくさん配列に格納されたテキストを実際に追加する
		foreach( string s in text ) {
			// Lines are added after any already stored, so call Clear first for a fresh script.
			// Keys that repeat replace earlier lines, and the empty string after a final newline
			// adds one blank line.
			this.Add( s );
		}
	}
	
	// --- < 組み込み命令群 > ---
	// 実行するデリゲートのメソッド、stringの引数と戻り値はboolを持つメソッド
	
	// <ScriptFunc>if( abc == 21 ) <then>
	private bool sfIf( string argv )
	{
		// 方程式がfalseな時は下っ腹（jump）
		if( evalEquation( argv ) == false ) {
			// When the condition is false, skipParagraph leaves globalLine just after the matching
			// else, or just after endif when there is no else. When it is true, execution runs on
			// until else, whose handler skips to endif.
			this.skipParagraph( "else" );
		}
		
		return false;
	}
	
	// <ScriptFunc>then </ScriptFunc>
	private bool sfThen( string argv )
	{
		// 特に実行する口実はない
		return false;
	}
	
	// <ScriptFunc>else </ScriptFunc>
	private bool sfElse( string argv )
	{
		// ifの真側を実行し終えたのでendifまで読み飛ばす
		this.skipParagraph( "endif" );
		return false;
	}
	
	// <ScriptFunc>endif </ScriptFunc>
	private bool sfEndif( string argv )
	{
		// 特に実行する口実はない
		return false;
	}
	
	// <ScriptFunc>goto </ScriptFunc>
	private bool sfGoto( string argv )
	{
		// 滞在場所を示すスクリプトのインデックス要るやん？
		string	index = argv.Trim()
			+ "|000000";
		
		// 飛んだ
		this.globalLine = scrData.IndexOfKey( index.ToLower() );
		// globalLine is now the index of the label line, or -1 for an unknown label, which stops
		// execute instead of throwing.
		return false;
	}

	// <ScriptFunc>gosub </ScriptFunc>
	private bool sfGosub( string argv )
	{
		// 戻り先として現在の場所を積んでおく
		( (TOHOPOLY)this.gameMgr ).SubStack.Push( this.globalLine );

		// 滞在場所を示すスクリプトのインデックス要るやん？
		string	index = argv.Trim()
			+ "|000000";
		
		// 飛んだ
		this.globalLine = scrData.IndexOfKey( index.ToLower() );
		// The pushed index is the line after gosub, because process has already advanced
		// globalLine. An unknown label still pushes that index and leaves globalLine at -1.
		return false;
	}

	// <ScriptFunc>return </ScriptFunc>
	private bool sfReturn( string argv )
	{
		// gosubで積んだ戻り先に戻る
		this.globalLine = (int)( (TOHOPOLY)this.gameMgr ).SubStack.Pop();

		// A return with an empty SubStack makes Stack.Pop throw InvalidOperationException.
		return false;
	}

	// <ScriptFunc>set </ScriptFunc>
	private bool sfSet( string argv )
	{
		// set abc = 100 ;
		this.evalEquation( argv );

		// "set abc = 100" stores 100 under abc. The result of evalEquation is ignored, so a set
		// that fails gives no sign of it.
		return false;
	}
	
	// <ScriptFunc>switch </ScriptFunc>
	private bool sfSwitch( string argv )
	{
		// "switch x" pushes x's current value, or the empty string when x is unset. The value
		// stays on SwitchStack until endswitch pops it, so a nested switch's cases compare against
		// the innermost value.
		string		value;
		
		// 値を取得し、スタックする
		value = getValue( argv );
		( ( TOHOPOLY ) this.gameMgr ).SwitchStack.Push( value );

		return false;
	}
	
	// <ScriptFunc>endswitch </ScriptFunc>
	private bool sfEndswitch( string argv )
	{
		// switchで積んだ値を捨てておくんだよ
		( ( TOHOPOLY ) this.gameMgr ).SwitchStack.Pop();

		// An endswitch without a matching switch makes Pop throw InvalidOperationException.
		return false;
	}
	
	// <ScriptFunc>case <<SwitchStackValue>> </ScriptFunc>
	private bool sfCase( string argv )
	{
		// 引数で渡されたものは変数かも分からないので値を取得
		argv = getValue( argv );
		
		// stackに挿入してあった値と引数が一緒だったら何もしない。
		string value = (string)((TOHOPOLY)this.gameMgr).SwitchStack.Peek();
		// Values are compared as strings, so "case 01" does not match a switch value of 1. Each
		// case line is tested on its own, so after a matching body runs, later matching cases run
		// too.
		if( value != argv )
		{
			// 値が異なっている場合はendcaseまですっとばいてね
			this.skipParagraph( "endcase" );
		}

		return false;
	}
	
	// <ScriptFunc>endcase </ScriptFunc>
	private bool sfEndcase( string argv )
	{
		// 特に実行する口実はない
		return false;
	}
	
	// <ScriptFunc> exit </ScriptFunc>
	private bool sfExit( string argv )
	{
		// さあ、そろそろ帰ろうか
		this.globalLine = this.scrData.Count;
		// Moving past the end makes isInScript false, and returning true also makes execute stop
		// at once.
		return true;
	}
	
	// --- skipParagraph ---
	// 指定した語で始まる行まで読み飛ばす
	private void skipParagraph( string word )
	{
		// Every line read is consumed, so on return globalLine points just after the line that
		// ended the skip, or past the end if no line did.
		while( this.isInScript() ) {
			string	s	= (string)this.scrData.GetByIndex( this.globalLine );
			this.globalLine++;		// 行数、うぃっ！
			s		= s.TrimStart();

			// 発見したということは脱出せよ(命令とか絶対大文字使うなや・・・)
			if( s.IndexOf( word ) == 0 ) {
				break;
			}
			
			// elseを探している時にendifが見つかったら中断する
			if (s.IndexOf("endif") == 0 && word == "else") {
				// An endif ends a search for else, so a false if with no else resumes after its
				// endif.
				break;
			}

			// ネストしたifのendifで止まらないよう、ここでも読み飛ばす
			if( s.IndexOf( "if" ) == 0 )
			{
				 // A nested if block is skipped as a whole, so its else and endif cannot end the
				 // outer search.
				 this.skipParagraph( "endif" );
			}
			
			// switch文の中ではendswitchまで読み飛ばす
			if( s.IndexOf( "switch" ) == 0 ) {
				// A nested switch is skipped through its endswitch, so its endcase lines cannot
				// end an outer case skip.
				this.skipParagraph( "endswitch" );
			}
		}
	}
}
