/*
 * Shows a speech bubble with text for 1.5 seconds. setSrf chooses the left or right bubble by
 * which half of the screen x falls in, and OnUpdate removes the mode once 1.5 seconds have passed
 * since OnStart, but only after setSrf has set spr.
 */
using UnityEngine;
//会話時の吹き出しにテキストを表示するゲームモード
public class GM_SRF : GameMode
{
    /// <summary>
    /// Stays null until setSrf runs; until then OnUpdate never ends the mode, and if setSrf comes
    /// later than 1.5 seconds the mode closes on the next frame.
    /// </summary>
    Sprite spr;
    float sTime;
    public GM_SRF()
    {
        UID = 17F;

    }
    public override void OnStart()
    {
        sTime = Time.time;

        getSpr("FONT_H").Info.Text = " ";
        getSpr("FONT_H").Info.FontHeight = eFONTSIZE.FS_NORMAL;

    }
    //一定時間経ったらこのモードは終わる
    public override void OnUpdate()
    {
        if (spr == null)
        {
            return;
        };
        if (Time.time - sTime > 1.5F)
        {
            RemoveMode();
        }
    }
    //吹き出しとテキストの表示
    public void setSrf(int x, int y, string s)
    {
        // For example, with idWidth 800, x 300 uses the left bubble drawn at x 400, and x 500 uses
        // the right bubble with its right edge at 500.
        if (x < gameMgr.idWidth / 2)
        {
            spr = getSpr("Fuki_L");
            spr.Info.X = x + 100;
            spr.Info.Y = y;

            spr.Info.Visible = true;

            getSpr("FukiText_L").Info.Text = s;
            getSpr("FukiText_L").Info.Visible = true;
            getSpr("FukiText_L").Info.FontHeight = eFONTSIZE.FS_SMALL;

            // Moves the child text sprites to follow the bubble's new X and Y.
            spr.updateChildPosition();

        }
        else
        {
            spr = getSpr("Fuki_R");
            spr.Info.X = x - spr.Info.Width;
            spr.Info.Y = y;

            spr.Info.Visible = true;

            getSpr("FukiText_R").Info.Text = s;
            getSpr("FukiText_R").Info.Visible = true;
            getSpr("FukiText_R").Info.FontHeight = eFONTSIZE.FS_SMALL;

            spr.updateChildPosition();
        }
    }
}
