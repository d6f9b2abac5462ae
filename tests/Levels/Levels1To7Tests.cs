/*
 * Plays levels 1 to 7 to a win and to one failure each, and also checks ground setup, steering and
 * the level 6 poster pop, through TestGame's Play, Start and Host helpers. Play.Level takes a
 * zero-based index and Play.Until waits for a condition. Stopped lets a test wait for m_StopMove
 * before tapping at a stop.
 */
using UnityEngine;
using Xunit;
using static TestGame;

public class Levels1To7Tests
{
    [Fact]
    public void Level1_GateUsedBeforeTheBalconyReachesTheDoorAndWins()
    {
        var level = Play.Level(0);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("GetL1Gate");
        Play.Select("L1Gate");
        Play.Operation("ClickL1Gate");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won);
        // Winning level index 0 saves KeyLevelNow as 1, the index Play.Level gives level 2.
        Assert.Equal("1", Saved(AppConst.KeyLevelNow));
    }

    [Fact]
    public void Level1_WithoutTheGateTheRiderFallsFromTheBalcony()
    {
        Play.Level(0);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // Turning the rider at stop 0 without the gate ends with FailedType 1.
        Start.ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void OpeningALevel_LaysEveryGroundPieceOfItOnTheRoad()
    {
        TestGame.Boot();
        // Two extra children join the one the table gives Level1's ground root, yet the started
        // level's root ends with none, so all three leave it, not only the first.
        var groundRoot = AssetBundleManager.Instance.LoadAsset<GameObject>(AssetBundleNames.prefabs, "Level1").GetComponent<LevelBase>().m_GroundRoot;
        new GameObject("Ground2").transform.SetParent(groundRoot, false);
        new GameObject("Ground3").transform.SetParent(groundRoot, false);
        Start.Btn_Start();
        Assert.Equal(0, LevelManager.Instance.m_LevelNow.m_GroundRoot.childCount);
    }

    static bool Stopped => Start.m_StopMove;

    [Fact]
    public void Level2_BellScaresThePigeonsAndTheCardOpensTheDoor()
    {
        Play.Level(1);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("ClickL2Bell");
        // Arriving at stop 2 is not enough; the test also waits for the rider to stop before the
        // card taps.
        Assert.True(Play.Until(() => Play.Arrived(2)));
        Assert.True(Play.Until(() => Stopped));
        Play.Operation("GetL2Card");
        Play.Select("L2Card");
        Play.Operation("ClickL2LockDoor");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level2_DrivingOverThePigeonsBringsThePolice()
    {
        Play.Level(1);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // Tapping the pigeons instead of ringing the bell ends with FailedType 2.
        Play.Operation("SetL2Gugugu");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    [Fact]
    public void Level3_CraneLiftsTheTreeAndTheBellIsAnswered()
    {
        Play.Level(2);
        Assert.True(Play.Until(() => Play.Arrived(1)));
        // The crane tap at stop 1 clears the way; tapping the fallen tree there instead ends with
        // FailedType 1.
        Play.Operation("SetL3Crane");
        Assert.True(Play.Until(() => Play.Arrived(2)));
        Assert.True(Play.Until(() => Stopped));
        Play.Operation("ClickL3Btn");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level3_DrivingOnIntoTheFallenTreeCrashes()
    {
        Play.Level(2);
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Play.Operation("SetL3FellDownTree");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level4_BowlThenBoneKeepTheDogBusyAndTheDoorOpens()
    {
        Play.Level(3);
        Assert.True(Play.Until(() => Play.Arrived(1)));
        // The bowl must go before the bone; the bone alone, tapped twice, ends with FailedType 1.
        Play.Select("L4DogBowl");
        Play.Operation("SetL4Door");
        Play.Select("L4Bone");
        Play.Operation("SetL4Door");
        Play.Operation("SetL4Door");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level4_BoneWithoutTheBowlAndTheDogBites()
    {
        Play.Level(3);
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Play.Select("L4Bone");
        Play.Operation("SetL4Door");
        Play.Operation("SetL4Door");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level5_BalloonCheersTheChildThenTheLiftTakesTheRiderUp()
    {
        var level = Play.Level(4);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("SetL5ChildCry");
        // Waits for m_UnclePraise to turn white before taking the screwdriver; taking it first
        // ends with FailedType 2.
        Assert.True(Play.Until(() => ((Level5)level).m_UnclePraise.color == Color.white));
        Play.Operation("GetL5BoltDriver");
        Assert.True(Play.Until(() => Stopped));
        Play.Operation("GetL5Inside");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level5_TakingTheScrewdriverWhileTheChildCriesGetsTheRiderCaught()
    {
        Play.Level(4);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("GetL5BoltDriver");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    [Fact]
    public void Level6_GateOverTheHoleAndPaperForTheHand()
    {
        Play.Level(5);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // The gate over the hole lets the rider reach stop 1; paper for the hand wins, while
        // sandpaper ends with FailedType 2.
        Play.Select("L6Gate");
        Play.Operation("SetL6Hole");
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Assert.True(Play.Until(() => Stopped));
        Play.Select("L6Paper");
        Play.Operation("SetL6Hand");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level6_SandpaperForTheHandBringsThePolice()
    {
        Play.Level(5);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Select("L6Gate");
        Play.Operation("SetL6Hole");
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Assert.True(Play.Until(() => Stopped));
        Play.Select("L6SandPaper");
        Play.Operation("SetL6Hand");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    [Fact]
    public void Level7_BambooFoamAndClothMakeARaftToTheGirl()
    {
        Play.Level(6);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // Bamboo, foam and cloth are each selected and given to the rider in turn; the boat tap
        // instead ends with FailedType 2.
        foreach (var item in new[] { "L7Bamboo", "L7Foam", "L7Cloth" })
        {
            Play.Select(item);
            Play.Operation("SetChMain");
        }
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level7_TakingTheUnclesBoatGetsTheRiderCaught()
    {
        Play.Level(6);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("Boat");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    [Fact]
    public void Level1_TheRiderSpeedsUpThenDrivesAndSlidingTurnsHim()
    {
        var level = Play.Level(0);
        // The rider starts at SpeedUp and drops to SpeedNormal once m_PointerTweener exists. A
        // press at x 600 moved to 350 over two frames, 250 pixels leftward, reverses the speed to
        // -SpeedNormal and flips the rider's root to scale x -1.
        Assert.Equal(AppConst.SpeedUp, Start.m_Speed);
        Assert.True(Play.Until(() => Start.m_PointerTweener != null));
        Assert.Equal(AppConst.SpeedNormal, Start.m_Speed);
        Host.SetMouse(new Vector2(600, 300), down: true);
        Host.Frame();
        Host.SetMouse(new Vector2(350, 300));
        Host.Frame();
        Assert.Equal(-AppConst.SpeedNormal, Start.m_Speed);
        Assert.Equal(-1, level.m_CHMain.m_Root.localScale.x);
    }

    [Fact]
    public void Level6_PosterPopSpeedsTimeUpUntilTheCloseTrigger()
    {
        var level = Play.Level(5);
        // Opening the poster pop runs time at 5 and enables the close trigger and turning;
        // Btn_ClosePop restores 1, disables both and hides the pop.
        level.m_Pops[0].Btn_OpenPop();
        Assert.Equal(5, Time.timeScale);
        Assert.True(Start.m_PopCloseTrigger.enabled && Start.m_ChangeDirectionAble);
        Assert.Equal("Poster text 1", ((Pop6Poster)level.m_Pops[0]).m_LnaguageTexts[0].text);
        Start.Btn_ClosePop();
        Assert.Equal(1, Time.timeScale);
        Assert.False(Start.m_PopCloseTrigger.enabled || Start.m_ChangeDirectionAble);
        Assert.False(level.m_Pops[0].gameObject.activeSelf);
    }
}
