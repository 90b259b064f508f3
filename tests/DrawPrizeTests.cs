/*
 * Tests of the daily prize draw. Each test opens the draw screen with a chosen number of today's
 * draws, cash, gold and random seed, then taps a draw button and checks the cost, the prize, the
 * count and the saved prefs. When cash is short, the cash box opens; when gold is short, a coin
 * offer leads to the coin packs. Buying a pack goes through UnityVACPlugin and returns the answer
 * the test sets. Dispose puts that answer back to Fail, so the next test starts with failing
 * purchases.
 */
using System;
using System.IO;
using com.albelix.unityvac;
using com.tendcloud.tenddata;
using UnityEngine;
using Xunit;

public class DrawPrizeTests : Fresh
{
    Inventory inv;

    /// <summary>The camp (no lesson pending) with the draw screen open; the player has drawn count
    /// times today and holds cash and gold; the draw's roll follows seed.</summary>
    void OpenDraw(int count, int cash, int gold, int seed = 1)
    {
        StartGame();
        EngineLoop.Run(1);
        inv = Inventory.mainInstance;
        Array.Fill(inv.tutorFlags, true);
        Application.LoadLevel(GameStart.CAMP_LEVEL);
        EngineLoop.Run(0.2f);
        // Dated now, so the count set on the next line counts as today's.
        inv.lastDrawPrizeTime = DateTime.Now;
        (inv.dayDrawPrizeCount, inv.cash, inv.goldcoin) = (count, cash, gold);
        GUIMainEventHandler.Instance.updateState(GUIStateHandler.attachComponentTo<GUIDrawPrizeStageHandler>(GUIMainEventHandler.Instance.gameObject));
        // The seed is set after the camp has loaded, right before the frame, so the frames run
        // earlier do not shift the roll.
        UnityEngine.Random.seed = seed;
        EngineLoop.Frame();
    }

    string Saved => File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.txt"));

    public override void Dispose()
    {
        UnityVACPlugin.answer = UnityVACPlugin.Answer.Fail;
        base.Dispose();
    }

    [Fact]
    public void FirstDrawOfTheDayIsFreeGrantsCountsAndSaves()
    {
        OpenDraw(0, 5000, 20, seed: 19); // roll 65: the 2000 cash
        Tap("btnDraw1");
        Assert.NotNull(Drawn("drawPrizePopupBg"));
        // The first draw is free: cash 5000 + 2000 prize = 7000, gold is untouched and the count
        // goes from 0 to 1.
        Assert.Equal((7000, 20, 1), (inv.cash, inv.goldcoin, inv.dayDrawPrizeCount));
        Assert.Contains("cash=7000", Saved);
        Assert.Contains("dayDrawPrizeCount=1", Saved);
    }

    [Fact]
    public void SecondDrawCharges1000Cash()
    {
        OpenDraw(1, 5000, 20); // roll 24: five of item 4213
        Tap("btnDraw2");
        // 1000 cash is taken, 5000 to 4000, and the prize adds five of item 4213.
        Assert.Equal((4000, 5, 2), (inv.cash, inv.getItemQtyX(4213), inv.dayDrawPrizeCount));
    }

    [Fact]
    public void DrawsCostByTheDaysCountAndANewDayStartsFree()
    {
        OpenDraw(2, 5000, 20);
        Tap("btnDraw3");
        Assert.Equal((2000, 20), (inv.cash, inv.goldcoin));
        Tap("btnBack", 1);
        Tap("btnDraw4");
        // The fourth draw takes all 20 gold, and the count reaches 4.
        Assert.Equal((7000, 0, 4), (inv.cash, inv.goldcoin, inv.dayDrawPrizeCount));
        Tap("btnBack", 1);
        // Moving the last draw to yesterday makes the next first draw free again: the count
        // restarts at 1 and cash and gold stay as they were.
        inv.lastDrawPrizeTime = DateTime.Now.AddDays(-1);
        EngineLoop.Frame();
        Tap("btnDraw1");
        Assert.Equal((7000, 0, 1), (inv.cash, inv.goldcoin, inv.dayDrawPrizeCount));
    }

    [Fact]
    public void ShortOfCashTheCashPopupOpensAndNoDrawHappens()
    {
        OpenDraw(1, 500, 20);
        Tap("btnDraw2");
        // 500 cash is short of the 1000 needed, so the cash box shows and neither cash nor the
        // count moves.
        Assert.NotNull(Drawn("buy10000"));
        Assert.Null(Drawn("drawPrizePopupBg"));
        Assert.Equal((500, 1), (inv.cash, inv.dayDrawPrizeCount));
    }

