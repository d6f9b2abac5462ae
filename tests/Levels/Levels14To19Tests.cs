/*
 * Plays levels 14 to 19 to a win and to each tested failure with TestGame's Play helper.
 * Play.Level takes a zero-based index, so Play.Level(13) opens Level14, as the casts confirm.
 * Play.Until waits for a condition and reports whether it held, and Arrived(n) checks the rider
 * reached stop n. Play.State goes in as the assert message so a failure shows where the level
 * stood.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class Levels14To19Tests
{


    [Fact]
    public void Level14_RiceSymbolAndBellLeadTheZombieAwayAndWins()
    {
        Play.Level(13);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // Each of the three items is selected before the same ClickEvent tap; the tap with nothing
        // selected ends with FailedType 1.
        foreach (var item in new[] { "L14Rice", "L14Symbol", "L14Bell" })
        {
            Play.Select(item);
            Play.Operation("ClickEvent");
        }
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level14_TouchingTheZombieWithoutRiceGetsTheRiderCaught()
    {
        Play.Level(13);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("ClickEvent");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level15_CrossAndBottleOnTheCaughtVampireWins()
    {
        // The staff and item taps come before reaching stop 0. The vampire can be caught once
        // m_VampireStand turns clear, then takes the cross and the bottle in that order.
        var level = (Level15)Play.Level(14);
        Play.Operation("StaffClickEvent");
        Play.Operation("GetL15Cross");
        Play.Operation("GetL15Bell");
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("DoorBg");
        Assert.True(Play.Until(() => level.m_VampireStand.color == Color.clear));
        Play.Select("L15Cross");
        Play.Operation("VampireCatchedClickEvent");
        Play.Select("L15LightWithBottle");
        Play.Operation("VampireCatchedClickEvent");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level15_TakingTheCrossUnderTheStaffsEyesCallsThePolice()
    {
        Play.Level(14);
        // Taking the cross as the level opens, with no staff tap first, ends with FailedType 2.
        Play.Operation("GetL15Cross");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    [Fact]
    public void Level16_PerfectFoodForTheGirlWinsAndDoesNotAlsoFail()
    {
        var level = (Level16)Play.Level(15);
        Play.Select("L16Note");   // the recipe
        Assert.Equal("Note text 1", Object.FindObjectOfType<Note>().m_LnaguageTexts[0].text);
        Play.Select("L16Note");
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("StoreClickEvent");
        // Seven ingredient taps, peanut twice, spaced 1.2 s apart, with 1.7 s after the oil.
        foreach (var food in new[] { "GetPeanut", "GetPeanut", "GetSalt", "GetCucumber", "GetMincedchicken", "GetOil", "GetScallion" })
        {
            Play.Operation(food);
            Host.Run(food == "GetOil" ? 1.7f : 1.2f);
        }
        Play.Operation("CookingClickEvent");
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Assert.True(Play.Until(() => level.m_Gril.raycastTarget));
        Play.Select("L16PerfectFood");
        // Taken just before the winning tap, so the final count compares only what follows it.
        int captures = Host.Records.Count(r => r.StartsWith("capture"));
        Play.Operation("ClickGril");
        Assert.True(Play.Until(() => Play.Ended));
        Host.Run(5);
        // FailedType -1 means no failure was recorded alongside the win.
        Assert.True(Play.Won && Play.FailedType == -1, Play.State);
        Assert.Equal(captures + 1, Host.Records.Count(r => r.StartsWith("capture")));   // Failed() would capture again
    }

    [Fact]
    public void Level17_ClimbingToTheTopAndCallingTheBusWins()
    {
        var level = (Level17)Play.Level(16);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("ClickStairs");
        // A step right, then a step left half a second later, opens the second pop fully; a first
        // step left instead ends with FailedType 1.
        level.Btn_ToRight();
        Host.Run(0.5f);
        level.Btn_ToLeft();
        Assert.True(Play.Until(() => level.m_Pops[1].transform.localScale == Vector3.one));
        Play.Operation("ClickL17Btn");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level17_SteppingTheWrongWayFallsOffTheStairs()
    {
        var level = (Level17)Play.Level(16);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("ClickStairs");
        level.Btn_ToLeft();
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level17_StairsPopOpensOnUnscaledTimeAndCloses()
    {
        var level = Play.Level(16);
        var pop = level.m_Pops[0];
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        // With timeScale 0 the pop still grows from zero to full size within 0.3 s, and closing
        // deactivates it.
        Time.timeScale = 0;
        pop.Btn_OpenPop();
        Host.Run(0.3f);
        Assert.Equal(Vector3.one, pop.transform.localScale);
        Assert.True(pop.gameObject.activeSelf);
        pop.Btn_ClosePop();
        Assert.False(pop.gameObject.activeSelf);
    }

    [Fact]
    public void Level18_LockedWheelsAndTheBombCatchTheThiefAndWins()
    {
        Play.Level(17);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("GetL18Lock");
        // The lock is awaited in the bag before selecting it. Corn must be selected when the
        // papapa is taken; taking it with nothing selected ends with FailedType 2.
        Assert.True(Play.Until(() => TestGame.Window<Window_Bag>(WindowName.Window_Bag).HasItem("L18Lock")));
        Play.Select("L18Lock");
        Play.Operation("ClickCarEvent");
        Play.Select("L18Corn");
        Play.Operation("GetL18Papapa");
        Play.Select("L18Papapa");
        Play.Operation("ClickCarEvent");
        Host.Run(2);
        Play.Operation("GetL18Inside");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level18_TakingThePapapaWithoutCornCallsThePolice()
    {
        Play.Level(17);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("GetL18Papapa");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    // past the third store the phone's report call lights up; calling it sends a car for the old mother
    static void ReportTheOldMotherAndDriveOn()
    {
        // Selecting the phone opens it, and once the report call turns white, App2 is tapped. A
        // second select closes the phone, and the rider then reaches stop 1.
        Play.Select("L19Mobile");
        var mobile = Object.FindObjectOfType<L19Mobile>();
        Assert.True(Play.Until(() => mobile.m_ReportCall.color == Color.white));
        Play.Operation("App2");
        Play.Select("L19Mobile");
        Assert.False(mobile.gameObject.activeSelf);
        Assert.True(Play.Until(() => Play.Arrived(1)));
    }

    [Fact]
    public void Level19_ReportCallThenRightRightLeftFindsTheDoorAndWins()
    {
        var level = (Level19)Play.Level(18);
        ReportTheOldMotherAndDriveOn();
        // From GetInWay, right, right, left opens the door pop, while three lefts hit a dead end
        // with FailedType 0.
        Play.Operation("GetInWay");
        Play.Operation("SelectedRight");
        Play.Operation("SelectedRight");
        Play.Operation("SelectedLeft");
        Assert.True(Play.Until(() => level.m_Pops[2].transform.localScale == Vector3.one, 1));
        Play.Operation("SetL19Door");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level19_ADeadEndOnTheMapGetsTheRiderLost()
    {
        Play.Level(18);
        ReportTheOldMotherAndDriveOn();
        Play.Operation("GetInWay");
        for (int i = 0; i < 3; i++) Play.Operation("SelectedLeft");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 0, Play.State);
        // The save key carries the zero-based index, so failing Level19 writes L18A2.
        Assert.Equal("True", Saved("L18A2"));
    }
}
