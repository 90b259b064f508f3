/*
 * Covers the camp's ultrasonic screen. A new player who has finished the tutor registers offline,
 * and then the screen is opened on a tab. Hear plays codes into the microphone one at a time and
 * waits until each has been received, so the tests can check the rewards, the popups, the share
 * sequence and the two-way money exchange. Dispose clears the scene state and waits for the
 * reception to end, so that no receive thread carries over into the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The ultrasonic screen in the camp: codes heard from the microphone, the list, the money exchange.</summary>
public class UltrasonicScreenTests : Fresh
{
    static Inventory Player => Inventory.mainInstance;
    static string Popup(int id) => TextResLang.get(GameConfig.TextResGroupEnum.Popup, id);

    public override void Dispose()
    {
        // The receive thread ends on a frame after the screen stops it.
        GUIMain.Instance?._sceneHandler?.updateState(null);
        // Waits until the reception the screen started has fully ended.
        ReceptionEnded();
        base.Dispose();
    }

    /// <summary>A new player (past the tutor's lessons) registered offline, in the camp, then the screen
    /// opened as the host's open does.</summary>
    static void Open(string tab, Action before = null)
    {
        StartToLogin();
        // With every tutor flag set, no lesson shows over the screen.
        Array.Fill(Player.tutorFlags, true);
        GUIDraw field = GUI.lastFrame.First(d => d.kind == "textfield");
        GUI.Tap(field.rect.x + 1, field.rect.y + 1);
        EngineLoop.Frame();
        GUI.Type("Tester");
        EngineLoop.Frame();
        Tap("btnRegisterNickname");
        EngineLoop.Run(3);
        // before runs after registration and before the screen opens, so it can change the
        // player's state.
        before?.Invoke();
        Enter(tab);
    }

    static void Enter(string tab)
    {
        GUIStateHandler scene = GUIMain.Instance._sceneHandler;
        // The tab name goes in as the state's string parameter.
        scene.updateState(GUIStateHandler.attachComponentTo<GUIUltraSonicStateHandler>(scene.gameObject),
            new GUIStateHandler.EnterStateStringParam { _stringParam = tab });
        // Only the "Ultrasonic" tab starts receiving, so for any other tab the wait ends at once.
        RunUntil(() => UltraSonic.isReceiving || tab != "Ultrasonic");
    }

    /// <summary>The microphone hears the codes one by one, each once the one before was received.</summary>
    void Hear(params (ulong code, int len)[] codes)
    {
        int received = 0;
        Action<ulong, int, int> count = (code, len, version) => received++;
        UltraSonic.addReceivedEvent(count);
        foreach ((ulong code, int len) in codes)
        {
            int before = received;
            string path = Path.Combine(dataDir, "mic.wav");
            WavFile.Write(path, CodeWave(code, len));
            Microphone.Hear(path);
            // Each code must be received before the next one is written, because all of them reuse
            // the same mic.wav path.
            Assert.True(RunUntil(() => received > before));
        }
        UltraSonic.removeReceivedEvent(count);
        // The condition is never true, so this simply runs 0.1 s of frames.
        RunUntil(() => false, 0.1f);
        Thread.Sleep(250); // the receive thread rests 0.2 s (real time) after a code
    }

    [Fact]
    public void TheListTabCrossesTheUsedCodes()
    {
        Open("Ultrasonic", () =>
        {
            Player.keycodeUsedArray.Add("UltrasonicCode2");
            Player.keycodeUsedCountArray.Add(1);
        });
        Assert.Null(Drawn("ultrasonicIconBg"));
        Tap("tabUltrasonicList");
        Assert.False(UltraSonic.isReceiving);
        GUIDraw[] icons = GUI.lastFrame.Where(d => d.text == "ultrasonicIconBg").ToArray();
        // "UltrasonicCode2" is marked as used, so the cross sits at an offset of (23, 25) from the
        // second of the 52 icons.
        Assert.Equal(52, icons.Length);
        GUIDraw cross = GUI.lastFrame.Single(d => d.text == "ultrasonicCross");
        Assert.Equal((icons[1].rect.x + 23, icons[1].rect.y + 25), (cross.rect.x, cross.rect.y));
    }

    [Fact]
    public void AHeardCashCodeAddsItsCashOnce()
    {
        Open("Ultrasonic");
        int cash = Player.cash;
        Hear((89090, 28));
        Assert.True(Shows("You got Cash x3000."));
        Assert.Equal(cash + 3000, Player.cash);
        // The used code is saved with a count of 1.
        Assert.Contains("keycodeUsed=UltrasonicCode2,1", PlayerPrefs.GetString(Inventory.SAVE_KEY));
        Tap("OK");
        Hear((87044, 28)); // another code of the same reward
        Assert.True(Shows(Popup(105)));
        // The same reward is refused with popup 105, and the cash stays where it was.
        Assert.Equal(cash + 3000, Player.cash);
    }

    [Fact]
    public void AnItemCodeAddsTheItem()
    {
        Open("Ultrasonic");
        int bags = Player.getItemQtyX(4250);
        Hear((89089, 28));
        Assert.True(Shows("You got Lucky Bag x1."));
        Assert.Equal(bags + 1, Player.getItemQtyX(4250));
    }

    [Fact]
    public void AnUnknownCodeShowsItsPopup()
    {
        Open("Ultrasonic");
        Hear((12345, 28));
        Assert.True(Shows(Popup(104) + ": 12345"));
    }

    [Fact]
    public void TheShareSequenceSetsTheShareFieldsAndOffersTheTrialStage()
    {
        Open("Ultrasonic");
        // 4080 opens the sequence and 4095 closes it; 30 << 6 | 10 = 1930 carries level 30 in the
        // upper bits and 10 in the low six bits, and the ids 25 and 72 become 1025 and 4072.
        Hear((4080, 21), (25, 21), (72, 21), (30 << 6 | 10, 21), (4095, 21));
        Assert.Equal((1025, 4072, 30, 10, 9002), (Player.shareCharInfoId, Player.shareItemInfoId,
            Player.shareCharLevel, Player.shareItemModLevel, Player.tryUseCharUniqueId));
        Assert.True(Shows(Popup(213)));
        // The speaker file is deleted before the tap, so its reappearance proves the story sound
        // played.
        File.Delete(WavFile.speakerPath);
        Tap("OK");
        Assert.IsType<GUIZhengTaoChapterStateHandler>(GUIMain.Instance._sceneHandler.CurStateHandler);
        Assert.True(File.Exists(WavFile.speakerPath)); // the story sound
    }

    [Fact]
    public void AShareSequenceOfUnknownIdsShows214AndOneWithoutItsStartNothing()
    {
        Open("Ultrasonic");
        // The item id 999 is not known, so the sequence ends in popup 214 and sets no share
        // fields.
        Hear((4080, 21), (999, 21), (72, 21), (30 << 6, 21), (4095, 21));
        Assert.True(Shows(Popup(214)));
        Assert.Equal(0, Player.shareCharInfoId);
        Tap("OK");
        // A sequence that opens with 4081 instead of 4080 is ignored.
        Hear((4081, 21), (25, 21), (72, 21), (30 << 6, 21), (4095, 21));
        Assert.False(GUIPopupStateHandler.Instance.hasPopup());
        Assert.Equal(0, Player.shareCharInfoId);
    }

    [Fact]
    public void TheMoneyExchangeAddsTheCashOfA40LengthReplyAndNothingWithoutOne()
    {
        Open("Ultrasonic");
        int cash = Player.cash;
        Tap("btnGetMoney");
        Assert.False(UltraSonic.isReceiving); // the request is playing
        Assert.True(RunUntil(() => UltraSonic.isReceiving));
        File.Delete(WavFile.speakerPath);
        // The reply has to be 40 bits long, and its code is the cash amount.
        Hear((777, 40));
        Assert.True(Shows("You got Cash x777."));
        Assert.Equal(cash + 777, Player.cash);
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath))); // the answer that it was received
        Assert.True(RunUntil(() => UltraSonic.isReceiving)); // listening for codes again
        Tap("OK");

        Tap("btnGetMoney");
        Assert.Null(Drawn("listenerIdle"));
        // With no reply, after 4.6 s the listener goes back to idle and gives no cash.
        RunUntil(() => false, 4.6f);
        Assert.NotNull(Drawn("listenerIdle"));
        Assert.False(GUIPopupStateHandler.Instance.hasPopup());
        Assert.Equal(cash + 777, Player.cash);
    }

    [Fact]
    public void AfterLeavingDuringAMoneyRequestTheNextRequestIsSent()
    {
        Open("Ultrasonic");
        Tap("btnGetMoney");
        // The screen is closed while the request is still in progress, then opened again.
        Tap("btnClose");
        Enter("Ultrasonic");
        File.Delete(WavFile.speakerPath);
        Tap("btnGetMoney");
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath)));
    }
}
