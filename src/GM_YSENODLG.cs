/*
 * Shows a yes/no dialog. Yes writes 0 and No writes 1 into gameMgr.returnValue.Value before
 * closing, and the parent reads it in OnModeReturned. setText sets the prompt and is called right
 * after OverlapMode.
 */
using UnityEngine;
// YES or NOの dialog
public class GM_YSENODLG : GameMode
{

    public GM_YSENODLG()
    {
        UID = 14F;
    }

    public override void OnStart()
    {

    }

    public override void OnUpdate()
    {

    }

    public override void OnLClick(object obj)
    {
        Sprite spr = (Sprite)obj;
        switch (spr.Info.Name)
        {
            case "Btn_YES":
                gameMgr.returnValue.Value = 0;
                RemoveMode();
                break;
            case "Btn_NO":
                gameMgr.returnValue.Value = 1;
                RemoveMode();
                break;
        }
    }

    public void setText(string t)
    {
        getSpr("DLG_TEXT").Info.Text = t;
        getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
    }
}
