/*
 * Shows a settings screen of four sliders, for BGM volume, sound-effect volume, character SPEED
 * and AUTOSPEED. Each slider is seeded from gameMgr.sysInfo and wired so that moving it writes its
 * value back to sysInfo as a short. Only the BGM handler also applies the change through
 * SetBGMVolume. Btn_OK saves the settings with SysSaveData before removing the mode.
 */
using UnityEngine;

public class GM_CONFIG : GameMode
{
	private CtrlSlider sliderBGM = new CtrlSlider();
	private CtrlSlider sliderSE = new CtrlSlider();
	private CtrlSlider sliderSPEED = new CtrlSlider();
	private CtrlSlider sliderAUTO = new CtrlSlider();

	public GM_CONFIG()
	{
		UID = 6;	// このモードのユニークIDを指定
	}

	/// <summary>
	/// Every slider is set up in the same order: register it, attach its BG and Slider sprites,
	/// assign the stored value, call Init, then attach the OnChange handler.
	/// </summary>
	public override void OnStart()
	{
		// ボリュームスライダ
		RegistCtrl(sliderBGM);
		sliderBGM.RegistSpr("SliderBG_BGM", eCtrl.BG);
		sliderBGM.RegistSpr("Slider_BGM", eCtrl.Slider);
		sliderBGM.value  = gameMgr.sysInfo.BGM_Volume ;
		sliderBGM.Init();
		sliderBGM.OnChange = new Ctrl._OnChange(BGMonChange);
		RegistCtrl(sliderSE);
		sliderSE.RegistSpr("SliderBG_SE", eCtrl.BG);
		sliderSE.RegistSpr("Slider_SE", eCtrl.Slider);
		sliderSE.value  = gameMgr.sysInfo.SE_Volume ;
		sliderSE.Init();
		sliderSE.OnChange = new Ctrl._OnChange(SEonChange);
		RegistCtrl(sliderSPEED);
		sliderSPEED.RegistSpr("SliderBG_SPEED", eCtrl.BG);
		sliderSPEED.RegistSpr("Slider_SPEED", eCtrl.Slider);
		sliderSPEED.value  = gameMgr.sysInfo.SPEED ;
		sliderSPEED.Init();
		sliderSPEED.OnChange = new Ctrl._OnChange(SPEEDonChange);
		RegistCtrl(sliderAUTO);
		sliderAUTO.RegistSpr("SliderBG_AUTO", eCtrl.BG);
		sliderAUTO.RegistSpr("Slider_AUTO", eCtrl.Slider);
		sliderAUTO.value  = gameMgr.sysInfo.AUTOSPEED ;
		sliderAUTO.Init();
		sliderAUTO.OnChange = new Ctrl._OnChange(AUTOonChange);

		// The labels are drawn in black with the large font.
		getSpr("Lbl_BGM").Info.Red = 0f;
		getSpr("Lbl_BGM").Info.Green = 0f;
		getSpr("Lbl_BGM").Info.Blue = 0f;
		getSpr("Lbl_BGM").Info.Text = "　ＢＧＭ　" ;
		getSpr("Lbl_BGM").Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr("Lbl_SE").Info.Red = 0f;
		getSpr("Lbl_SE").Info.Green = 0f;
		getSpr("Lbl_SE").Info.Blue = 0f;
		getSpr("Lbl_SE").Info.Text = "　効果音　" ;
		getSpr("Lbl_SE").Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr("Lbl_SPEED").Info.Red = 0f;
		getSpr("Lbl_SPEED").Info.Green = 0f;
		getSpr("Lbl_SPEED").Info.Blue = 0f;
		getSpr("Lbl_SPEED").Info.Text = "キャラ速さ";
		getSpr("Lbl_SPEED").Info.FontHeight = eFONTSIZE.FS_LARGE;
		getSpr("Lbl_AUTO").Info.Red = 0f;
		getSpr("Lbl_AUTO").Info.Green = 0f;
		getSpr("Lbl_AUTO").Info.Blue = 0f;
		getSpr("Lbl_AUTO").Info.Text = " 自動送り ";
		getSpr("Lbl_AUTO").Info.FontHeight = eFONTSIZE.FS_LARGE;
	}

	public override void OnUpdate()
	{
	}

	public override void OnLClick(object obj)
	{
		Sprite sEdit = (Sprite)obj ;
		switch(sEdit.Info.Name)
		{
		// The handlers have already put the settings into sysInfo, so OK only needs to save them.
		case "Btn_OK":
			((TOHOPOLY) gameMgr).SysSaveData();
			gameMgr.PlaySe("se099",false);
			RemoveMode();	// ゲームモードの削除
			break ;
		}
	}

	// == コントロール値の変更 ==
	private void BGMonChange(object obj)
	{
		// Each handler copies its slider into sysInfo with a short cast; this one also passes the
		// raw value to SetBGMVolume.
		gameMgr.sysInfo.BGM_Volume = (short) sliderBGM.value ;
		gameMgr.SetBGMVolume(sliderBGM.value);
	}
	private void SEonChange(object obj)
	{
		gameMgr.sysInfo.SE_Volume = (short) sliderSE.value ;
	}
	private void AUTOonChange(object obj)
	{
		gameMgr.sysInfo.AUTOSPEED = (short) sliderAUTO.value ;
	}
	private void SPEEDonChange(object obj)
	{
		gameMgr.sysInfo.SPEED  = (short) sliderSPEED.value ;
	}
}
