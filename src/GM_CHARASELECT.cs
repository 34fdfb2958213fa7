/*
 * Runs a character-selection screen that fills GI.entryInfo with up to four entrants built with
 * DeepClone from TOHOPOLY's playerInfo, matching playerInfo index n to PlayerInfo.ID n+1
 * throughout. nowPage is the centre character and nowLPage and nowRPage are its neighbours. The
 * browse and selection handlers change the entrants or nowPage, recompute the neighbours and
 * redraw through updateBG and updateWaku. Free mode browses characters whose Achieve flag is true,
 * while story mode, set by setStoryMode, browses the entrants. Btn_Start and Btn_Back set
 * returnValue to 0 or 1 and remove the mode.
 */
using UnityEngine;
using System.Collections;

public class GM_CHARASELECT : GameMode
{
	/// <summary>
	/// Index into playerInfo of the centre character; the two side indices are recomputed from it.
	/// </summary>
	private int nowPage;
	private int nowLPage;
	private int nowRPage;

	public GM_CHARASELECT()
	{
		UID = 2;	// このモードのユニークIDを指定
	}

	private GameInfo GI
	{
		get { return ((TOHOPOLY)gameMgr).gi; }
	}

	private bool isStoryMode
	{
		get {
			bool ret = false ;
			if ( ( (TOHOPOLY)gameMgr ).gi.gameMode == 1 ) {
				ret = true ;
			}
			return ret;
		}
	}

	/// <summary>
	/// Starts at index 0, which getMainChara moves forward when index 0 is locked or already
	/// entered.
	/// </summary>
	public override void OnStart()
	{
		nowPage = 0 ;
		((TOHOPOLY) gameMgr).gi.gameMode = 0 ;
		GI.entryInfo.Clear();
		nowPage = getMainChara();
		nowLPage = getLeftChara();
		nowRPage = getRightChara();
		updateBG();
		getSpr("Btn_Start").setEnabled(false);
	}

	public override void OnUpdate()
	{

	}

	/// <summary>
	/// Fills the entrants with playerInfo 0 to 3, enables Start and disables Random, Reset and SEL.
	/// </summary>
	public void setStoryMode()
	{
		((TOHOPOLY) gameMgr).gi.gameMode = 1 ;
		chooseStoryCharaAtRandom();
		getSpr("Btn_Start").setEnabled(true);
		getSpr("Btn_Random").setEnabled(false);
		getSpr("Btn_Reset").setEnabled(false);
		getSpr("Btn_SEL").setEnabled(false);
	}

