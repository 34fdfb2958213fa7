/*
 * Drives the game through a test host to check that config slider changes are written to
 * System.dat and reload in a fresh host, and that the tutorial pages forward and back and returns
 * to the title.
 */
using System.IO;
using Xunit;

public class TitleMenuTests : GameTest
{
	[Fact]
	public void ConfigSlidersAreSavedAndReadBack()
	{
		ToTitle();
		H.Click("Config");
		Assert.IsType<GM_CONFIG>(Mode);
		H.Drag("Slider_BGM", 60, 0);
		H.Drag("Slider_AUTO", 100, 0);
		Assert.Equal(5, G.sysInfo.BGM_Volume);
		Assert.Equal(3, G.sysInfo.AUTOSPEED);
		H.Drag("Slider_SPEED", 2000, 0);	// the first move lands past the end
		Assert.Equal(10, G.sysInfo.SPEED);
		// A BGM_Volume of 5 is expected to reach the first BGM AudioSource as volume 0.5.
		Assert.Equal(0.5f, ((UnityEngine.AudioSource)G.bgmObj[0]).volume);
		byte[] before = File.ReadAllBytes(Path.Combine(Data, "Sys", "System.dat"));
		H.Click("Btn_OK");
		Assert.IsType<GM_TITLEMENU>(Mode);
		Assert.NotEqual(before, File.ReadAllBytes(Path.Combine(Data, "Sys", "System.dat")));

		// A second host on the same data folder shows the values were read back from disk, not
		// kept in memory.
		Host again = new Host(Data);
		again.Wait(0.1f);
		Assert.Equal(5, again.Game.sysInfo.BGM_Volume);
		Assert.Equal(3, again.Game.sysInfo.AUTOSPEED);
		Assert.Equal(3, again.Game.sysInfo.SE_Volume);
	}

	[Fact]
	public void TutorialPagesThroughAndReturns()
	{
		ToTitle();
		H.Click("Tutorial");
		Assert.IsType<GM_TUTORIAL>(Mode);
		Assert.Equal(new[] { "Btn_Next", "Btn_Title" }, H.Buttons());
		for (int i = 0; i < 6; i++) H.Click("Btn_Next");
		Assert.Equal("TUTO007", H.Find("TUTO_BG").Texture.name);
		Assert.False(H.Find("Btn_Next").Info.Visible);
		// Btn_Back is absent from the first page's buttons, so this also checks it appears after
		// paging.
		H.Click("Btn_Back");
		Assert.Equal("TUTO006", H.Find("TUTO_BG").Texture.name);
		Assert.True(H.Find("Btn_Next").Info.Visible);
		H.Click("Btn_Title");
		Assert.IsType<GM_TITLEMENU>(Mode);
	}
}
