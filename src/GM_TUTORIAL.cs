/*
 * Shows a seven-page tutorial. NowPage runs from 0 to 6, and the page's image "TUTO001" to
 * "TUTO007" is loaded into the texture slot cached as "TUTO001" and assigned to the background
 * sprite. Next and Back change NowPage within its bounds and reset the buttons, and Btn_Title
 * changes back to the title menu.
 */
using UnityEngine;

public class GM_TUTORIAL : GameMode
{
    /// <summary>
    /// 0-based page; the image number is NowPage + 1.
    /// </summary>
    public int NowPage;
    public GM_TUTORIAL()
    {

    }
    
    public override void OnStart()
    {
        NowPage = 0;
        // Button states are not set here; CheckButtonState runs only after a Next or Back click.
        ChangeTutorialBG(1);

    }
    
    public override void OnUpdate()
    {
        
    }
    
    private void ChangeTutorialBG(int page)
    {
        // Accepts image numbers 1 to 7 only; any other value leaves the background unchanged.
        if( 0 < page && page <= 7 ){
            // Replaces the texture cached under "TUTO001" with the one for this page; for example,
            // page 3 loads "TUTO003".
            gameMgr.ReloadTexture( "TUTO001", "TUTO" + page.ToString("D3"));
            // TextureCtrl.Reload stores a new Texture2D object, so sprites still holding the old
            // one must be reassigned, both the sprite found by getSpr and the one stored in
            // sprOrder.
            getSpr( "TUTO_BG" ).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[ "TUTO001" ];
            ((Sprite)gameMgr.SM.sprOrder[ "000000TUTO_BG" ]).Texture = (Texture2D)gameMgr.SM.texCtrl.texlist[ "TUTO001" ];
            // Logs whether the sprite now holds the cached texture object.
            if( gameMgr.SM.texCtrl.texlist[ "TUTO001" ] == ((Sprite)gameMgr.SM.sprOrder[ "000000TUTO_BG" ]).Texture ){
                Debug.Log("SAME");
            }else{
                Debug.Log("DIFF");
            }
        }
    }
    void CheckButtonState()
    {
        // The first page hides and disables Back, and the last page (6) hides and disables Next.
        switch (NowPage){
            case 0:
                getSpr( "Btn_Back" ).setEnabled(false);
                getSpr( "Btn_Next" ).setEnabled(true);
                getSpr( "Btn_Next" ).Info.Visible = true;
                getSpr( "Btn_Back" ).Info.Visible = false;
                break;
            case 6:
                getSpr( "Btn_Back" ).setEnabled(true);
                getSpr( "Btn_Next" ).setEnabled(false);
                getSpr( "Btn_Back" ).Info.Visible = true;
                getSpr( "Btn_Next" ).Info.Visible = false;
                break;
            default:
                getSpr( "Btn_Back" ).setEnabled(true);
                getSpr( "Btn_Next" ).setEnabled(true);
                getSpr( "Btn_Back" ).Info.Visible = true;
                getSpr( "Btn_Next" ).Info.Visible = true;
                break;
        }
    }
    public override void OnLClick(object obj){
        Sprite spr = (Sprite)obj;
        Debug.Log ("OnLClick : " + spr.Info.Name);
        switch( spr.Info.Name ){
            case "Btn_Next":
                // Keeps NowPage at 6 or below, so the image number never goes past 7.
                if( NowPage < 6){
                    NowPage ++;
                    gameMgr.PlaySe( "se099", false );
                    ChangeTutorialBG(NowPage+1);
                    CheckButtonState();
                }
                break;
            case "Btn_Back":
                if( NowPage > 0 ){
                    NowPage--;
                    gameMgr.PlaySe( "se099", false );
                    ChangeTutorialBG(NowPage+1);
                    CheckButtonState();
                }
                break;
            case "Btn_Title":
                ChangeMode(eGAMEMODE.GM_TITLEMENU);
                break;
        }
    }
}
