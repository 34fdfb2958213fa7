/*
 * Declares shared game types: an input record pairing a position with sprite info, and enums for
 * slider orientation, event triggers, sprite kinds, save modes, message identifiers, a tutorial
 * page limit and bit-flag text attributes.
 */
using UnityEngine;


public struct strInput
{
    Vector2 Pos;
    SpriteInfo spr;
}

public enum eSlider
{
    Horizontal,
    Vertical,
}

public enum eTrigger
{
    TRIG_TurnStart,
    TRIG_Buy,
    TRIG_Pyramiding,
    TRIG_Paying,
    TRIG_Collidered,
    TRIG_Through,
    TRIG_Stop,
    TRIG_Dropout,
    TRIG_Win,
};

public enum eSpriteType
{
    ST_PLANE = 0,
    ST_BUTTON,
    ST_TEXT,

    /// <summary>
    /// ST_MAX follows the last kind, so it equals the number of sprite types, 3.
    /// </summary>
    ST_MAX
};

public enum eSaveStat
{
    SAVE = 0,		//!< セーブ
    OVERWRITE,
    LOAD,			//!< ロード
};

#region メッセージ系

/// <summary>
/// Members are numbered by position from 0, so inserting one renumbers every later entry; msgNoData
/// is 30.
/// </summary>
public enum msg
{
    msgGAMEEND,
    //-----------------おみくじ
    msgMIKUJI_01,
    msgMIKUJI_02,
    msgMIKUJI_03,
    msgMIKUJI_04,
    msgMIKUJI_05,
    msgMIKUJI_06,
    msgMIKUJI_07,
    msgMIKUJI_08,
    msgMIKUJI_09,
    msgMIKUJI_10,
    msgMIKUJI_11,
    msgMIKUJI_12,
    //-----------------アイテム
    msgITEM_01,
    msgITEM_02,
    msgITEM_03,
    msgITEM_04,
    msgITEM_05,
    msgITEM_06,
    msgITEM_07,
    msgITEM_08,
    msgITEM_09,
    msgITEM_10,
    msgITEM_11,
    msgITEM_12,
    msgITEM_13,
    msgITEM_14,

    msgITEM_15,
    msgITEM_16,
    msgITEM_17,
    //-----------------NoData
    msgNoData,
    //-----------------Area番号
    msgAreaName00,
    msgAreaName01,
    msgAreaName02,
    msgAreaName03,
    msgAreaName04,
    msgAreaName05,
    msgAreaName06,
    msgAreaName07,
    msgAreaName08,
    msgAreaName09,
    msgAreaName10,
    msgAreaName11,
    msgAreaName12,
}
#endregion

internal enum eTUTORIAL_CONST
{
    PAGEMAX = 7,
};

internal enum eTEXTATTRIBUTE
{
    TA_LINEFEED = 1,
    TAMASK_FEED = TA_LINEFEED,
    TA_BOLD = (TA_LINEFEED << 1),
    TA_ITALIC = (TA_LINEFEED << 2),
    TAMASK_STYLE = (TA_BOLD | TA_ITALIC),
    TA_SMALL = ((TA_LINEFEED << 3)),
    TA_LARGE = ((TA_LINEFEED << 4)),
    TA_HUGE = (TA_LARGE | TA_SMALL),
    /// <summary>
    /// Size uses values 8, 16 and 32, giving mask 56; TA_HUGE sets both 8 and 16 (24), so ANDing an
    /// attribute with 56 isolates its size.
    /// </summary>
    TAMASK_SIZE = ((TA_LINEFEED << 5) | TA_LARGE | TA_SMALL),

};