	public override void OnLClick(object obj)
	{
		Sprite info = (Sprite)obj ;
		Debug.Log(info.Info.Name);
		int i;
		PlayerInfo pinfo, selchara;
		int j;
		PlayerInfo nchara;
		int k;
		int m;
		int n;

		switch(info.Info.Name)
		{
		case "Btn_L":
			gameMgr.PlaySe("se099",false);
			nowPage = getLeftChara();
			nowLPage = getLeftChara();
			nowRPage = getRightChara();
			// Keeps an entrant from being added twice.
			if( isAlreadyEntried(nowPage) ){
				getSpr("Btn_SEL").setEnabled(false);
			}
			else {
				getSpr("Btn_SEL").setEnabled(true);
			}
			updateBG();
			break ;

		case "Btn_R":
			gameMgr.PlaySe("se099",false);
			nowPage = getRightChara();
			nowLPage = getLeftChara();
			nowRPage = getRightChara();
			if( isAlreadyEntried(nowPage) ){
				getSpr("Btn_SEL").setEnabled(false);
			}
			else {
				getSpr("Btn_SEL").setEnabled(true);
			}
			updateBG();
			break ;

		case "Btn_SEL":
			gameMgr.PlaySe("se099",false);
			// Story mode adds nobody here: the entrant matching the centre character becomes User
			// 0 and every other entrant User 1.
			if( ((TOHOPOLY) gameMgr).gi.gameMode == 1 )
			{
				for(i=0;i<GI.entryInfo.Count;i++)
				{
					pinfo = (PlayerInfo)GI.entryInfo[i] ;
					if( pinfo.ID == nowPage+1 )
					{
						pinfo.User = 0 ;
					}
					else {
						pinfo.User = 1 ;
					}
				}
			}
			else if(GI.entryInfo.Count < 4)
			{
				selchara = new PlayerInfo();
				selchara = ((TOHOPOLY)gameMgr).playerInfo[nowPage].DeepClone() ;
				selchara.alive = true;
				selchara.GoingToBealive = true;
				// The first pick becomes the player; Entry clicks can move that role later.
				if( GI.entryInfo.Count == 0 )
				{
					selchara.User         = 0 ;
				} else {
					selchara.User         = 1 ;
				}
				selchara.degree       = (short)Random.Range(0,360);
				GI.entryInfo.Add(selchara);

				// Moves the centre off the new entrant, e.g. after entering 2 with index 3
				// unlocked, the centre becomes 3.
				nowPage = getMainChara();
				nowLPage = getLeftChara();
				nowRPage = getRightChara();
				updateBG();
			}
			updateWaku();

			if(GI.entryInfo.Count == 4)
			{
				getSpr("Btn_SEL").setEnabled(false);
				getSpr("Btn_Start").setEnabled(true);
			}
			break ;

		case "Btn_Random":
			gameMgr.PlaySe("se099",false);
			// Draws only for empty slots; a draw of -1 means no unlocked, unentered character is
			// left.
			for(j=GI.entryInfo.Count;j<4;j++)
			{
			    int c_idx = chooseCharaAtRandom();
				if( c_idx >= 0 )
				{
					nchara = new PlayerInfo();
					nchara = ((TOHOPOLY)gameMgr).playerInfo[c_idx].DeepClone();
					nchara.alive = true;
					nchara.GoingToBealive = true;
					nchara.User = 1;
					nchara.degree = (short)Random.Range(0,360);
					GI.entryInfo.Add(nchara);
				}
			}
			// This goes over the entrants present after the fill, fewer than four when too few
			// characters are unlocked.
			for(k=0;k<GI.entryInfo.Count;k++)
			{ // 全員を敵にする
				((PlayerInfo)GI.entryInfo[k]).User = 1 ;
			}
			((PlayerInfo)GI.entryInfo[Random.Range(0,GI.entryInfo.Count)]).User = 0 ; // ランダムで1キャラをプレイヤーに

			getSpr("Btn_SEL").setEnabled(false);
			getSpr("Btn_Start").setEnabled(true);
			updateWaku();
			break ;

		case "Btn_Start":
			gameMgr.PlaySe("se099",false);
			gameMgr.returnValue.Value = 0;	// 返り値を設定
			RemoveMode();	// ゲームモードの削除
			break ;

		case "Btn_Back":
			gameMgr.PlaySe("se099",false);
			GI.entryInfo.Clear();
			gameMgr.returnValue.Value = 1;	// 返り値を設定
			RemoveMode();	// ゲームモードの削除
			break ;

		// nowPage is kept, so updateBG redraws the same characters without the entered marking.
		case "Btn_Reset":
			gameMgr.PlaySe("se099",false);
			GI.entryInfo.Clear();
			getSpr("Btn_SEL").setEnabled(true);
			getSpr("Btn_Start").setEnabled(false);
			updateWaku();
			updateBG();
			break ;

		case "Entry1":
		case "Entry2":
		case "Entry3":
		case "Entry4":
			gameMgr.PlaySe("se099",false);
			for(m=0;m<GI.entryInfo.Count;m++){
				((PlayerInfo)GI.entryInfo[m]).User = 1 ;
			}
			// The slot comes from Z depth, so Entry1 to Entry4 need consecutive Z values; Entry3
			// at Z two above Entry1 gives n = 2.
			n = info.Info.Z - getSpr("Entry1").Info.Z ;
			((PlayerInfo)GI.entryInfo[n]).User = 0 ;
			updateWaku();
			break ;

		}
	}

	/// <summary>
	/// Shuffles indices 0 to 3 by random swaps, so only the slot order of the four entrants varies.
	/// </summary>
	private void chooseStoryCharaAtRandom()
	{
		ArrayList al=new ArrayList();
		for(int i=0; i<4; i++)
		{ //0-3,
			al.Add(i);
		}
		for(int i=0; i<al.Count; i++)
		{ //swap(index, index)
			int dst=Random.Range(0,al.Count),tmp;
			tmp=(int)al[i];
			al[i]=al[dst];
			al[dst]=tmp;
		}
        for(int i=0; i<al.Count; i++)
		{
			PlayerInfo nchara = new PlayerInfo();
            nchara = ((TOHOPOLY)gameMgr).playerInfo[(int)al[i]].DeepClone();
			nchara.alive = true;
			nchara.GoingToBealive = true;
			nchara.degree = (short)Random.Range(0,360);
			GI.entryInfo.Add(nchara);
			// The character with ID 1 is the player whichever slot the shuffle gave it.
			if( nchara.ID == 1 ) {
				nchara.User = 0 ;
			} else {
				nchara.User = 1 ;
			}
		}
		nowPage = getMainChara();
		nowLPage = getLeftChara();
		nowRPage = getRightChara();
		updateBG();
		updateWaku();
	}


