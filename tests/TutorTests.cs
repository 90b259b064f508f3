/*
 * Covers the tutor lessons in the camp: which lesson shows for a new player, how an OK saves its
 * flag and brings on the next one, and how a lesson blocks other taps. It also covers lessons that
 * wait for a condition, such as enough material or a flag, and lessons that stay finished across
 * runs. Lesson reads the tutor's current handler, and Tip fetches a lesson's text so the tests can
 * check what is shown.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TutorTests : Fresh
{
    /// <summary>
    /// Stands in for the camp's start page, so the tests can count how many button presses reach
    /// the camp rather than the tutor.
    /// </summary>
    class Probe : GUIStateHandler
    {
        public int presses;
        public override string getName() => "StartPage";
        /// <summary>
        /// The press is counted before the comparison, so the method returns true once the count is
        /// positive.
        /// </summary>
        public override bool onButtonPressed(GUIMain.GUIComponentGroup group, int index, GUIMain.GUIComponent component) => ++presses > 0;
    }

    /// <summary>
    /// Looks up the tutor text for a lesson, using the flag's number as its id in the Tutor text
    /// group.
    /// </summary>
    static string Tip(GUITutorStateHandler.TutorFlag flag) => TextResLang.get(GameConfig.TextResGroupEnum.Tutor, (int)flag);

    static GUIStateHandler Lesson => GUITutorStateHandler.Instance.CurStateHandler;

    /// <summary>A new player in the camp whose lessons before the compound one are finished.</summary>
    static Inventory CampBeforeTheCompoundLesson(int materialQty)
    {
        // Registers "Hero", marks the first three lessons done and gives materialQty of item 4205,
        // then runs 2.5 s so the camp can pick its next lesson.
        StartToLogin();
        Register("Hero");
        Inventory inventory = Inventory.mainInstance;
        inventory.tutorFlags[(int)Inventory.TutorLesson.GUI_START_BATTLE_1] = true;
        inventory.tutorFlags[(int)Inventory.TutorLesson.GUI_START_BATTLE_2] = true;
        inventory.tutorFlags[(int)Inventory.TutorLesson.GUI_BU_ZHENG] = true;
        OfflineManager.Instance.addItemCharSupporter("item", 4205, 0, materialQty);
        EngineLoop.Run(2.5f);
        return inventory;
    }

    [Fact]
    public void ANewPlayerInTheCampGetsTheFirstLessonItsOkIsSavedAndTheSecondFollows()
    {
        StartToLogin();
        Register("Hero");
        Assert.Null(Lesson);
        EngineLoop.Run(2.5f);
        Assert.True(Shows(Tip(GUITutorStateHandler.TutorFlag.GUI_START_BATTLE_1)));
        Assert.True(GUIMain.Instance._freezeGUI);
        Tap("btnOK");
        // The saved flags are ten comma-separated values, and only the first lesson's is set after
        // its OK.
        Assert.Contains("tutorFlags=1,0,0,0,0,0,0,0,0,0\\n", File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.txt")));
        Assert.True(Shows(Tip(GUITutorStateHandler.TutorFlag.GUI_START_BATTLE_2)));
    }

    [Fact]
    public void TheVersusLessonWhoseFlagIsSetWaitsForTheEarlierLessons()
    {
        StartToLogin();
        Register("Hero");
        // Setting the versus flag first still shows the first battle lesson, and the second battle
        // lesson comes after it.
        Inventory.mainInstance.bitFlagArray[10] = 1;
        EngineLoop.Run(2.5f);
        Assert.IsType<GUITutorStartBattleStateHandler>(Lesson);
        Tap("btnOK");
        Assert.IsType<GUITutorStartBattle2StateHandler>(Lesson);
    }

    [Fact]
    public void WhileALessonShowsOnlyTheTutorTakesTaps()
    {
        StartToLogin();
        Register("Hero");
        // Index 0 stays false, so only the first lesson can show.
        for (int i = 1; i < Inventory.mainInstance.tutorFlags.Length; i++)
        {
            Inventory.mainInstance.tutorFlags[i] = true;
        }
        EngineLoop.Run(2.5f);
        GUIMainEventHandler camp = GUIMainEventHandler.Instance;
        // The probe becomes the camp's current state, so any btnStart tap that gets past the tutor
        // reaches it.
        Probe probe = GUIStateHandler.attachComponentTo<Probe>(camp.gameObject);
        camp.updateState(probe);
        EngineLoop.Frame();
        Tap("btnStart");
        // The lesson is still open, so the tap does not reach the probe.
        Assert.Equal(0, probe.presses);
        Tap("btnOK");
        Assert.Null(Lesson);
        Tap("btnStart");
        Assert.Equal(1, probe.presses);
    }

    [Fact]
    public void CompoundWaitsForTenOfItsMaterialAndVersusForItsFlag()
    {
        // Nine of item 4205 is one short of the ten the compound lesson needs.
        Inventory inventory = CampBeforeTheCompoundLesson(9);
        Assert.Null(Lesson);
        Assert.False(GUIMain.Instance._freezeGUI);
        inventory.bitFlagArray[10] = 1;
        EngineLoop.Run(60); // a refused start waits 60 s
        Assert.IsType<GUITutorUnlockPvpStateHandler>(Lesson);
        Assert.True(Shows(Tip(GUITutorStateHandler.TutorFlag.UNLOCK_PVP)));
    }

    [Fact]
    public void TheCompoundLessonOpensTheCompoundScreenOnItsMaterial()
    {
        Inventory inventory = CampBeforeTheCompoundLesson(10);
        Assert.IsType<GUITutorCompoundStateHandler>(Lesson);
        Assert.IsType<GUICompoundStateHandler>(GUIMainEventHandler.Instance.CurStateHandler);
        Tap("OK");
        // The compound screen counts the ten held units against the ten required.
        Assert.NotNull(Drawn("10/10"));
        Tap("btnOK");
        Assert.True(inventory.tutorFlags[(int)Inventory.TutorLesson.GUI_COMPOUND]);
    }

    [Fact]
    public void FinishedLessonsStayFinishedInANewRun()
    {
        StartToCamp();
        Tap("btnOK");
        // Only the first lesson was finished before the new run, so the second battle lesson is
        // the one that shows.
        NewRun();
        StartToCamp();
        Assert.IsType<GUITutorStartBattle2StateHandler>(Lesson);
    }

    [Fact]
    public void AStageLevelLeadsToTheEndStageWhereTheFirstLevelUpLessonShows()
    {
        StartToCamp();
        Inventory inventory = Inventory.mainInstance;
        // Stage 401's level is loaded directly, and 0.2 s later the game has moved on to EndStage.
        inventory.battleStageInfo = inventory.stageInfoRes.getStage(401);
        Application.LoadLevel(inventory.battleStageInfo.levelName);
        EngineLoop.Run(0.2f);
        Assert.Equal("EndStage", Application.loadedLevelName);
        Assert.True(Shows(Tip(GUITutorStateHandler.TutorFlag.GUI_UP_LEVEL_1)));
        Tap("btnOK");
        Assert.True(inventory.tutorFlags[(int)Inventory.TutorLesson.GUI_UP_LEVEL_1]);
        Assert.Null(Lesson);
    }
}
