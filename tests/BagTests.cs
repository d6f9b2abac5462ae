/*
 * Exercises the taps a level carries and the bag window. Tap builds a bare OperationGetSet on an
 * Image under the opened level. Each test then sets only the fields it checks, clicks or drags
 * through Host, and reads the bag and level state back.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// JOBS.md 4: the taps a level's prefab carries (OperationGetSet) and the bag
public class BagTests
{
    static Window_Bag Bag => TestGame.Window<Window_Bag>(WindowName.Window_Bag);

    static OperationGetSet Tap(LevelBase level, string operation, string selectItem = null)
    {
        var go = new GameObject("Tap", typeof(Image));
        go.transform.SetParent(level.transform, false);
        var op = go.AddComponent<OperationGetSet>();
        op.m_OperationName = operation;
        op.m_SelectItemName = selectItem;
        // Every list starts empty rather than null; the chained assignments share one empty array
        // between fields.
        op.m_GetItemNames = op.m_DeleteItemNames = new string[0];
        op.m_InVisiable = op.m_Visiable = op.m_Raycast = op.m_InRaycast = new MaskableGraphic[0];
        return op;
    }

    [Fact]
    public void OperationTap_GivesItemsSetsTheStepShowsHidesAndSendsItsHandler()
    {
        var level = (Level1)Play.Level(0);
        var op = Tap(level, "GetL1PandaMan");
        op.m_GetItemNames = new[] { "L1Gate" };
        op.m_DeleteItemNames = new[] { "L8Helmet" };
        Bag.GetItem("L8Helmet");
        // With m_SetpNow 0, the click leaves the level at step 1. It also hides the guide, shows
        // the gate, turns off the tap's own raycast, swaps L8Helmet for L1Gate, and saves L0H0 and
        // L0A2 for level index 0.
        op.m_SetpNow = 0;
        op.m_InVisiable = new MaskableGraphic[] { level.m_Guide3[0] };
        op.m_Visiable = new MaskableGraphic[] { level.m_Gate };
        op.m_InRaycast = new MaskableGraphic[] { op.GetComponent<Image>() };
        Host.Click(op.gameObject);

        Assert.True(Bag.HasItem("L1Gate"));
        Assert.False(Bag.HasItem("L8Helmet"));
        Assert.Equal(Color.clear, level.m_Guide3[0].color);
        Assert.Equal(Color.white, level.m_Gate.color);
        Assert.False(op.GetComponent<Image>().raycastTarget);
        Assert.Equal(1, level.m_StepNow);
        Assert.Equal("True", Saved("L0H0"));
        Assert.Equal("True", Saved("L0A2"));
        Assert.Contains("vibrate", Host.Records);
        Assert.Contains("play effect_gameclick", Host.Records);

        // The newly given item's icon stays hidden until 0.6 s later.
        var item = Bag.m_BusyItems.Single();
        Assert.False(item.m_Icon.enabled);
        Host.Run(0.6f);
        Assert.True(item.m_Icon.enabled);

        // A handler name that nothing receives is only logged as an error.
        Play.Operation("NoSuchHandler", "1");
        Assert.Contains("error: SendMessage NoSuchHandler has no receiver!", Host.Logs);
    }

    [Fact]
    public void OperationTap_NeedingAnItemWaitsForItAndTakesItDroppedByDrag()
    {
        var level = (Level1)Play.Level(0);
        var op = Tap(level, "ClickL1Gate", "L1Gate");
        var item = Bag.GetItem("L1Gate");
        // Clicking without L1Gate selected changes nothing; dropping it by drag (touch ended, then
        // leaving the tap) uses the item up.
        Host.Click(op.gameObject);
        Assert.Equal(Color.clear, level.m_Gate.color);
        Assert.True(Bag.HasItem("L1Gate"));

        Host.Drag(item.gameObject);
        Assert.True(Bag.m_IsDragItemNow);
        Assert.False(item.gameObject.activeSelf);
        Host.SetTouch(TouchPhase.Ended, Vector2.zero);
        Host.PointerExit(op.gameObject);
        Assert.Equal(Color.white, level.m_Gate.color);
        Assert.False(Bag.m_IsDragItemNow);
        Assert.False(Bag.HasItem("L1Gate"));
    }

    [Fact]
    public void BagItems_SelectUnselectAndOnlyDragItemsDrag()
    {
        Play.Level(0);
        var gate = Bag.GetItem("L1Gate");
        var helmet = Bag.GetItem("L8Helmet");
        Host.Click(gate.gameObject);
        Assert.True(Bag.IsSelect("L1Gate"));
        Assert.Equal(LanguageManager.Instance.GetLanguage("L1Gate"), Bag.m_BagText.text);
        // A selected icon is scaled to 1.75 and the text shows its localized name. Selecting
        // another resets the first to 1, and clicking the selected one again clears both.
        Assert.Equal(1.75f, gate.m_Icon.rectTransform.localScale.x);
        Host.Click(helmet.gameObject);
        Assert.True(Bag.IsSelect("L8Helmet"));
        Assert.Equal(1, gate.m_Icon.rectTransform.localScale.x);
        Host.Click(helmet.gameObject);
        Assert.Null(Bag.m_SelectedItem);
        Assert.Equal("", Bag.m_BagText.text);

        // Only L1Gate starts a drag here. Releasing the mouse away from any tap puts it back,
        // still selected, and UseItem then removes it and clears the selection.
        Host.Drag(helmet.gameObject);
        Assert.False(Bag.m_IsDragItemNow);
        Host.Drag(gate.gameObject);
        Assert.True(Bag.m_IsDragItemNow);
        Host.SetMouse(Vector2.zero, up: true);
        Host.Frame();
        Assert.False(Bag.m_IsDragItemNow);
        Assert.True(gate.gameObject.activeSelf);
        Assert.True(Bag.IsSelect("L1Gate"));
        Bag.UseItem();
        Assert.False(Bag.HasItem("L1Gate"));
        Assert.Null(Bag.m_SelectedItem);
    }
}