	/// <summary>
	/// Shuffles the unlocked, unentered indices and returns the first, or -1 if there are none.
	/// </summary>
	private int chooseCharaAtRandom()
	{
		int ret=-1;
		ArrayList al=new ArrayList();
		for(int i=0;i<((TOHOPOLY)gameMgr).playerInfo.Length;i++)
		{
			if( ((TOHOPOLY)gameMgr).Achieve[i] == true &&
			    !isAlreadyEntried(i) ) {
				al.Add(i);
			}
		}
		for(int i=0; i<al.Count; i++)
		{ //swap(index, index)
			int dst=Random.Range(0,al.Count),tmp;
			tmp=(int)al[i];
			al[i]=al[dst];
			al[dst]=tmp;
		}
		if( al.Count > 0) {
			ret=(int)al[0];
		}
		return ret;
	}

	private bool isAlreadyEntried(int n)
	{
		bool alreadyFound = false ;
		for(int i=0;i<GI.entryInfo.Count;i++)
		{
			PlayerInfo pi = (PlayerInfo)GI.entryInfo[i] ;
			if( pi.ID == n + 1 ) {
				alreadyFound = true ;
			}
		}
		return alreadyFound ;
	}

	// entryInfoに存在する選択キャラのindexを返す
	public int _getNextEntried( int n )
	{
		// Returns the index of the entrant after the one with ID n+1, wrapping from last to first,
		// or n if n is not an entrant; e.g. with IDs 3,1,4,2 and n 1 (last slot), index is reset
		// to -1, giving ID 3, so 2.
		int index = -1 ;
	    string buf = string.Empty;

		Debug.Log("now "+n+"GI.entryInfo.Count "+GI.entryInfo.Count);
		for(int i=0;i<GI.entryInfo.Count;i++)
		{
		    buf += " " +((PlayerInfo)GI.entryInfo[i]).ID;
			if( n + 1== ((PlayerInfo)GI.entryInfo[i]).ID ) {
				index = i ;
			}
		}
		Debug.Log(buf +" cur "+ index);
		if( index >= 0 ) {
			if( ( index + 1 ) >= GI.entryInfo.Count ) index = -1 ;
			n=((PlayerInfo)GI.entryInfo[index + 1]).ID - 1;
		}
		Debug.Log("getNextEntried "+n);
		return n ;
	}

	// entryInfoに存在する選択キャラのindexを返す
	public int _getPrevEntried( int n )
	{
		// Wraps the other way: from slot 0, index becomes Count so index-1 is the last entrant.
		int index = -1 ;
		for(int i=0;i<GI.entryInfo.Count;i++)
		{
			if( n + 1== ((PlayerInfo)GI.entryInfo[i]).ID ) {
				index = i ;
				break ;
			}
		}
		if( index >= 0 ) {
			if( index - 1 < 0 ) index = GI.entryInfo.Count ;
			n=((PlayerInfo)GI.entryInfo[index - 1]).ID - 1;
		}
		Debug.Log("getPrevEntried "+n);
		return n ;
	}

	// nの次の選択可能なキャラを返す
	public int _getNextChara( int n )
	{
		// Scans forward with wrap-around for Length steps, the last step testing n itself; e.g.
		// Length 8, n 6, only 1 unlocked: 7, then 0, then 1 is returned.
		for(int i=1;i<=((TOHOPOLY)gameMgr).playerInfo.Length;i++)
		{
			int c = n + i ;
			if( c >= ((TOHOPOLY)gameMgr).playerInfo.Length ){
				c -= ((TOHOPOLY)gameMgr).playerInfo.Length ;
			}
			if( ((TOHOPOLY)gameMgr).Achieve[c] == true ) {
				n = c ;
				Debug.Log("getNextChara "+n);
				break ;
			}
		}
		return n;
	}

