/*
 * Checks the result screen and the hint and achievement windows against the saved game. Play.Level
 * starts a level, Success or Failed ends it, Host.Frame or Host.Run lets the result appear, and
 * Saved reads values back from the global save. Effects that leave the game, such as ads, links,
 * sharing and sound effects, are checked as strings in Host.Records. TestGame.Boot(keepSave: true)
 * restarts the game while keeping what earlier steps saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

// JOBS.md 6, 7, 8
public class ResultTests
{

    [Fact]
    public void Success_SavesTheNextLevelOnlyPastTheFurthestReached()
    {
        // The first win of level 0 saves "1", and a second win of the same level after Btn_Restart
        // leaves "1" in place.
        Play.Level(0).Success();
        Host.Frame();
        Assert.True(Play.Won);
        Assert.Equal("1", Saved(AppConst.KeyLevelNow));
        Assert.True(Play.Result.m_NextGo.activeSelf);

        Play.Result.Btn_Restart();
        LevelManager.Instance.m_LevelNow.Success();
        Host.Frame();
        Assert.Equal("1", Saved(AppConst.KeyLevelNow));
    }

    [Fact]
    public void ResultButtons_NextRestartBackShareAndBanners()
    {
        // Failed(2) hides the start screen and shows the medium banner.
        Play.Level(0).Failed(2);
        Host.Frame();
        Assert.Equal(2, Play.FailedType);
        Assert.False(Start.gameObject.activeSelf);
        Assert.True(AdManager.Instance.m_BannerMed.Visible);

        // The special ad is enabled and the medium banner is hidden.
        Play.Result.ShowSpecialDonTrick();
        Assert.True(Play.Result.m_SpecialAD[0].enabled);
        Assert.False(AdManager.Instance.m_BannerMed.Visible);
        Play.Result.Btn_GoToDonTrick();
        Assert.Contains("url " + AppConst.TrickUrl, Host.Records);
        Play.Result.Btn_Share();
        Assert.Contains(Host.Records, r => r.StartsWith("android Share(") && r.Contains("ScreenShot.jpg"));
        // The banner is shown again so the test can see Btn_GetHint hide it while the level 0 hint
        // picture opens.
        AdManager.Instance.ShowBannerMed();
        Play.Result.Btn_GetHint();
        var hint = TestGame.Window<Window_Hint>(WindowName.Window_Hint);
        Assert.True(hint.gameObject.activeInHierarchy);
        Assert.Equal("L0H0", hint.m_HintPic.sprite.name);
        Assert.False(AdManager.Instance.m_BannerMed.Visible);
        hint.OnClose();

        // Btn_Next loads Level2 straight away and marks the game as running.
        Play.Result.Btn_Next();
        Assert.False(Play.Ended);
        Assert.Equal(LevelName.Level2, LevelManager.Instance.m_LevelNow.m_LevelName);
        Assert.True(Start.m_GameNow);
        LevelManager.Instance.m_LevelNow.Failed(1);
        Host.Frame();
        // Leaving from the result clears the current level, and the start screen then shows "Level
        // 2".
        Play.Result.Btn_Back();
        Host.Frame();
        Assert.True(LevelManager.Instance.m_LevelNow == null);
        Assert.False(Start.m_GameNow);
        Assert.True(Start.gameObject.activeInHierarchy);
        Assert.Equal("Level 2", Start.m_LevelText.text);
    }

    [Fact]
    public void Achievement_IsSavedAndAnimatedOnceThenShownOnTheStartScreen()
    {
        var level = Play.Level(0);
        level.GetAchieve(1);
        // The second call for the same achievement saves nothing new and plays no second effect,
        // so there is a single record.
        level.GetAchieve(1);
        Assert.Equal("True", Saved("L0A1"));
        Assert.Single(Host.Records, "play effect_defen");
        Host.Run(2);
        // After two seconds the shine for index 1 has played exactly once.
        Assert.Equal(1, Start.m_AchieveShiny[1].m_PlayCount);

        TestGame.Boot(keepSave: true);
        // After a restart, the shine image comes back on from the saved value alone.
        Assert.True(Start.m_AchieveShiny[1].GetComponent<UnityEngine.UI.Image>().enabled);
        Start.Btn_Acchieve(1);
        var achieve = TestGame.Window<Window_Achieve>(WindowName.Window_Achieve);
        Assert.Equal("L0A1", achieve.m_Icon.sprite.name);
        Assert.Equal("Achievement: " + LanguageManager.Instance.GetLanguage("L0A1"), achieve.m_Text.text);
        Start.Btn_Acchieve(2);
        // An achievement not yet earned shows toast text rather than the achievement window.
        Assert.Equal("Not earned yet", UIRoot.Instance.m_Text.text);
    }

    [Fact]
    public void Hint_ShowsTheStepHintAndMovesBetweenUnlockedOnes()
    {
        TestGame.Boot();
        Start.Btn_Help();
        var hint = TestGame.Window<Window_Hint>(WindowName.Window_Hint);
        Assert.True(hint.gameObject.activeInHierarchy);
        Assert.Equal(LanguageManager.Instance.GetLanguage("L0H0"), hint.m_HintText.text);
        // Opened from the start screen, the hint begins at L0H0 with m_NextPrevs[1] disabled and
        // no ad sign. One step forward shows L0H1, enables that control and saves the guide key.
        Assert.False(hint.m_NextPrevs[1].enabled);
        Assert.False(hint.m_WatchADSign.enabled);
        hint.Btn_NextPrev(1);
        Assert.Equal("L0H1", hint.m_HintPic.sprite.name);
        Assert.True(hint.m_NextPrevs[1].enabled);
        Assert.Equal("True", Saved(AppConst.KeyGuide));
    }

    [Fact]
    public void Hint_InALevelShowsItsCurrentStepAndStopsTime()
    {
        var level = Play.Level(0);
        level.m_StepNow = 0;
        // The step is set to 0 and then to 1, after which the hint shows L0H2 and time stays
        // stopped until the hint is closed.
        level.m_StepNow = 1;
        Start.Btn_Help();
        var hint = TestGame.Window<Window_Hint>(WindowName.Window_Hint);
        Assert.Equal("L0H2", hint.m_HintPic.sprite.name);
        Assert.Equal(0, Time.timeScale);
        hint.OnClose();
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void LockedHint_AsksForAnAdThenTheRateUsPromptThenGoesStraightToAnAd()
    {
        TestGame.Boot();
        Start.Btn_NextPre(3);
        Start.Btn_Help();
        var hint = TestGame.Window<Window_Hint>(WindowName.Window_Hint);
        var cw = TestGame.Window<Window_CW>(WindowName.Window_CW);
        // For level 3's locked hint, the confirm window opens instead of the hint, asking the
        // player to watch an ad.
        Assert.False(hint.gameObject.activeSelf);
        Assert.Equal(LanguageManager.Instance.GetLanguage(LanguageID.TxtWatchAD), cw.m_CWContent.text);
        cw.Btn_CWYes();
        Assert.Contains("ad reward", Host.Records);
        Host.Run(1.5f);
        // 1.5 seconds after the reward, L3H0 is saved as "True" and the hint opens.
        Assert.Equal("True", Saved("L3H0"));
        Assert.True(hint.gameObject.activeInHierarchy);

        hint.Btn_NextPrev(1);
        // The next locked hint asks for a rating instead, and agreeing records the like url and
        // unlocks L3H1.
        Assert.Equal(LanguageManager.Instance.GetLanguage(LanguageID.TxtAppraise), cw.m_CWContent.text);
        cw.Btn_CWYes();
        Assert.Contains("url " + AppConst.LikeUrl, Host.Records);
        Host.Run(1.5f);
        Assert.Equal("True", Saved("L3H1"));

        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, "L3H3", "");
        // This time the step goes straight to a reward ad with no prompt, for two ad records in
        // total, and L3H3 is saved.
        hint.Btn_NextPrev(2);
        Host.Run(1.5f);
        Assert.Equal(2, Host.Records.Count(r => r == "ad reward"));
        Assert.Equal("True", Saved("L3H3"));
    }

    [Fact]
    public void BoughtAnswers_UnlockEveryHint()
    {
        TestGame.Boot();
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyGetAnswer, "True");
        Start.Btn_NextPre(10);
        Start.Btn_Help();
        var hint = TestGame.Window<Window_Hint>(WindowName.Window_Hint);
        Assert.True(hint.gameObject.activeInHierarchy);
        Assert.Equal("L10H0", hint.m_HintPic.sprite.name);
        // With the bought-answers key saved as "True", level 10's hint opens directly and the
        // confirm window is never opened, so its lookup is null.
        Assert.Null(TestGame.Window<Window_CW>(WindowName.Window_CW));
    }
}
