/*
 * Shows a text message set through setText and closes when Btn_OK is clicked; other clicks are
 * ignored.
 */
using UnityEngine;
public class GM_OKDLG : GameMode {
	public GM_OKDLG() {
		UID = 15.0f;
	}
	public override void OnStart() {
	}
	public override void OnUpdate() {
	}
	public override void OnLClick(System.Object obj) {
		Sprite s = (Sprite)obj;
		switch (s.Info.Name) {
		case "Btn_OK": {
			RemoveMode();
			break;
		}
		}
	}
	public void setText(string t) {
		getSpr("DLG_TEXT").Info.Text = t;
		getSpr("DLG_TEXT").Info.FontHeight = eFONTSIZE.FS_NORMAL;
	}
}
