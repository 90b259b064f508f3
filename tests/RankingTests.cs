/*
 * Exercises the ranking manager and its prize list screen. The ranking plugin's calls are recorded
 * in Calls, and the server side is the ranking.txt file holding channel, user, competition, score
 * and claim lines. The constructor clears the recorded calls and enables the ranking. Start
 * optionally writes that file, boots the game and runs half a second so the init replies are
 * handled. Results come back through RankingBase's static events, which each test adds and removes
 * itself, and through the drawn frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.albelix.unityledou;
using UnityEngine;
using Xunit;

public class RankingTests : Fresh
{
    static List<string> Calls => UnityPriroNorRankingPlugin.calls;
    /// <summary>
    /// Read through the manager on every access, so after a second Start it reflects whatever the
    /// manager holds at that point.
    /// </summary>
    static RankingBase Ranking => RankingManager.Instance.Ranking;
    static string Popup(int id) => TextResLang.get(GameConfig.TextResGroupEnum.Popup, id);

    public RankingTests()
    {
        Calls.Clear();
        GameConfig.EnableLogoDisplay = false;
        GameConfig.EnablePriroNorRanking = true;
    }

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("PRIRONOR_CHANNEL", null);
        Environment.SetEnvironmentVariable("RANKING_NETWORK", null);
        // The screen stops listening to the ranking's static events only when it is left.
        GUIMain.Instance?._sceneHandler?.updateState(null);
        base.Dispose();
    }

    /// <summary>The ranking server's file, then the game started up to the platform's and the ranking's init.</summary>
    void Start(string file = null)
    {
        // Written only when given. Otherwise the tests use the ranking.txt already in dataDir,
        // where the player has uid 5274 and competition 1 can be claimed.
        if (file != null) File.WriteAllText(Path.Combine(dataDir, "ranking.txt"), file);
        StartGame();
        EngineLoop.Run(0.5f);
    }

    /// <summary>The prize list screen, switched to as the host's open does, with the list received.</summary>
    static void OpenPrizeList()
    {
        GUIStateHandler scene = GUIMain.Instance._sceneHandler;
        // attachComponentTo adds the prize list handler to the scene object, and updateState
        // switches to it. The two frames let the list request go out and its reply be drawn before
        // anything is inspected.
        scene.updateState(GUIStateHandler.attachComponentTo<GUIRankingPrizeListStateHandler>(scene.gameObject));
        EngineLoop.Frame();
        EngineLoop.Frame();
    }

    static void Claim(string phone)
    {
        // Opens the phone dialog from the first claimable row, types the number into the dialog's
        // textfield and confirms it.
        Tap("btnGain");
        GUIDraw field = GUI.lastFrame.First(d => d.kind == "textfield");
        GUI.Tap(field.rect.x + 1, field.rect.y + 1);
        EngineLoop.Frame();
        GUI.Type(phone);
        EngineLoop.Frame();
        Tap("btnOK");
    }

    [Fact]
    public void WithTheRankingOnInitReachesTheStandInAndTheCompetitionOpens()
    {
        Start();
        // Init receives the channel, the name of the receiving object and 0.
        Assert.Contains("init 1 RankingManager 0", Calls);
        Assert.True(Ranking.isEnabled() && Ranking.isCompetitionStarting() && !Ranking.isNoNetwork());
        Assert.Equal("The best score of the week wins.\nEvery upload counts.\n1st: a toy.\n2nd and 3rd: a phone card.", Ranking.getCompetitionInfo());
    }

    [Fact]
    public void UploadThenMyRankReturnsThePlayersPlace()
    {
        Start();
        string upload = null;
        List<RankInfo> mine = null, global = null;
        Action<bool, string> onUpload = (ok, msg) => upload = ok + " " + msg;
        Action<List<RankInfo>> onMine = list => mine = list.ToList(), onGlobal = list => global = list.ToList();
        RankingBase.onUploadScoreEvent += onUpload;
        RankingBase.onGetMyRankListEvent += onMine;
        RankingBase.onGetGlobalRankListEvent += onGlobal;
        // Two scores are uploaded and only the second, 1500, is checked in Calls. One frame
        // delivers both replies, so upload holds the last one. The player's own list comes back
        // with the player's row twice and then the next place, and the global list has three rows.
        Ranking.uploadScore(900, "check", null);
        Ranking.uploadScore(1500, "check", null);
        EngineLoop.Frame();
        Ranking.getMyRank();
        Ranking.getGobalRank();
        EngineLoop.Frame();
        RankingBase.onUploadScoreEvent -= onUpload;
        RankingBase.onGetMyRankListEvent -= onMine;
        RankingBase.onGetGlobalRankListEvent -= onGlobal;
        Assert.Equal("True Success", upload);
        Assert.Contains("uploadScore 1 player check 1500", Calls);
        Assert.Equal(new[] { "1 5274 1500 player", "1 5274 1500 player", "2 6127 1200 Ann" },
            mine.Select(r => r._place + " " + r._uid + " " + r._score + " " + r._nickname));
        Assert.Equal(3, global.Count);
    }

    [Fact]
    public void ThePrizeListDropsNotJoinedAndNoPrizeEntries()
    {
        // User 7 has no score in Cup A and trails 50 with 40 in Cup B, whose third field is 1
        // instead of 3. User 7 is first with 40 in Cup C, and Cup D is still open. Only Cup C is
        // listed, showing place 1, score 40 and a single gain button.
        Start("channel 1\nuser 7 me\n" +
            "competition 1 closed 3 0 1 Cup A|r|p\ncompetition 2 closed 1 0 1 Cup B|r|p\n" +
            "competition 3 closed 3 0 1 Cup C|r|p\ncompetition 4 open 3 0 1 Cup D|r|p\n" +
            "score 1 8 50 x\nscore 2 8 50 x\nscore 2 7 40 me\nscore 3 8 30 x\nscore 3 7 40 me\nscore 4 7 40 me\n");
        OpenPrizeList();
        Assert.Equal(new[] { "Cup C" }, new[] { "Cup A", "Cup B", "Cup C", "Cup D" }.Where(Shows));
        Assert.NotNull(Drawn("rankingNum1"));
        Assert.NotNull(Drawn("40"));
        Assert.Single(GUI.lastFrame, d => d.text == "btnGain");
    }

    [Fact]
    public void ApplyingNeedsAPhoneThenShowsPopup167AndTheRowTurnsApplying()
    {
        Start();
        OpenPrizeList();
        Tap("btnGain");
        // Confirming with an empty phone sends no application and keeps the dialog open. The
        // dialog's close texture is the second btnClose drawn, so index 1 is tapped.
        Tap("btnOK");
        Assert.DoesNotContain(Calls, c => c.StartsWith("applyforPrize"));
        Assert.NotNull(Drawn("rankingGetPrizeBg"));
        Assert.Equal("texture", Drawn("btnClose").kind);
        Tap("btnClose", 1);
        Claim("13800000000");
        Assert.Contains("applyforPrize 1 1 13800000000", Calls);
        Assert.Null(Drawn("rankingGetPrizeBg"));
        Assert.True(Shows(Popup(167)));
        // Once popup 167 is removed, the same row answers with popup 169, and the server file ends
        // with an applying claim for uid 5274.
        GUIPopupStateHandler.Instance.removePopup("ApplyPrize");
        EngineLoop.Frame();
        Tap("btnGain");
        Assert.True(Shows(Popup(169)));
        Assert.EndsWith("claim 1 5274 applying 13800000000\n", File.ReadAllText(Path.Combine(dataDir, "ranking.txt")));
    }

    [Fact]
    public void AnAppliedPrizeShows169AndAGotOneCannotBePressed()
    {
        Start("channel 1\nuser 7 me\ncompetition 1 closed 3 0 1 Cup A|r|p\ncompetition 2 closed 3 0 1 Cup B|r|p\n" +
            "score 1 7 10 me\nscore 2 7 10 me\nclaim 1 7 applying 1\nclaim 2 7 got 1\n");
        OpenPrizeList();
        // A claim marked got draws its button as a texture that opens nothing. A claim still
        // applying keeps a button that shows popup 169.
        Assert.Equal("texture", GUI.lastFrame.Single(d => d.text == "btnGainOff").kind);
        Tap("btnGainOff");
        Assert.False(GUIPopupStateHandler.Instance.hasPopup());
        Tap("btnGain");
        Assert.True(Shows(Popup(169)));
    }

    [Fact]
    public void ARefusedClaimShows168AndTheRowStaysClaimable()
    {
        Start();
        OpenPrizeList();
        // A got claim added for the same player before claiming makes the server refuse. Popup 168
        // is shown, and the row still opens the phone dialog.
        File.AppendAllText(Path.Combine(dataDir, "ranking.txt"), "claim 1 5274 got 1\n");
        Claim("13800000000");
        Assert.True(Shows(Popup(168)));
        GUIPopupStateHandler.Instance.removePopup("ApplyPrize");
        EngineLoop.Frame();
        Tap("btnGain");
        Assert.NotNull(Drawn("rankingGetPrizeBg"));
    }

    [Fact]
    public void NoNetworkBlocksEveryRequest()
    {
        // With the network switched off, only the init call is recorded. Every later request is
        // dropped, challenge status is false, competition info is null and no gain button is
        // drawn.
        Environment.SetEnvironmentVariable("RANKING_NETWORK", "off");
        Start();
        Assert.True(Ranking.isNoNetwork());
        OpenPrizeList();
        Ranking.uploadScore(1, "c", "n");
        Ranking.getMyRank();
        Ranking.getGobalRank();
        Ranking.challenge();
        Ranking.applyforPrize(1, "1");
        Assert.False(Ranking.getChallengeStatus());
        Assert.Null(Ranking.getCompetitionInfo());
        Assert.Equal(new[] { "init 1 RankingManager 0" }, Calls);
        Assert.Null(Drawn("btnGain"));
    }

    [Fact]
    public void WithTheRankingOffTheDefaultSendsNothing()
    {
        // With the ranking off, the manager holds the plain RankingBase and no plugin message
        // object exists. Uploads, applications and popups record nothing.
        GameConfig.EnablePriroNorRanking = false;
        Start();
        Assert.Equal(typeof(RankingBase), Ranking.GetType());
        Assert.Null(GameObject.Find("PriroNorPluginMsgManager"));
        Assert.False(Ranking.isEnabled() || Ranking.isCompetitionStarting());
        OpenPrizeList();
        Ranking.uploadScore(1, "c", "n");
        Ranking.applyforPrize(1, "1");
        Ranking.popupBox("t", "m");
        Assert.Empty(Calls);
    }

    [Fact]
    public void InitAnswersNotThisChannelAndClosedAndAClosedCompetitionTakesNoScore()
    {
        // Channel 2 does not match the server's channel, so the first run leaves the ranking
        // disabled. The loop is reset before the second run. There competition 1 is closed, so an
        // upload answers False CompetitionEnded and no score line is added.
        Environment.SetEnvironmentVariable("PRIRONOR_CHANNEL", "2");
        Start();
        Assert.False(Ranking.isEnabled() || Ranking.isCompetitionStarting());
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("PRIRONOR_CHANNEL", null);
        string upload = null;
        Action<bool, string> onUpload = (ok, msg) => upload = ok + " " + msg;
        RankingBase.onUploadScoreEvent += onUpload;
        Start("channel 1\nuser 7 me\ncompetition 1 closed 3 0 1 Cup A|r|p\n");
        Assert.False(Ranking.isEnabled() || Ranking.isCompetitionStarting());
        Ranking.uploadScore(5, "c", null);
        EngineLoop.Frame();
        RankingBase.onUploadScoreEvent -= onUpload;
        Assert.Equal("False CompetitionEnded", upload);
        Assert.DoesNotContain("score", File.ReadAllText(Path.Combine(dataDir, "ranking.txt")));
    }
}
