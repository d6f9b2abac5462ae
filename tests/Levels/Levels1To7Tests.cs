using UnityEngine;
using Xunit;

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
        Assert.Equal("1", GameDataManager.GetSerializeData(AppConst.GameGlobalFile, AppConst.KeyLevelNow));
    }

    [Fact]
    public void Level1_WithoutTheGateTheRiderFallsFromTheBalcony()
    {
        Play.Level(0);
        Assert.True(Play.Until(() => Play.Arrived(0)));
        TestGame.Window<Window_Start>(WindowName.Window_Start).ChangeDirection(1);
        Assert.True(Play.Until(() => Play.Ended));
        Assert.True(Play.FailedType == 1, "won " + Play.Won + " type " + Play.FailedType + " time " + Time.time + " logs " + string.Join(";", Host.Logs));
    }
}
