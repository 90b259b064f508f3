/*
 * Tests of the compound screen, where materials become a new character or raise one the player
 * owns. ToCamp, Give and Open are internal static helpers. ToCamp starts a game, runs a second,
 * sets every tutorFlags entry, applies the caller's setup and loads the camp. Open switches the
 * camp's state handler to a new screen and runs a few frames so that screen has drawn.
 * OpenCompound chains them and closes the one-time gift popup, so each test starts on the screen
 * holding the materials it asked for.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CompoundTests : Fresh
{
    /// <summary>A loaded player, changed by setup, in the camp with no lesson pending.</summary>
    internal static Inventory ToCamp(Action<Inventory> setup)
    {
        StartGame();
        // One second, 30 frames, for the game to load the player before it is changed.
        EngineLoop.Run(1);
        Inventory inv = Inventory.mainInstance;
        for (int i = 0; i < inv.tutorFlags.Length; i++) inv.tutorFlags[i] = true;
        // setup runs on the loaded inventory before the camp loads, so the camp draws its changes.
        setup(inv);
        Application.LoadLevel(GameStart.CAMP_LEVEL);
        // 0.2 s is 6 frames, enough for the level load to finish and the camp's scripts to start.
        EngineLoop.Run(0.2f);
        return inv;
    }

    internal static void Give(Inventory inv, int itemId, int qty) => inv.addItem(inv.invItemInfoRes.getItemInfo(itemId), qty, 0);

    internal static void Open<T>(GUIStateHandler.EnterStateParam param = null) where T : GUIStateHandler
    {
        GUIMainEventHandler camp = GUIMainEventHandler.Instance;
        camp.updateState(GUIStateHandler.attachComponentTo<T>(camp.gameObject), param);
        // 0.1 s is 3 frames, so the new screen has drawn before the caller looks.
        EngineLoop.Run(0.1f);
    }

    /// <summary>The compound screen with these materials, its gift popup closed.</summary>
    static Inventory OpenCompound(int materialId, int qty, Action<Inventory> setup = null)
    {
        Inventory inv = ToCamp(i => { Give(i, materialId, qty); setup?.Invoke(i); });
        Open<GUICompoundStateHandler>();
        Assert.True(Shows("A gift for compounding"));
        Tap("OK");
        return inv;
    }

    [Fact]
    public void EnoughMaterialCompoundsANewCharacterSavedWithItsPopup()
    {
        Inventory inv = OpenCompound(4207, 12);
        Assert.NotNull(Drawn("12/10"));
        Tap("collect");
        // The row needs 10 of 4207, so collecting from 12 leaves 2, and the count of character
        // 1004 goes from one to two.
        Assert.Equal(2, inv.getItemQtyX(4207));
        Assert.Equal(2, inv.charAttribArray.Count(c => c.charInfo.charInfoId == 1004));
        Assert.True(Shows("You got Quality 1 Zhao Yun x1."));
        string saved = PlayerPrefs.GetString(Inventory.SAVE_KEY);
        Assert.Contains(",4207,2,", saved);
        // Splitting on ",1004," gives 3 parts only when the save holds that id twice, once per
        // character.
        Assert.Equal(3, saved.Split(",1004,").Length);
        Tap("OK");
        // After OK the row shows the 2 left against the 10 needed.
        Assert.NotNull(Drawn("2/10"));
    }

    [Fact]
    public void ADragScrollsTheRowsToTheLastWhoseCollectCompoundsIt()
    {
        OpenCompound(4206, 60, inv =>
        {
            Give(inv, 4207, 10); Give(inv, 4213, 30); Give(inv, 4215, 10);
            inv.addChar(inv.charInfoRes.getCharInfo(1007), 1); inv.addChar(inv.charInfoRes.getCharInfo(1007), 1);
            inv.addSupporter(inv.supporterInfoRes.getSupporterInfo(2002), 0);
        });
        // Five rows can be collected, but The Archer's row lies off screen until the drag.
        Assert.Equal(5, GUI.lastFrame.Count(d => d.text == "collect"));
        Assert.Null(Drawn("The Archer"));
        GUI.Drag(800, 400, -400, 0);
        // Two frames let the drag take effect, after which The Archer's row sits at x 750.
        EngineLoop.Frame();
        EngineLoop.Frame();
        Assert.Equal(750, Drawn("The Archer").rect.x);
        Tap("collect", 4);
        Assert.True(Shows("You got Quality 1 The Archer x1."));
    }

    [Fact]
    public void RowShortOfMaterialCannotBePressed()
    {
        Inventory inv = OpenCompound(4207, 9);
        Assert.NotNull(Drawn("9/10"));
        // With 9 of 10, only collectOff is drawn; tapping it is taken by no control and spends
        // nothing.
        Assert.Null(Drawn("collect"));
        Tap("collectOff");
        Assert.Null(GUI.lastTapTaken);
        Assert.Equal(9, inv.getItemQtyX(4207));
    }

    [Fact]
    public void CharTabListsAllCharacterRowsAndOwnedUpgradesItemTabOnlyOwnedMaterials()
    {
        OpenCompound(4206, 30, inv => { Give(inv, 4208, 5); inv.addChar(inv.charInfoRes.getCharInfo(1007), 1); });
        string[] names = { "Zhao Yun", "The Healer", "The Archer", "Guan Yu", "Iron Great Sword", "Jade Gem" };
        // Guan Yu is counted twice because the player owns one: once on its compound row and once
        // on its upgrade row.
        Assert.Equal(new[] { 1, 1, 1, 2, 0, 0 }, names.Select(n => GUI.lastFrame.Count(d => d.text == n)));
        Assert.NotNull(Drawn("30/20"));
        Assert.NotNull(Drawn("30/40"));
        Tap("radItem");
        // The item tab lists only the one owned material row, and the character names are gone.
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 0 }, names.Select(n => GUI.lastFrame.Count(d => d.text == n)));
        Assert.NotNull(Drawn("5/20"));
    }

    [Fact]
    public void OnlineNothingIsCompounded()
    {
        Inventory inv = OpenCompound(4207, 12);
        // Online mode is switched on only after the screen has opened, so the same tap must now
        // change nothing.
        GameConfig.OnlineMode = true;
        Tap("collect");
        Assert.Equal(12, inv.getItemQtyX(4207));
        Assert.Equal(1, inv.charAttribArray.Count(c => c.charInfo.charInfoId == 1004));
        Assert.False(GUIPopupStateHandler.Instance.hasPopup());
    }

    [Fact]
    public void UpgradeRowRaisesTheOwnedCharacterAndAnalyticsRecordIt()
    {
        GameConfig.EnableFlurry = true;
        CharAttrib guanYu = null;
        Inventory inv = OpenCompound(4206, 40, i => guanYu = i.addChar(i.charInfoRes.getCharInfo(1007), 1));
        Tap("collect", 1);
        Assert.Equal(2, guanYu.quality);
        // All 40 of 4206 are spent, and the owned character's quality goes from 1 to 2.
        Assert.Equal(0, inv.getItemQtyX(4206));
        Assert.True(Shows("Quality 2 Guan Yu raised to quality 3."));
        // With EnableFlurry on, exactly one event line reaches flurry.log.
        Assert.Equal(new[] { "COMPOUND_ITEM Guan Yu=3" }, File.ReadAllLines(Path.Combine(dataDir, "flurry.log")));
    }

    [Fact]
    public void CardTipsMenuAndBackAndTheGiftOnlyOnce()
    {
        OpenCompound(4207, 12);
        Tap("btnTips");
        // The tips card freezes the rest of the GUI while it shows Zhao Yun a second time;
        // btnClose lifts the freeze.
        Assert.True(GUIMain.Instance._freezeGUI);
        Assert.Equal(2, GUI.lastFrame.Count(d => d.text == "Zhao Yun"));
        Tap("btnClose");
        Assert.False(GUIMain.Instance._freezeGUI);
        Tap("btnBack");
        Assert.IsType<GUIMainStateHandler>(GUIMainEventHandler.Instance.CurStateHandler);
        Open<GUICompoundStateHandler>();
        // Reopening the screen shows no gift popup, because the gift is given only once.
        Assert.False(GUIPopupStateHandler.Instance.hasPopup());
        Tap("btnQiangFa");
        Assert.IsType<GUIQiangFaStateHandler>(GUIMainEventHandler.Instance.CurStateHandler);
    }
}
