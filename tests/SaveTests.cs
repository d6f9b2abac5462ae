/*
 * Writes one value, reads the raw save file to show that it holds Base64 of UTF-8 text containing
 * the key name, then reboots with keepSave. After the reboot it reads back the value and L0H0,
 * which the save holds as "True".
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class SaveTests
{
    [Fact]
    public void SettingIsSavedToTheBase64FileAndReadBackAfterARestart()
    {
        TestGame.Boot();
        GameDataManager.SetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow, "5");
        var raw = System.IO.File.ReadAllText(System.IO.Path.Combine(TestGame.SaveDir, AppConst.GameGlobalFile));
        Assert.Contains("LevelNow", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(raw)));

        TestGame.Boot(keepSave: true);
        Assert.Equal("5", Saved(AppConst.KeyLevelNow));
        Assert.Equal("True", Saved("L0H0"));
    }
}
