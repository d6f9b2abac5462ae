/*
 * Covers the settings window, sharing, vibration and the store. Switch values live in GameManager
 * statics, pass through the save, and are read again by TestGame.Boot(keepSave: true). Time stops
 * while settings are open during a level. The store tests read prices and outcome messages from
 * the window and UIRoot text, while UnityPurchasing.SetPaidForTest and the reachability set in
 * Boot's setUp decide whether purchases succeed and whether the store starts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static TestGame;

// JOBS.md 9, 10, 16
public class SettingsStoreTests
{

    [Fact]
    public void Switches_AreAppliedSavedAndKeptAfterARestart()
    {
        TestGame.Boot();
        Start.Btn_Setting();
        var setting = TestGame.Window<Window_Setting>(WindowName.Window_Setting);
        // On a fresh boot outside a level, the second close sign is hidden and the in-game section
        // of the settings is not shown.
        Assert.False(setting.m_SignClose[1].enabled);
        Assert.False(setting.m_GameShowGo[0].activeSelf);
        // Each switch is pressed once, which turns all three off, sets both volumes to 0 and saves
        // KeySoundBGM as "False".
        setting.Btn_SoundBGM();
        setting.Btn_SoundEffect();
        setting.Btn_Shake();
        Assert.Equal(0, SoundManager.Instance.m_ASBGM.volume);
        Assert.Equal(0, SoundManager.Instance.m_ASEffect.volume);
        Assert.True(setting.m_SignClose[1].enabled);
        Assert.Equal("False", Saved(AppConst.KeySoundBGM));

        TestGame.Boot(keepSave: true);
        // After the restart all three flags are false, the BGM volume is still 0, and the settings
        // show the first close sign.
        Assert.False(GameManager.m_SoundBGM || GameManager.m_SoundEffect || GameManager.m_IsShake);
        Assert.Equal(0, SoundManager.Instance.m_ASBGM.volume);
        Start.Btn_Setting();
        Assert.True(TestGame.Window<Window_Setting>(WindowName.Window_Setting).m_SignClose[0].enabled);
    }

    [Fact]
    public void SettingsWhilePlaying_StopTimeAndRestartOrLeaveTheLevel()
    {
        Play.Level(0);
        Start.Btn_Setting();
        var setting = TestGame.Window<Window_Setting>(WindowName.Window_Setting);
        // Opening settings during a level stops time and shows the in-game section; Btn_Restart
        // then restores time, closes the window and reloads Level1.
        Assert.Equal(0, Time.timeScale);
        Assert.True(setting.m_GameShowGo[0].activeSelf);
        setting.Btn_Restart();
        Assert.Equal(1, Time.timeScale);
        Assert.False(setting.gameObject.activeSelf);
        Assert.Equal(LevelName.Level1, LevelManager.Instance.m_LevelNow.m_LevelName);
        Start.Btn_Setting();
        setting.Btn_Other();
        // After Btn_Other and one frame, the level is gone and the game is no longer running.
        Host.Frame();
        Assert.True(LevelManager.Instance.m_LevelNow == null);
        Assert.False(Start.m_GameNow);
    }

    [Fact]
    public void ShareAndShake_ScreenshotToTheShareSheetAndVibrateOnlyWhenOn()
    {
        TestGame.Boot();
        Start.Btn_Share();
        Assert.Contains("capture ScreenShot.jpg", Host.Records);
        // The capture is recorded at once, but the share call appears only after the next frame,
        // with the persistent-data path and two empty arguments.
        Assert.DoesNotContain(Host.Records, r => r.StartsWith("android Share"));
        Host.Frame();
        Assert.Contains("android Share(" + Application.persistentDataPath + "/ScreenShot.jpg, , )", Host.Records);

        Start.Btn_Setting();
        var setting = TestGame.Window<Window_Setting>(WindowName.Window_Setting);
        setting.Btn_Shake();
        // Shake starts on after a fresh boot, so the first press turns it off with no vibration,
        // and the second turns it on and vibrates.
        Assert.DoesNotContain("vibrate", Host.Records);
        setting.Btn_Shake();
        Assert.Contains("vibrate", Host.Records);
    }

    [Fact]
    public void Store_ShowsPricesAndTheStandInNeverMakesAPurchaseSucceed()
    {
        TestGame.Boot();
        Start.Btn_Setting();
        TestGame.Window<Window_Setting>(WindowName.Window_Setting).Btn_Store();
        var store = TestGame.Window<Window_Store>(WindowName.Window_Store);
        Assert.Equal(new[] { "$0.99", "$1.99" }, store.m_PriceTexts.Select(t => t.text));

        foreach (var product in new[] { "dontlate_removead", "dontlate_getanswer" })
        {
            // Each purchase shows the loading sign, hides it after one second and reports
            // "Purchase failed".
            store.Btn_BuyProduct(product);
            Assert.True(UIRoot.Instance.m_LoadingSign.enabled);
            Host.Run(1);
            Assert.False(UIRoot.Instance.m_LoadingSign.enabled);
            Assert.Equal("Purchase failed", UIRoot.Instance.m_Text.text);
        }
        UIRoot.Instance.m_Text.text = "";
        // Clearing the text and running 25 seconds checks that no later message writes it again.
        Host.Run(25);
        Assert.Equal("", UIRoot.Instance.m_Text.text);
        store.Btn_Restore();
        Host.Run(1);
        Assert.Equal("Restore failed", UIRoot.Instance.m_Text.text);
        UIRoot.Instance.m_Text.text = "";
        Host.Run(25);
        Assert.Equal("", UIRoot.Instance.m_Text.text);
        // Neither product is granted, before or after a restart.
        Assert.False(GameManager.m_RemoveAd || GameManager.m_GetAnswer);
        TestGame.Boot(keepSave: true);
        Assert.False(GameManager.m_RemoveAd || GameManager.m_GetAnswer);
    }

    [Fact]
    public void Restore_WhenTheStoreFailedToStartAsksItToStartAgain()
    {
        // setUp runs before boot with no network, so prices show "Loading". Once the network is
        // back, Btn_Restore starts the store again and the price appears after one frame.
        TestGame.Boot(setUp: () => Application.internetReachability = NetworkReachability.NotReachable);
        var store = WindowManager.Instance.OpenWindow<Window_Store>(WindowName.Window_Store);
        Assert.Equal("Loading", store.m_PriceTexts[0].text);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        store.Btn_Restore();
        Host.Frame();
        Assert.Equal("$0.99", store.m_PriceTexts[0].text);
    }

    [Fact]
    public void PaidPurchase_GrantsTheProductAndRestoreRestoresBoth()
    {
        TestGame.Boot();
        // With paid purchases turned on, buying the answers grants and saves only that product,
        // and a restore then grants ad removal as well.
        UnityPurchasing.SetPaidForTest(true);
        var store = WindowManager.Instance.OpenWindow<Window_Store>(WindowName.Window_Store);
        store.Btn_BuyProduct("dontlate_getanswer");
        Host.Run(1);
        Assert.Equal("Purchase successful", UIRoot.Instance.m_Text.text);
        Assert.True(GameManager.m_GetAnswer);
        Assert.False(GameManager.m_RemoveAd);
        Assert.Equal("True", Saved(AppConst.KeyGetAnswer));

        store.Btn_Restore();
        Host.Run(1);
        Assert.Equal("Restore successful", UIRoot.Instance.m_Text.text);
        Assert.True(GameManager.m_RemoveAd);
    }
}
