/*
 * These tests check the timing of the game's timelines while the game runs: the level timer that
 * fails the level, a car's entry and exit with its two callbacks, and which timelines stop when a
 * level fails.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;
using static TestGame;

// the game's timelines run on the DOTween replacement
public class TweenTests
{

    [Fact]
    public void TimerPointer_FailsTheLevelWithType0AfterItsTime()
    {
        var level = Play.Level(0);
        Assert.True(Play.Until(() => Start.m_PointerTweener != null));
        float started = Time.time;
        // Half a second before the level time runs out, the level is still open; it ends 1 to 1.2
        // seconds after that time, counted from when the pointer tween first existed.
        Host.Run(level.m_LevelTime - 0.5f);
        Assert.False(Play.Ended);
        Assert.NotEqual(0, Start.m_Pointer.eulerAngles.z, 0);
        Assert.True(Play.Until(() => Play.Ended, 5));
        Assert.InRange(Time.time - started, level.m_LevelTime + 1, level.m_LevelTime + 1.2f);
        Assert.Equal(0, Play.FailedType);
    }

    [Fact]
    public void CarInitPos_CallsItsFinishAfterItsTimeline()
    {
        TestGame.Boot();
        var car = Start.m_Cars[0];
        bool left = false, finished = false;
        car.InitPos(new Vector2(100, 0), () => finished = true, () => left = true);
        Assert.True(car.gameObject.activeSelf);
        Assert.Contains("loop effect_ambulance", Host.Records);
        // The car reaches x 100 and calls its second callback between 2.4 and 2.6 seconds. It
        // calls its first callback between 5.4 and 5.6 seconds, and ends at x 98, hidden.
        Host.Run(2.4f);
        Assert.False(left);
        Assert.Equal(100, car.transform.position.x, 1);
        Host.Run(0.2f);
        Assert.True(left);
        Assert.False(Start.m_CHMain.gameObject.activeSelf);
        Host.Run(2.8f);
        Assert.False(finished);
        Host.Run(0.2f);
        Assert.True(finished);
        Assert.Equal(98, car.transform.position.x, 1);
        Assert.False(car.gameObject.activeSelf);
    }

    [Fact]
    public void LevelClose_KillsTheLevelsTweensButNotTheLoopMadeBefore()
    {
        var level = (Level1)Play.Level(0);
        var guide = level.m_Guide1[0].rectTransform;
        var line = level.m_CHMain.m_LineTrans;
        level.Failed(1);
        Host.Frame();
        Assert.True(Play.Ended);
        var stopped = guide.anchoredPosition;
        // Over twelve samples 0.05 seconds apart, the guide stays where failing left it, while the
        // line's scale keeps changing.
        var scales = Enumerable.Range(0, 12).Select(i => { Host.Run(0.05f); return line.localScale.x; }).ToList();
        Assert.Equal(stopped, guide.anchoredPosition);
        Assert.True(scales.Max() - scales.Min() > 0.01f);
    }
}