    [Fact]
    public void TenGoldBecome12000CashSavedAndThePopupHides()
    {
        OpenDraw(1, 500, 20);
        GUIMain.Instance.callBuyCashBox();
        EngineLoop.Frame();
        Tap("buy10000");
        // 10 gold buys 12000 cash: 500 becomes 12500 and gold 20 becomes 10, and the new cash is
        // saved at once.
        Assert.Equal((12500, 10), (inv.cash, inv.goldcoin));
        Assert.Contains("cash=12500", Saved);
        Assert.Null(Drawn("buy10000"));
        // With enough cash now, the second draw goes through.
        Tap("btnDraw2");
        Assert.Equal(2, inv.dayDrawPrizeCount);
    }

    [Fact]
    public void ShortOfGoldTheOfferThenThePacksShow()
    {
        OpenDraw(3, 5000, 5);
        Tap("btnDraw4");
        // 5 gold is not enough for the fourth draw, so nothing is spent and the coin offer shows.
        Assert.Equal((5, 3), (inv.goldcoin, inv.dayDrawPrizeCount));
        Assert.NotNull(Drawn("btnBuy"));
        Tap("ExitBtn");
        Assert.NotNull(Drawn("buy10Btn"));
        Tap("ExitBtn");
        inv.purchasedProductArray.Add(GameConfig.GOLDCOIN500_IDENTIFIER());
        GUIMain.Instance.callBuyCashBox();
        EngineLoop.Frame();
        // Once the 500-coin product is marked as purchased, buy200000 in the cash box leads to the
        // coin packs and closes the cash box.
        Tap("buy200000");
        Assert.NotNull(Drawn("buy10Btn"));
        Assert.Null(Drawn("buy10000"));
    }

    [Fact]
    public void APackEndsUnpaidOrCancelledAndAnotherBuyCanStart()
    {
        OpenDraw(3, 5000, 5);
        int answers = 0;
        // A fail adds 1 and a cancel adds 10, so a total of 11 means each event fired exactly
        // once.
        UnicomVACPluginMsgManager.ParamPurchaseFailDelegate onFail = p => answers++;
        UnicomVACPluginMsgManager.ParamPurchaseCancelDelegate onCancel = p => answers += 10;
        UnicomVACPluginMsgManager.purchaseFailEvent += onFail;
        UnicomVACPluginMsgManager.purchaseCancelEvent += onCancel;
        try
        {
            foreach (UnityVACPlugin.Answer answer in new[] { UnityVACPlugin.Answer.Fail, UnityVACPlugin.Answer.Cancel })
            {
                UnityVACPlugin.answer = answer;
                // Each round taps the fourth draw, leaves the offer and buys the 10 pack, which
                // ends with the round's answer.
                Tap("btnDraw4");
                Tap("ExitBtn");
                Tap("buy10Btn");
            }
            Assert.Equal(11, answers);
            Assert.Equal(5, inv.goldcoin);
            string line = "customEventFlow BuyGoldCoinBtnClick DrawPrize DrawPrizeOne " + GameConfig.GOLDCOIN150_IDENTIFIER();
            // Each buy10Btn tap logs one customEventFlow line naming the 150-coin product, so
            // there are two lines in all.
            Assert.Equal(new[] { line, line }, File.ReadAllLines(Path.Combine(dataDir, "dlog.log")));
        }
        finally
        {
            UnicomVACPluginMsgManager.purchaseFailEvent -= onFail;
            UnicomVACPluginMsgManager.purchaseCancelEvent -= onCancel;
        }
    }

    [Fact]
    public void APaidPackIsGrantedOnceEachTime()
    {
        GameConfig.EnableTalkingData = true;
        // charges is shared between tests, so it is cleared first and only this test's two
        // purchases are counted.
        TalkingDataGA.charges.Clear();
        OpenDraw(3, 5000, 5);
        UnityVACPlugin.answer = UnityVACPlugin.Answer.Paid;
        for (int i = 1; i <= 2; i++)
        {
            GUIMain.Instance.callBuyGoldBox("DrawPrize", "DrawPrizeOne", string.Empty);
            EngineLoop.Frame();
            Tap("ExitBtn");
            Tap("buy20Btn"); // 300, doubled
            // Each paid pack adds 600: 605 gold after the first round and 1205 after the second.
            Assert.Equal(5 + 600 * i, inv.goldcoin);
            Assert.True(Shows("Gold coins x600"));
            // The grant popup is removed by its id, so the next round starts with no popup
            // showing.
            GUIPopupStateHandler.Instance.removePopup("itemmall");
            EngineLoop.Frame();
        }
        Assert.Contains("purchased=" + GameConfig.GOLDCOIN300_IDENTIFIER(), Saved);
        Assert.Equal(new[] { "2_2 12 300 0", "2_2 12 300 0" }, TalkingDataGA.charges);
    }
}