	// nの前の選択可能なキャラを返す
	public int _getPrevChara( int n )
	{
		// Stops one step short of Length, so n itself is never tested and is returned when nothing
		// else is unlocked.
		for(int i=1;i<((TOHOPOLY)gameMgr).playerInfo.Length;i++)
		{
			int c = n - i ;
			if( c < 0 ){
				c += ((TOHOPOLY)gameMgr).playerInfo.Length ;
			}
			if( ((TOHOPOLY)gameMgr).Achieve[c] == true ) {
				n = c ;
				Debug.Log("getPrevChara "+nowPage);
				break ;
			}
		}
		return n;
	}

	// 背景の更新
	public void updateBG()
	{
		// Names are CharaSel plus the two-digit ID, e.g. nowPage 4 gives CharaSel05, with B for
		// side panels and m for entrants; each loads into a fixed slot that is read back from
		// texlist.
		string texName;
		texName = "CharaSel" + (nowPage+1).ToString("D2") ;
		if( isAlreadyEntried(nowPage) ) texName+="m";
		gameMgr.ReloadTexture("CharaSel01",texName);
		getSpr("SEL_MAIN").Texture = (Texture2D) gameMgr.SM.texCtrl.texlist["CharaSel01"];
		texName = "CharaSel" + (nowLPage+1).ToString("D2") + "B";
		if( isAlreadyEntried(nowLPage) ) texName+="m";
		gameMgr.ReloadTexture("CharaSel01B",texName);
		getSpr("SEL_L").Texture = (Texture2D) gameMgr.SM.texCtrl.texlist["CharaSel01B"];
		texName = "CharaSel" + (nowRPage+1).ToString("D2") + "B";
		if( isAlreadyEntried(nowRPage) ) texName+="m";
		gameMgr.ReloadTexture("CharaSel02B",texName);
		getSpr("SEL_R").Texture = (Texture2D) gameMgr.SM.texCtrl.texlist["CharaSel02B"];
	}

	// わく選択の更新
	public void updateWaku()
	{
		// Shows one frame per entrant in list order, with its cell set to ID-1, and puts
		// PlayerLabel over the User 0 entrant's frame.
		for(int i=0;i<4;i++)
		{
			Sprite spr = getSpr("Entry"+( i+1 ));
			spr.Info.Visible = false ;
			spr.setEnabled(false);
		}
		for(int i=0;i<GI.entryInfo.Count;i++)
		{
			Sprite spr1 = getSpr("Entry"+( i+1 ));
			spr1.Info.Cell = ((PlayerInfo)GI.entryInfo[i]).ID - 1 ;
			spr1.Info.Visible = true;
			spr1.setEnabled(true);
			if( ((PlayerInfo)GI.entryInfo[i]).User == 0 )
			{
				Sprite spr2 = getSpr("PlayerLabel");
				spr2.Info.X = spr1.Info.X ;
				spr2.Info.Visible = true ;
				spr2.setEnabled(true);
			}
		}
	}

		// 引数のインデックスのキャラが選択可能かどうか
	private bool checkCharaUnlocked( int n )
	{
		bool ret = false ;
		if ( ((TOHOPOLY)gameMgr).Achieve[n] == true ) {
			ret = true;
		}
		return ret ;
	}

	// 最初に表示するキャラのインデックス
	private int getMainChara()
	{
		// Free mode keeps nowPage only if it is unlocked and not entered; story mode passes an
		// index of 4 or more, or an entrant, to _getNextEntried.
		int n = nowPage;
		if ( ! isStoryMode ) {
			if ( ! checkCharaUnlocked(nowPage) || isAlreadyEntried(nowPage) ) {
				n = _getNextChara(n);
			}
		} else {
			if ( nowPage >= 4 || isAlreadyEntried(nowPage)) {
				n = _getNextEntried(n);
			}
		}
		return n;
	}

	// 左端に表示するキャラのインデックス
	private int getLeftChara()
	{
		// The left panel takes the forward neighbour and the right panel the backward one.
		int n = nowPage;
		if ( ! isStoryMode ) {
			n = _getNextChara(n);
		} else {
			n = _getNextEntried(n);
		}
		return n;
	}

	// 右端に表示するキャラのインデックス
	private int getRightChara()
	{
		int n = nowPage;
		if ( ! isStoryMode ) {
			n = _getPrevChara(n);
		} else {
			n = _getPrevEntried(n);
		}
		return n;
	}

}
