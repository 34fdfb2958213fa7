/*
 * Checks start-up timing: the logo is hidden at 0.5 s, the warning image shows by 3 s and the logo
 * mode still holds at 6 s. By 10 s the title shows its six buttons and plays its music. Exit asks
 * once, and its OK ends the host.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void StartReachesTitleThroughLogoWarningAndMovie()
	{
		H.Wait(0.5f);
		Assert.IsType<GM_LOGO>(Mode);
		Assert.False(H.Find("LOGO").Info.Visible);
		H.Wait(2.5f);
		Assert.True(H.Find("LOGO").Info.Visible);
		Assert.Equal("WARNING", H.Find("LOGO").Texture.name);
		H.Wait(3f);
		Assert.IsType<GM_LOGO>(Mode);
		H.Wait(4f);
		Assert.IsType<GM_TITLEMENU>(Mode);
		Assert.Equal(new[] { "Config", "Exit", "FreeGame", "LoadGame", "NewGame", "Tutorial" }, H.Buttons().OrderBy(b => b));
		Assert.Contains(G.bgmObj.Cast<AudioSource>(), s => s.clip.name == "TOHO_BGM0" && s.isPlaying);
	}

	[Fact]
	public void ExitAsksThenQuits()
	{
		ToTitle();
		H.Click("Exit");
		Assert.Contains(H.Texts(), t => t.EndsWith("ゲームを終了します。"));
		Assert.Equal(new[] { "Btn_OK" }, H.Buttons());
		Assert.False(H.Ended);
		H.Click("Btn_OK");
		Assert.True(H.Ended);
	}
}
