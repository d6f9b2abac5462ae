/*
 * Plays levels 8 to 13 through the TestGame helpers, with a winning and a losing test for most
 * levels and one test for the L12Note popup. Where a level needs ongoing reactions rather than a
 * fixed script, the reaction goes inside the Play.Until predicate. That predicate runs on each
 * poll, acts if needed and returns Play.Ended, so the wait lasts until the level finishes. Shown
 * and DodgeStorms are written to be called from inside such polls.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class Levels8To13Tests
{
    static Window_Bag Bag => TestGame.Window<Window_Bag>(WindowName.Window_Bag);

    [Fact]
    public void Level8_HelmetOnAndClothPoleAtTheFlagWins()
    {
        var level = (Level8)Play.Level(7);
        // The pot is clicked and 1.5 seconds pass before the pole and helmet are taken.
        Play.Operation("ClickPot");
        Host.Run(1.5f);
        Play.Operation("GetL8ClothPole");
        Play.Operation("GetL8Helmet");
        Assert.True(Play.Until(() => Bag.HasItem("L8Helmet")));
        Play.Select("L8Helmet");
        Play.Operation("SetL8Helmet");
        // The pole is applied only once the flag target accepts raycasts.
        Assert.True(Play.Until(() => level.m_SetFlag.raycastTarget));
        Play.Select("L8ClothPole");
        Play.Operation("SetFlag");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level8_TakingThePoleWhileTheStaffWatchesFails()
    {
        Play.Level(7);
        // Taking the pole first, with nothing else done, ends the level with failure type 2.
        Play.Operation("GetL8ClothPole");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 2, Play.State);
    }

    // the face shown: which of the object's first children (in their first order) is drawn last
    static System.Func<int> Shown(GameObject faces)
    {
        // Snapshots the child list once, when Shown is called, and the returned function finds the
        // current last child in that snapshot. For example, children A, B, C reordered to A, C, B
        // give 1. A child added after the snapshot gives -1.
        var children = Enumerable.Range(0, faces.transform.childCount).Select(i => faces.transform.GetChild(i)).ToList();
        return () => children.IndexOf(faces.transform.GetChild(faces.transform.childCount - 1));
    }

    [Fact]
    public void Level9_ChainAndFaceOnThenMatchingTheGuardsFacesWins()
    {
        var level = (Level9)Play.Level(8);
        // Both snapshots are taken right after load and before any face change, and the two
        // functions compare positions, not the faces themselves.
        var guard = Shown(level.m_Single);
        var mine = Shown(level.m_ChMainFace);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("SetChain");
        Play.Operation("SetChMainFace");
        Assert.True(Play.Until(() => Play.Arrived(3)), Play.State);
        Assert.True(Play.Until(() =>
        {
            // On each poll the face changes only while the two indexes differ, so the faces are
            // kept matched until the level ends.
            if (mine() != guard()) Play.Operation("ChangeChMainFace");
            return Play.Ended;
        }), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level9_AFaceUnlikeTheGuardsCallsThePolice()
    {
        var level = (Level9)Play.Level(8);
        var guard = Shown(level.m_Single);
        var mine = Shown(level.m_ChMainFace);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("SetChain");
        Play.Operation("SetChMainFace");
        Assert.True(Play.Until(() => Play.Arrived(3)), Play.State);
        Assert.True(Play.Until(() =>
        {
            // The reverse of the winning test: the face changes whenever the two indexes match, so
            // they never stay equal.
            if (mine() == guard()) Play.Operation("ChangeChMainFace");
            return Play.Ended;
        }), Play.State);
        Assert.True(Play.FailedType == 2, Play.State);
    }

    [Fact]
    public void Level10_CoatOnInTheColdAndTapeOnTheDogsWins()
    {
        Play.Level(9);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("SetL10Cloth");
        Play.Select("L10Tape");
        // The tape must be selected before SetDogs for the level to end in a win.
        Play.Operation("SetDogs");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level10_BarkingDogsBringTheSnowDown()
    {
        Play.Level(9);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        // With the coat but no tape, the level ends with failure type 1.
        Play.Operation("SetL10Cloth");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level10_RingingTheBellAgainBringsTheDogsOnlyOnce()
    {
        var level = Play.Level(9);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        Play.Operation("SetL10Cloth");
        // The direction is turned to -1 and x is recorded before the first bell.
        Start.ChangeDirection(-1);
        float x = level.m_CHMain.m_Root.anchoredPosition.x;
        Play.Operation("ClickBell");
        Host.Run(3);
        Play.Operation("ClickBell");
        Host.Run(3);
        // After two rings three seconds apart, the root has moved by 150 only once, compared to
        // one decimal place, so the second ring adds no movement.
        Assert.Equal(x - 150, level.m_CHMain.m_Root.anchoredPosition.x, 1);
    }

    // jumps when the storm comes near the rider
    static bool DodgeStorms(Level11 level)
    {
        // Jumps when the storm and m_RotatePoint are less than 300 apart in x; for example, x
        // values of 500 and 250 are 250 apart, which triggers a jump.
        if (Mathf.Abs(level.m_Storm.anchoredPosition.x - level.m_RotatePoint.anchoredPosition.x) < 300) Play.Operation("JumpBtn");
        // Always returns false, so inside a || chain it runs on every poll and never ends a wait
        // by itself.
        return false;
    }

    [Fact]
    public void Level11_JumpingTheStormAndHittingEveryChickenWins()
    {
        var level = (Level11)Play.Level(10);
        // Start is read once into a local that the lambdas below capture.
        var start = Start;
        // && binds tighter than ||, so this wait ends only when the rider is at stop 1 and
        // stopped.
        Assert.True(Play.Until(() => DodgeStorms(level) || Play.Arrived(1) && start.m_StopMove));
        // Keeps dodging until the storm sits exactly at Vector2.zero, and only then is the
        // computer clicked.
        Assert.True(Play.Until(() => DodgeStorms(level) || level.m_Storm.anchoredPosition == Vector2.zero));
        Play.Operation("ClickComputer");
        Assert.True(Play.Until(() =>
        {
            // On each poll, every chicken under both spawn points whose click target accepts
            // raycasts is clicked.
            foreach (var chicken in level.m_ChickenSpownPointL.GetComponentsInChildren<ChickenBase>().Concat(level.m_ChickenSpownPointR.GetComponentsInChildren<ChickenBase>()))
                if (chicken.m_ClickChicken.raycastTarget) chicken.ClickChicken();
            return Play.Ended;
        }), Play.State);
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level11_TheStormCatchesARiderWhoDoesNotJump()
    {
        Play.Level(10);
        // With no input at all, the storm ends the level with failure type 1.
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level12_SandPaperForTheHandThenColaWithBloodForTheVampireWins()
    {
        var level = (Level12)Play.Level(11);
        Play.Operation("SetL12Staff");
        // Each item is used only after the door target that the previous step enables accepts
        // raycasts.
        Assert.True(Play.Until(() => level.m_SetL12ToiletDoor.raycastTarget));
        Play.Select("L12SandPaper");
        Play.Operation("SetL12Hand");
        Assert.True(Play.Until(() => level.m_ToiletDoor.raycastTarget));
        Play.Operation("GetL12Blood");
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Play.Select("L12ColaWithBlood");
        Play.Operation("SetVampire");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level12_WithoutTheColaTheVampireBites()
    {
        Play.Level(11);
        Assert.True(Play.Until(() => Play.Arrived(1)));
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void Level13_GlutenFireThenTheBigKnifeOnTheDragonWins()
    {
        var level = (Level13)Play.Level(12);
        // Waits until the note has left the bag before the first item is selected.
        Assert.True(Play.Until(() => !Bag.HasItem("L13Note")), Play.State);
        Play.Select("L13Gluten");
        Play.Operation("ChMain");
        Assert.True(Play.Until(() => level.m_ChMainStand.raycastTarget), Play.State);
        Play.Select("L13BigKnife");
        Play.Operation("Caterpillar");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.Won, Play.State);
    }

    [Fact]
    public void Level13_HittingYourselfLosesTheBattle()
    {
        Play.Level(12);
        Assert.True(Play.Until(() => !Bag.HasItem("L13Note")), Play.State);
        // Using the stick on the rider ends the level with failure type 1.
        Play.Select("L13Stick");
        Play.Operation("ChMain");
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, Play.State);
    }

    [Fact]
    public void L12Note_TappedOpensItsPopAndClosingItUnselectsTheNote()
    {
        Play.Level(11);
        Play.Select("L12Note");
        // FindObjectOfType returns an active Note, and 0.3 seconds let its pop scale up to
        // Vector3.one.
        var note = Object.FindObjectOfType<Note>();
        Host.Run(0.3f);
        Assert.Equal(Vector3.one, note.transform.localScale);
        Assert.Equal("Note text 1", note.m_LnaguageTexts[0].text);
        Assert.True(Bag.IsSelect("L12Note"));
        // Closing the pop hides the note object and clears the bag's selected item.
        note.Btn_ClosePop();
        Assert.False(note.gameObject.activeSelf);
        Assert.Null(Bag.m_SelectedItem);
    }
}
