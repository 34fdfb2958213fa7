using UnityEngine;
using System;

/// <summary>
/// Serializable so Unity can store it. The constructor sizes the arrays to 2 achievement slots and
/// 256 script variables of each type.
/// </summary>
[System.Serializable]
public class SysInfo
{
	public short					BGM_Volume			; // Default volume of BGM
	public short					SE_Volume			; // Default volume of SE
	public short					SPEED				; // Velocity of character input
	public short					AUTOSPEED			; // sokudo of auto forwarding
	public	eLangMsg				Language			; // 言語種
	public	int[]					Achievement			; // 絵、CG の取得状態（分岐フラグ用）
	public	short[]					intVar				; // Nscripter 変数、整数
	public	float[]					floatVar			; // Nscripter 変数、小数

	public					SysInfo( )
	{
		Achievement		= new int  [2]		;
		intVar			= new short[256]	;
		floatVar		= new float[256]	;
	}
};
