/*
 * A direction picker overlay. setDir shows and enables the chosen arrow buttons, OnUpdate blinks
 * the buttons that are in NORMAL state, and a click writes a code to returnValue and removes the
 * mode.
 */
using UnityEngine;

public class GM_ASKWHICH : GameMode
{
	private const	int		BLINKTIME = 250;
	public	GM_ASKWHICH()
	{
		UID = 10.0f;
	}
	
	public	override	void		OnStart()
	{
	}
	
	public	override	void		OnUpdate()
	{
		// Example: time 0–249 ms hides the NORMAL buttons and 250–999 ms shows the enabled ones,
		// so they blink once per second.
		int time = (int)(Time.time * 1000.0f);
		if( time / BLINKTIME % 4 != 0 ){ foreach( Sprite obj in OwnerList ){ if( obj.Info.Enabled == true && obj.Info.ButtonStat == eButtonState.NORMAL ) obj.Info.Visible = true; } }
		else							{ foreach( Sprite obj in OwnerList ){ if( obj.Info.ButtonStat == eButtonState.NORMAL ) obj.Info.Visible = false; } }
	}
	
	public	void	setDir( bool ue, bool migi, bool shita, bool hidari )
	{
		getSpr( "BtnUp"   ).setEnabled( ue     );
		getSpr( "BtnRight").setEnabled( migi   );
		getSpr( "BtnDown" ).setEnabled( shita  );
		getSpr( "BtnLeft" ).setEnabled( hidari );
		getSpr( "BtnUp"   ).Info.Visible = ue  ;
		getSpr( "BtnRight").Info.Visible = migi  ;
		getSpr( "BtnDown" ).Info.Visible = shita  ;
		getSpr( "BtnLeft" ).Info.Visible = hidari  ;
	}
	
	public override	void	OnLClick( object obj )
	{
		Sprite	cnsp = (Sprite)obj;
		Debug.Log( cnsp.Info.Name );
		switch( cnsp.Info.Name ){
			case	"BtnUp"   :	gameMgr.returnValue.Value = 8; break;
			case	"BtnLeft" :	gameMgr.returnValue.Value = 1; break;
			case	"BtnRight":	gameMgr.returnValue.Value = 4; break;
			case	"BtnDown" :	gameMgr.returnValue.Value = 2; break;
		}
		// The mode is removed for any clicked sprite; an unlisted name leaves returnValue
		// unchanged.
		RemoveMode();
	}
}
