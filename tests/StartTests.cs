/*
 * Each test boots the game afresh through TestGame, then drives the start window, the UI root, a
 * frames-per-second counter or the help window, and checks their fields, the save and the logs and
 * records on Host. A value written to the save between two boots is read only by a boot that keeps
 * the save, which is how level progress is set up here.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// JOBS.md 1, 2, 15, 17, 18, 19
public class StartTests
{

    [Fact]
    public void Boot_OpensTheStartWindowWithItsTextsAndTheMusic()
    {
        TestGame.Boot();
        Assert.True(Start.gameObject.activeInHierarchy);
        Assert.Equal("Title2", Start.m_Title.sprite.name);
        Assert.Equal("Start", Start.m_StartText.text);
        Assert.Equal("Level 1", Start.m_LevelText.text);
        Assert.True(SoundManager.Instance.m_ASBGM.isPlaying);
        Assert.Equal("bgm_main", SoundManager.Instance.m_ASBGM.clip.name);
        // Even a plain boot already finds this key set to "True" in the save, so booting writes to
        // the save as well as reading it.
        Assert.Equal("True", Saved("L25H0"));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("error"));
    }

    [Fact]
    public void NextPre_MovesBetweenReachedLevelsAndShowsTheirAchievements()
    {
        TestGame.Boot();
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, "2");
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, "L1A1", "True");
        // The saved level is read only by the second boot, and a stored 2 shows as "Level 3", so
        // the stored value is 0-based.
        TestGame.Boot(keepSave: true);
        Image Prev() => Start.m_MidButtons[2].GetComponent<Image>();
        Image Next() => Start.m_MidButtons[1].GetComponent<Image>();
        Assert.Equal("Level 3", Start.m_LevelText.text);
        // Index 2 of m_MidButtons is the previous button and index 1 is the next; on the first
        // level only the previous button is switched off.
        Start.Btn_NextPre(-2);
        Assert.False(Prev().enabled);
        Assert.True(Next().enabled);
        Start.Btn_NextPre(1);
        Assert.Equal("Level 2", Start.m_LevelText.text);
        Assert.True(Prev().enabled);
        // On the second level only the shiny image at index 1 is lit, which matches the single
        // achievement key written above.
        Assert.True(Start.m_AchieveShiny[1].GetComponent<Image>().enabled);
        Assert.False(Start.m_AchieveShiny[0].GetComponent<Image>().enabled);
        // One more step lands on the third level, the highest one reached, so the next button
        // turns off.
        Start.Btn_NextPre(1);
        Assert.False(Next().enabled);
    }

    [Fact]
    public void PastTheLastLevel_StartBecomesMoreGames()
    {
        // A saved 26 still shows "Level 26", whereas a saved 2 showed "Level 3", so the shown
        // level stops at the last one, and one further step moves past it.
        BootAtLevel(26);
        Assert.Equal("Level 26", Start.m_LevelText.text);
        Start.Btn_NextPre(1);
        Assert.Equal("More games", Start.m_StartText.text);
        Assert.False(Start.m_HelpImage.enabled);
        // From the slot past the last level, Start records a URL opening and loads no level.
        Start.Btn_Start();
        Assert.Contains("url " + AppConst.MoreGameUrl, Host.Records);
        Assert.True(LevelManager.Instance.m_LevelNow == null);
    }

    [Fact]
    public void Language_FollowsTheSystemAndAMissingKeyLogsAnError()
    {
        TestGame.Boot(language: SystemLanguage.ChineseSimplified);
        Assert.Equal("开始", Start.m_StartText.text);
        Assert.Equal("第1关", Start.m_LevelText.text);
        Assert.Equal("Title1", Start.m_Title.sprite.name);
        Assert.True(string.IsNullOrEmpty(LanguageManager.Instance.GetLanguage("NoSuchKey")));
        Assert.Contains("error: ID = NoSuchKey Language Not Found", Host.Logs);
        TestGame.Boot(language: SystemLanguage.French);
        Assert.Equal("Start", Start.m_StartText.text);
    }

    [Fact]
    public void ScreenFeedback_TapRippleFloatingTextAndSpinner()
    {
        TestGame.Boot();
        var ui = UIRoot.Instance;
        Host.SetMouse(new Vector2(300, 200), down: true);
        Host.Frame();
        Assert.Equal(new Vector3(300, 200, 0), ui.m_ClickEffect.position);

        ui.ShowFloat("hello");
        Host.Run(0.5f);
        Assert.Equal("hello", ui.m_Text.text);
        Assert.True(ui.m_Text.rectTransform.anchoredPosition.y > 0 && ui.m_Text.color.a == 1);
        // After 2.1 seconds in all, the floating text has risen to y 200 and faded to fully
        // transparent.
        Host.Run(1.6f);
        Assert.Equal(200, ui.m_Text.rectTransform.anchoredPosition.y, 1);
        Assert.Equal(0, ui.m_Text.color.a, 2);

        ui.ShowLoading();
        Host.Run(0.5f);
        Assert.True(ui.m_LoadingSign.enabled && ui.m_LoadingBG.raycastTarget);
        Assert.NotEqual(0, ui.m_LoadingSign.rectTransform.eulerAngles.z, 1);
        ui.HideLoading();
        Assert.False(ui.m_LoadingSign.enabled || ui.m_LoadingBG.raycastTarget);
    }

    [Fact]
    public void FpsCounter_ShowsFramesPerSecondOfRealTime()
    {
        TestGame.Boot();
        new GameObject("FPS").AddComponent<FPSCounter>();
        // With the time scale at 0, one second of 1/20-second frames still reads 20, so the
        // counter measures real time.
        Time.timeScale = 0;
        Host.Run(1, 1f / 20);
        Assert.Equal("20", Host.GuiLabels.Single());
    }

    [Fact]
    public void OlderHintScreen_OpensByNameAndAsksForAnAdFirst()
    {
        TestGame.Boot();
        var help = WindowManager.Instance.OpenWindow<Window_Help>(WindowName.Window_Help);
        Assert.True(help.m_Mask.enabled);
        help.Btn_GetHint();
        var cw = TestGame.Window<Window_CW>(WindowName.Window_CW);
        Assert.True(cw.gameObject.activeInHierarchy);
        Assert.Equal(LanguageManager.Instance.GetLanguage(LanguageID.TxtWatchAD), cw.m_CWContent.text);
    }
}
