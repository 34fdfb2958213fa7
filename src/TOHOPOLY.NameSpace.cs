/*
 * Defines the character IDs, the serializable records for each player and each board square, and
 * the game constants. PlayerInfo and AreaInfo each build an independent copy of themselves through
 * a binary serialization round trip. AreaInfo also works out a square's current value from its
 * Income and an index held in Value.
 */
using System;
using UnityEngine;

// ゲームで使用する用語、場所の定義
public enum CharaID
{
	NONE = 0,
	REIMU,
	SANAE,
	AYA,
	SAKUYA,
	REMIRIA,
	YOUMU,
	MARISA,
	TENSHI,
};

// プレイヤの情報
[Serializable]
public class PlayerInfo
{
	public short ID;
	public string CharaName;
	public short MPower;
	public short Mana;
	public byte	User;
	public short X;
	public short Y;
	public short step;		// 歩数を管理しておきます
	public short IncomePoint;
	public short degree;		// 方角
	public float tmpTime;
	public bool alive;			// 生存判定侍
	public short Left;
	public short DiceNum;
	public float IncomeRate;
	public float PayRate;
	public float BuyRate;
	public bool Reflect;
	public bool AutoDice;
	public short BuyPower;		// 買える額
	public short StartX;
	public short StartY;
	/// <summary>
	/// Four slots, the same count as MAX_ITEM.
	/// </summary>
	public int[] item = new int[4];	
	public int prevX;   // 今のマスに来る直前のマスのXは？
	public int prevY;	// 今のマスに来る直前のマスのYは？
	public int Rest;
	public int DiceUseNum;
	public bool ForcedStop;
	// ロジック用
	public bool bPaid;			// 通行料になるか否か
	public int ReservedDice = -1;	// 次回の出目を指定する。未設定の場合は-1
	public bool GoingToBealive;

	/// <summary>
	/// Serializing into memory and reading back builds a separate copy of every field, the item
	/// array included, so changes to the clone never reach this object. The stream is rewound to 0
	/// because Deserialize reads from the current position.
	/// </summary>
	public PlayerInfo DeepClone()
	{
		object retval;

		// ディープコピー
        using( System.IO.MemoryStream _memoryStream = new System.IO.MemoryStream() ) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = 
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            //シリアライズする
            formatter.Serialize( _memoryStream, this );
            //ストリームのインスタンス位置を最初に戻す
            _memoryStream.Position = 0;

            //逆シリアライズして返す
            retval =
                formatter.Deserialize( _memoryStream );
	    }

		return retval as PlayerInfo;
	}
}

// エリアの情報
[Serializable]
public class AreaInfo
{
	public short ID;
	public string Name;
	public short Landatr;
	public short Owner;
	public short Income;     // 場所当たりの収入
	public short Value;		 // 土地の値段
	public short Affiliation;
	public byte Dir;       // マスの方角
	public int mapx;
	public int mapy;
	public int item;

	public AreaInfo DeepClone()
	{
		object retval;

		// ディープコピー
        using( System.IO.MemoryStream _memoryStream = new System.IO.MemoryStream() ) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = 
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            //シリアライズする
            formatter.Serialize( _memoryStream, this );
            //ストリームのインスタンス位置を最初に戻す
            _memoryStream.Position = 0;

            //逆シリアライズして返す
            retval =
                formatter.Deserialize( _memoryStream );
	    }

		return retval as AreaInfo;
	}

	/// <summary>
	/// The result is Income times the multiplier picked by Value, times 5, truncated to short. For
	/// example, Income 20 with Value 2 gives 20 × 2.0 × 5 = 200, and Income 15 with Value 1 gives
	/// 112.5, stored as 112. Value must be 0 to 6, or the array index throws.
	/// </summary>
	public short NowVelue()
	{
		// 倍率を求めてんのよ
		float[]	fValue = new float[ 7 ];
		fValue[ 0 ] = 1.0f;
		fValue[ 1 ] = 1.5f;
		fValue[ 2 ] = 2.0f;
		fValue[ 3 ] = 3.0f;
		fValue[ 4 ] = 4.0f;
		fValue[ 5 ] = 6.0f;
		fValue[ 6 ] = 8.0f;
		
		return (short)( this.Income * fValue[ (int)this.Value ] * 5 );
	}
}

// ゲームの定数
public enum eGB_Const
{
	MAX_ITEM		= 4,		// アイテム保持数
	MAX_MIKUJI		= 12,
	MAX_STREET		= 12,
	MAX_ITEMTYPE	= 18
};

// --- define ---
// ～～～固有っぽい定義がしたいから～～～作ります。
internal enum eGK_Const
{
	MAX_ITEM		= 4,		// アイテム保持数
};
