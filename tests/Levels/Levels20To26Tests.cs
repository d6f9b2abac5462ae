/*
 * Plays levels 20 to 26 end to end through the TestGame helpers. Each test loads a level with
 * Play.Level, whose zero-based index loads the level one higher. It then feeds the level bag
 * selections, named operations and direct button calls while Play.Until polls the running game.
 * The waits form a fixed chain in which each one gates the next input, so moving an input above
 * its wait can send it while the level is not yet ready for it. Winning tests end on Play.Won, and
 * failing ones check Play.FailedType and, where the level exposes it, the car or storm that ended
 * the run.
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class Levels20To26Tests
{
    /// <summary>
    /// Expression-bodied, so the bag window is looked up again on each use and is never kept from
    /// an earlier call.
    /// </summary>
    static Window_Bag Bag => TestGame.Window<Window_Bag>(WindowName.Window_Bag);
    // the rider has reached the level's last stop (which stays unmarked until the level finishes)
    static bool AtLastStop(LevelBase level) => Start.m_GroundRoot.anchoredPosition.x <= level.m_StopPosX[level.m_StopPosX.Length - 1];

    [Fact]
    public void Level20_SugarForTheChildAndTheClockSentTheGrannyAwaySoTheRiderGetsInside()
    {
        // Play.Level(19) loads Level20, just as Play.Level(0) loads Level1 in SettingsStoreTests.
        // The cast throws at once if a different level type was loaded.
        var level = (Level20)Play.Level(19);
        // Play.Arrived takes a stop index, and later waits in each test use higher indexes as the
        // rider moves on.
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("ClickCamera");
        // The sugar reaches the bag only some time after the camera click, so the test polls for
        // it before selecting it.
        Assert.True(Play.Until(() => Bag.HasItem("L20Sugar")));
        Play.Select("L20Sugar");
        Play.Operation("ChildClickEvent");
        Play.Operation("StaffClickEvent");
        Assert.True(Play.Until(() => Play.Arrived(2)));
        // Play.State is the xUnit failure message, so a wait that times out reports the game's
        // state.
        Assert.True(Play.Until(() => Play.Arrived(3)), Play.State);
        // Clicks the clock three times with half a second of game time between clicks.
        for (int i = 0; i < 3; i++)
        {
            Play.Operation("ClickClockEvent");
            Host.Run(0.5f);
        }
        // Compares the float x exactly, so the walk must come to rest on -660 itself.
        Assert.True(Play.Until(() => level.m_OldMotherWalkAway.rectTransform.anchoredPosition.x == -660));
        // ChangeDirection(1) sends the rider on, and AtLastStop then confirms the end of the
        // route.
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => AtLastStop(level)), Play.State);
        Play.Operation("GetL20Inside");
        // Waiting for Ended and then asserting Won keeps "the level did not end" apart from "the
        // level ended in a loss".
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level21_NewtonExplodesThenTheLampChargedLetsTheRiderInside()
    {
        var level = (Level21)Play.Level(20);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("ClickManEvent");
        Assert.True(Play.Until(() => Play.Arrived(1)), Play.State);
        // Takes the click count from the level's own m_MaxClickTimes, and the battery fill must
        // then be exactly 1.
        for (int i = 0; i < level.m_MaxClickTimes; i++) Play.Operation("LightClickEvent");
        Assert.Equal(1f, level.m_BatteryPower.fillAmount);
        Assert.True(Play.Until(() => Play.Arrived(2)), Play.State);
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => AtLastStop(level)), Play.State);
        Play.Operation("GetL21Inside");
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level22_MagnetWinsTheToyThePramClearsTheRoadAndTheBeanstalkCarriesTheFood()
    {
        var level = (Level22)Play.Level(21);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // The magnet is selected before the turntable click, and the cow toy reaches the bag
        // later, so the test polls for it.
        Play.Select("L22Magnet");
        Play.Operation("BigTurnClickEvent");
        Assert.True(Play.Until(() => Bag.HasItem("L22CowToy")), Play.State);
        Assert.True(Play.Until(() => Play.Arrived(1)), Play.State);
        Play.Operation("Merchant");
        Play.Operation("SetL22BabyCar");
        // The tears are taken only once the dad page has moved to y -72 or below.
        Assert.True(Play.Until(() => level.m_PageDad.anchoredPosition.y <= -72), Play.State);
        Play.Operation("GetL22Teers");
        Assert.True(Play.Until(() => Play.Arrived(3)), Play.State);
        // Both items go through the same CaneVimeClickEvent, the bean first and the tears second,
        // each selected just before its click.
        Play.Select("L22MagicBean");
        Play.Operation("CaneVimeClickEvent");
        Play.Select("L22GeorgesTeer");
        Play.Operation("CaneVimeClickEvent");
        // One second of game time passes before the food is sent.
        Host.Run(1);
        Play.Operation("SendFoodClickEvent");
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level22_WithoutThePramTheRoadBlocksCrashTheRiderAndTheAmbulanceComes()
    {
        Play.Level(21);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // The pram is never set, and two ChangeDirection calls carry the rider on to stops 1 and
        // 2.
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Arrived(1)), Play.State);
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Arrived(2)), Play.State);
        // The first car in Start.m_Cars turns active before the level ends with failure type 1.
        Assert.True(Play.Until(() => Start.m_Cars[0].gameObject.activeSelf), Play.State);
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.Equal(1, Play.FailedType);
    }

    [Fact]
    public void Level23_WormForTheMoleBananaForTheMonkeyAndTheScreenDistractsGangstersThenStaff()
    {
        var level = (Level23)Play.Level(22);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Select("L23Earthworm");
        Play.Operation("ClickMoleEvent");
        // Feeding the worm to the mole is confirmed when the first m_SaiMans image turns fully
        // clear.
        Assert.True(Play.Until(() => level.m_SaiMans[0].color == Color.clear), Play.State);
        Play.Operation("GetL23Banana");
        Play.Select("L23Banana");
        Play.Operation("ClickInputerEvent");
        // Waits until the screen mask leaves white before the screen is clicked.
        Assert.True(Play.Until(() => level.ScreenMask.color != Color.white), Play.State);
        Play.Operation("ScreenClickEvent");
        Play.Operation("ScreenClickEvent");
        // Checked right after the two clicks with no wait, so clearing the first gangster must
        // happen within the click calls.
        Assert.Equal(Color.clear, level.m_Gangsters[0].color);
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Arrived(2)), Play.State);
        // A single further screen click at stop 2 clears the first staff image.
        Play.Operation("ScreenClickEvent");
        Assert.Equal(Color.clear, level.m_Staffs[0].color);
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Arrived(4)), Play.State);
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => AtLastStop(level)), Play.State);
        Play.Operation("ClickDoorEvent");
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level23_TakingTheBananaWhileTheSellerWatchesCallsThePolice()
    {
        Play.Level(22);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // The banana is taken at stop 0 with no distraction, so it never reaches the bag.
        Play.Operation("GetL23Banana");
        Assert.False(Bag.HasItem("L23Banana"));
        // Here the second car in Start.m_Cars turns active, and the expected failure type is 2.
        Assert.True(Play.Until(() => Start.m_Cars[1].gameObject.activeSelf), Play.State);
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.Equal(2, Play.FailedType);
    }

    [Fact]
    public void Level24_CloakedRiderFishesTheCharmAndTheLoveShieldCarriesHimThroughTheTraps()
    {
        var level = (Level24)Play.Level(23);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("WareCloakClickEvent");
        Play.Operation("GetL24LuckyCharm");
        // Checked without a wait, so the charm must be in the bag as soon as GetL24LuckyCharm
        // returns.
        Assert.True(Bag.HasItem("L24LuckyCharm"));
        Play.Operation("PageClickEvent");
        // Waits until m_StopMove is false, so the rider is moving again before the love item is
        // selected.
        Assert.True(Play.Until(() => !Start.m_StopMove), Play.State);
        Play.Select("L24LoveLove");
        Assert.True(Play.Until(() => Play.Arrived(3)), Play.State);
        // By stop 3 the charm has left the bag.
        Assert.False(Bag.HasItem("L24LuckyCharm"));
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level24_WithoutTheCloakTheStaffSeesTheRiderAndCallsThePolice()
    {
        Play.Level(23);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // Moving on from stop 0 without the cloak makes the run end at stop 1 with failure type 2.
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Arrived(1)), Play.State);
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.Equal(2, Play.FailedType);
    }

    [Fact]
    public void Level25_TheUnclesMeatOpensTheBarbecueAndTheFinishWinsWithTheSpecialBanner()
    {
        Play.Level(24);
        // There is no arrival wait at the start; the uncle is clicked once the rider's speed
        // equals AppConst.SpeedNormal.
        Assert.True(Play.Until(() => Start.m_Speed == AppConst.SpeedNormal));
        Play.Operation("UncleClickEvent");
        Play.Select("L25Meat");
        Assert.True(Play.Until(() => Play.Arrived(0)), Play.State);
        // The meat is placed only once m_PopCloseTrigger is enabled.
        Assert.True(Play.Until(() => Start.m_PopCloseTrigger.enabled), Play.State);
        Play.Operation("SetL25Meat");
        // Waits until the loading background stops taking raycasts before calling Finish, so the
        // click is not blocked.
        Assert.True(Play.Until(() => !UIRoot.Instance.m_LoadingBG.raycastTarget), Play.State);
        Play.Operation("Finish");
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
        // A win in this level enables the first m_SpecialAD image on the result screen.
        Assert.True(Play.Result.m_SpecialAD[0].enabled);
    }

    [Fact]
    public void Level26_JumpTheStormBeatTheCloudsSunAndDragonAndTheLastLevelEndsInMoreGames()
    {
        var level = (Level26)Play.Level(25);
        Assert.True(Play.Until(() => Play.Arrived(1)), Play.State);
        // The jump comes 1.2 seconds after arriving at stop 1 and is called directly on the level,
        // not through Play.Operation.
        Host.Run(1.2f);
        level.JumpBtn();
        Assert.True(Play.Until(() => Play.Arrived(5)), Play.State);
        Host.Run(1);
        // The cloud and sun actions each come one second after their stop (5, then 6) is reached.
        Play.Operation("SnowClound");
        Assert.True(Play.Until(() => Play.Arrived(6)), Play.State);
        Host.Run(1);
        Play.Operation("SunLaugh");
        Assert.True(Play.Until(() => Play.Arrived(7)), Play.State);
        // The dragon must rest exactly at x 220 before the full-screen click.
        Assert.True(Play.Until(() => level.m_Dragon.anchoredPosition.x == 220), Play.State);
        Play.Operation("FullScreenClickEvent");
        Assert.True(Play.Until(() => Play.Arrived(9)), Play.State);
        Assert.True(Play.Until(() => Start.m_PopCloseTrigger.enabled), Play.State);
        // ManModle takes the string argument "0".
        Play.Operation("ManModle", "0");
        Assert.True(Play.Until(() => !UIRoot.Instance.m_LoadingBG.raycastTarget), Play.State);
        level.Btn_Success();
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.True(Play.Won, Play.State);
        // After this win the result hides m_NextGo, whereas after level 0's win in ResultTests it
        // is shown.
        Assert.False(Play.Result.m_NextGo.activeSelf);
        Play.Result.Btn_Back();
        // Back on the start screen, one step forward shows "More games", and Btn_Start then
        // records a url entry for AppConst.MoreGameUrl.
        Start.Btn_NextPre(1);
        Assert.Equal("More games", Start.m_StartText.text);
        Start.Btn_Start();
        Assert.Contains("url " + AppConst.MoreGameUrl, Host.Records);
    }

    [Fact]
    public void Level26_WithoutAJumpTheStormCatchesTheRider()
    {
        var level = (Level26)Play.Level(25);
        Assert.True(Play.Until(() => Play.Arrived(1)), Play.State);
        // With no jump after stop 1, the level ends with failure type 1 and the storm's StormBase
        // marks the rider as caught.
        Assert.True(Play.Until(() => Play.Ended), Play.State);
        Assert.Equal(1, Play.FailedType);
        Assert.True(level.m_Storm.GetComponent<StormBase>().m_BeCatched);
    }
}
