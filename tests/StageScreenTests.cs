/*
 * Opens the stage selection screen in the camp by switching the scene handler to the stage handler
 * with a string or chapter parameter. The tests check the drawn stage name, map, reward and arrow
 * buttons. They also check what starting a stage does offline, online and through the loading
 * scene. Open routes Debug output into log, and Dispose restores the handler, so level loads can
 * be asserted from their log lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The stage selection screen, opened in the camp as the host's open does.</summary>
public class StageScreenTests : Fresh
{
    readonly List<string> log = new List<string>();
    readonly System.Action<string> logWas = Debug.logHandler;

    public override void Dispose()
    {
        Debug.logHandler = logWas;
        base.Dispose();
    }

    void Open(GUIStateHandler.EnterStateParam param = null)
    {
        Debug.logHandler = log.Add;
        GUIStateHandler scene = GUIMain.Instance._sceneHandler;
        scene.updateState(GUIStateHandler.attachComponentTo<GUIZhengTaoStageOldStateHandler>(scene.gameObject),
            param ?? new GUIStateHandler.EnterStateStringParam { _stringParam = "progressStage" });
        EngineLoop.Frame();
    }

    /// <summary>
    /// Only button items count, so an arrow hidden at the end of a chapter is simply absent from
    /// the frame.
    /// </summary>
    static bool Button(string name) => GUI.lastFrame.Any(d => d.kind == "button" && d.text == name);

    [Fact]
    public void OpeningOnANewSaveSelectsChapterOnesFirstStage()
    {
        StartToCamp(tutorDone: true);
        Open();
        Assert.NotNull(Drawn("Village Gate"));
        Assert.NotNull(Drawn("map401"));
        Assert.NotNull(Drawn("Reward: 500 cash"));
        Assert.True(Button("btnStart") && Button("btnRight") && !Button("btnLeft"));
    }

    [Fact]
    public void LeftAndRightStepThroughTheChapterHidingTheArrowsAtTheEnds()
    {
        StartToCamp(tutorDone: true);
        Open();
        // Three steps right reach Fortress, the chapter's last stage, where the right arrow
        // disappears. One step left shows River Crossing with both arrows.
        for (int i = 0; i < 3; i++) Tap("btnRight");
        Assert.NotNull(Drawn("Fortress"));
        Assert.False(Button("btnRight"));
        Tap("btnLeft");
        Assert.NotNull(Drawn("River Crossing"));
        Assert.True(Button("btnLeft") && Button("btnRight"));
    }

    [Fact]
    public void ALockedStageShowsTheLockAndCannotStart()
    {
        StartToCamp(tutorDone: true);
        Open();
        // On a new save the second stage is locked, so start neither loads a level nor takes
        // energy, which stays at 60.
        Tap("btnRight");
        Assert.NotNull(Drawn("mapLock"));
        Tap("btnStart");
        Assert.Equal(GameStart.CAMP_LEVEL, Application.loadedLevelName);
        Assert.Equal(60, Inventory.mainInstance.battleEnergy);
    }

    [Fact]
    public void StartingAnOpenStageOfflinePaysSavesAndLoadsItsLevel()
    {
        StartToCamp(tutorDone: true);
        Open();
        Tap("btnStart");
        // Offline, the start loads the stage level, takes energy from 60 to 55 and saves it under
        // SAVE_KEY before the entering text is shown.
        Assert.Contains("[log] level Rfo_stage_1_1: nothing of it is part of this code", log);
        Assert.Contains("battleEnergy=55", PlayerPrefs.GetString(Inventory.SAVE_KEY));
        Assert.True(Shows("Entering the stage..."));
    }

    [Fact]
    public void OnlineTheStartGoesThroughTheGameServerAndNothingIsPaid()
    {
        StartToCamp(tutorDone: true);
        GameConfig.OnlineMode = true;
        // The server file lists every tutor lesson for bypass id 7, so the login finds them all
        // done. The start then sends stage 401 with backing player 0, while local energy and the
        // level stay unchanged.
        File.WriteAllLines(Path.Combine(dataDir, "gameserver.txt"), System.Enum.GetNames(typeof(Inventory.TutorLesson)).Select(l => "7 tutor " + l));
        GameConnectionEvent.Instance.excuteCmd(new GameConnectionLoginCmd { _bypassId = 7 });
        EngineLoop.Run(0.2f);
        Open();
        Tap("btnStart");
        Assert.Contains("7 stage 401 backing 0 record", File.ReadAllText(Path.Combine(dataDir, "gameserver.txt")));
        Assert.True(Shows("Entering the stage..."));
        Assert.Equal(GameStart.CAMP_LEVEL, Application.loadedLevelName);
        Assert.Equal(60, Inventory.mainInstance.battleEnergy);
    }

    [Fact]
    public void TheFriendsPanelListsTheGameCenterRanksBestFirstWithTheirAvatars()
    {
        string[] names = { "Ann 300", "Bob 500", "Cid 100" };
        // Each friend gets an empty avatar file named from the first three characters of its
        // entry. The friends file gives each one a line with name, score and avatar path.
        foreach (string name in names) File.WriteAllText(Path.Combine(dataDir, name[..3] + ".png"), "");
        File.WriteAllLines(Path.Combine(dataDir, "GameCenter360Friends.txt"), names.Select(n => "q " + n + " " + Path.Combine(dataDir, n[..3] + ".png")));
        GameConfig.ENABLE_360_GAMECENTER = true;
        StartToCamp(tutorDone: true);
        Open();
        Unity360GameCenterPlugin.getGameFriendRank(1, 0, 20, 1); // a second reply while the avatars load
        EngineLoop.Run(0.2f);
        string[] labels = GUI.lastFrame.Where(d => d.kind == "label").Select(d => d.text).ToArray();
        // Rows are sorted by score, highest first: Bob 500, Ann 300, Cid 100. Each row shows
        // place, score and name, and the avatars are drawn in the same order even though a second
        // reply arrived while they loaded.
        Assert.Equal(new[] { "1", "500", "Bob", "2", "300", "Ann", "3", "100", "Cid" }, labels.SkipWhile(t => t != "1").Take(9));
        Assert.Equal(new[] { "Bob.png", "Ann.png", "Cid.png" }, GUI.lastFrame.Where(d => d.text != null && d.text.EndsWith(".png")).Select(d => d.text));
        Assert.Equal(330, Drawn("Best time").rect.y);
    }

    [Fact]
    public void WithTheLoadingSceneTheCampAndTheStageLoadThroughTheLoadingPage()
    {
        GameConfig.EnableLoadingScene = true;
        StartToCamp(tutorDone: true);
        Assert.Equal(GameStart.CAMP_LEVEL, Application.loadedLevelName);
        // A won 401 unlocks the next stage. Its start is tapped directly and only one frame runs,
        // so the loading page is caught before it moves on. A tenth of a second later both the
        // stage level and its wave level are logged.
        Inventory.mainInstance.stageProgressArray.Add(new StageProgress { stageId = 401, playCount = 1, winCount = 1 });
        Open(new GUIStateHandler.EnterStateChapterParam { _chapterNameId = 1 });
        Tap("btnRight");
        Rect start = Drawn("btnStart").rect;
        GUI.Tap(start.x + 1, start.y + 1);
        EngineLoop.Frame();
        Assert.Equal(GUILoadindPageEventHandler.LEVEL_NAME, Application.loadedLevelName);
        EngineLoop.Run(0.1f);
        Assert.Contains("[log] level Rfo_stage_1_2: nothing of it is part of this code", log);
        Assert.Contains("[log] level added: Rfo_wave_1_2", log);
    }

    [Fact]
    public void AChaptersLastPlayedStageShowsItsBestTimeAndReplayReward()
    {
        StartToCamp(tutorDone: true);
        // With the chapter parameter the screen opens on 402, the last played stage. Its best time
        // of 3725 seconds shows as 1:02:05, and its reward is 120 cash rather than the 500 shown
        // on a new save.
        Inventory.mainInstance.stageProgressArray.Add(new StageProgress { stageId = 402, playCount = 2, winCount = 1, bestClearTime = 3725 });
        Open(new GUIStateHandler.EnterStateChapterParam { _chapterNameId = 1 });
        Assert.NotNull(Drawn("Bandit Camp"));
        Assert.NotNull(Drawn("1:02:05"));
        Assert.NotNull(Drawn("Reward: 120 cash"));
    }
}
