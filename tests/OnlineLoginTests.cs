/*
 * Drives the online login screen through the engine loop and checks where each path ends. The
 * constructor turns on online mode and writes an accounts file with two accounts, one with a
 * nickname and one without. Each test then taps and types through helpers that act on the last
 * drawn frame, and it advances frames or engine time so the replies can land. Results are read
 * from the loaded level, the popups shown, the files written under dataDir and the config flags.
 * Dispose puts back the quit flag and the log handler that some tests change, then runs the base
 * cleanup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The online login screen against the sign-in service and game server stand-ins.</summary>
public class OnlineLoginTests : Fresh
{
    /// <summary>
    /// Rebuilt from dataDir on every read, so it always follows the directory the base class set up
    /// for this test.
    /// </summary>
    string Accounts => Path.Combine(dataDir, "accounts.txt");
    /// <summary>
    /// Captured when the test object is built, so Dispose can restore the handler that the
    /// info-button test replaces.
    /// </summary>
    readonly System.Action<string> _logHandler = Debug.logHandler;

    public OnlineLoginTests()
    {
        GameConfig.OnlineMode = true;
        // Lines follow the header's layout. The first account has a nickname, while the second has
        // none and is sent to nickname registration. Bypass ids 1 and 2 come back later as the "1
        // login" server line, and they are why a quick-registered account gets id 3.
        File.WriteAllText(Accounts, "# username password bypassId [nickname]\nalice secret 1 Alice\nbob pw 2\n");
    }

    public override void Dispose()
    {
        // LeaveGameQuitsOnOkOnly sets this flag, and resetting it here keeps it from leaking into
        // the next test.
        Application.quitRequested = false;
        Debug.logHandler = _logHandler;
        base.Dispose();
    }

    static string Popup(int id) => TextResLang.get(GameConfig.TextResGroupEnum.Popup, id);
    static string Extra(int id) => TextResLang.get(GameConfig.TextResGroupEnum.Extra, id);

    /// <summary>Types into the first field of that kind the screen draws.</summary>
    static void Fill(string kind, string text)
    {
        // First throws when no drawn item of that kind exists, so the test fails at the missing
        // field. The tap lands one pixel inside the rectangle to focus the field. The frame after
        // the tap lets the focus take effect before typing, and the frame after typing lets the
        // text be drawn.
        GUIDraw field = GUI.lastFrame.First(d => d.kind == kind);
        GUI.Tap(field.rect.x + 1, field.rect.y + 1);
        EngineLoop.Frame();
        GUI.Type(text);
        EngineLoop.Frame();
    }

    static void Login(string username, string password)
    {
        Fill("textfield", username);
        Fill("passwordfield", password);
        Tap("btnLogin");
        // A fifth of a second of engine time lets the login request go out and its reply be
        // handled before the caller asserts.
        EngineLoop.Run(0.2f);
    }

    static void SetNickname(string nickname)
    {
        // On the nickname screen the first textfield is the nickname box, so the same Fill helper
        // works here.
        Fill("textfield", nickname);
        Tap("btnRegisterNickname");
        EngineLoop.Run(0.2f);
    }

    [Fact]
    public void LoginWithUsernameAndPasswordReachesTheCamp()
    {
        StartToLogin();
        Login("alice", "secret");
        Assert.Equal(GameStart.CAMP_LEVEL, Application.loadedLevelName);
        // The game server writes one line per event, prefixed with the bypass id, so the first
        // account's login leaves exactly "1 login".
        Assert.Equal("1 login\n", File.ReadAllText(Path.Combine(dataDir, "gameserver.txt")));
    }

    [Fact]
    public void ALessonFinishedOnlineStaysFinishedAtTheNextLoginOfThatPlayerOnly()
    {
        StartToLogin();
        Login("alice", "secret");
        Assert.True(RunUntil(() => Shows("Welcome to the camp!")));
        Tap("btnOK");
        foreach (string user in new[] { "alice", "bob" })
        {
            // Each pass starts a fresh run, so only the state kept by the server and the save
            // carries over. The second account has no nickname and must register one first. Both
            // passes wait for the OK button rather than the welcome text, and only the account
            // that never finished the lesson should still see it.
            NewRun();
            StartToLogin();
            Login(user, user == "alice" ? "secret" : "pw");
            if (user == "bob") SetNickname("Bob");
            Assert.True(RunUntil(() => Drawn("btnOK") != null));
            Assert.Equal(user == "bob", Shows("Welcome to the camp!"));
        }
    }

    [Fact]
    public void GameServerRecordsTheLessonAndAnswersStageStartsWithNewRecordIds()
    {
        StartToLogin();
        Login("alice", "secret");
        List<(bool, int, long)> started = new List<(bool, int, long)>();
        GameConnectionEvent.Instance.startStageEvent += (result, stageId, recordId) => started.Add((result, stageId, recordId));
        // Commands are queued rather than answered at once, which is why started is still empty
        // until the next frame. After that frame both stages report success, and their record ids
        // are positive and increase in order.
        GameConnectionEvent.Instance.excuteCmd(new GameSetTutorFlagCmd { _tutorLesson = Inventory.TutorLesson.GUI_START_BATTLE_1 });
        GameConnectionEvent.Instance.excuteCmd(new GameStartStageCmd { _stageInfoId = 101, _backingPlayerId = "0" });
        GameConnectionEvent.Instance.excuteCmd(new GameStartStageCmd { _stageInfoId = 102, _backingPlayerId = "0" });
        Assert.Empty(started);
        EngineLoop.Frame();
        Assert.Equal(new[] { (true, 101), (true, 102) }, started.Select(s => (s.Item1, s.Item2)));
        Assert.True(started[1].Item3 > started[0].Item3 && started[0].Item3 > 0);
        Assert.Contains("1 tutor GUI_START_BATTLE_1", File.ReadAllLines(Path.Combine(dataDir, "gameserver.txt")));
    }

    [Fact]
    public void WrongPasswordAndUnknownAccountShowTheirPopups()
    {
        StartToLogin();
        Login("alice", "wrong");
        // Popups are looked up by id, so the test follows the text resources: 65 after the wrong
        // password, and 95 after the unknown name once OK has closed the first popup.
        Assert.True(Shows(Popup(65)));
        Tap("OK");
        Login("carol", "secret");
        Assert.True(Shows(Popup(95)));
        Assert.NotEqual(GameStart.CAMP_LEVEL, Application.loadedLevelName);
    }

    [Fact]
    public void QuickRegistrationMakesAnAccountThatLogsIn()
    {
        StartToLogin();
        Tap("btnQuickLogin");
        SetNickname("Zed");
        Assert.True(Shows(Popup(26)));
        Tap("OK");
        // Quick registration appends the account as the last line: name, generated password,
        // bypass id, nickname. With two accounts already present it gets id 3 and the name guest3.
        // The login form then comes back filled with that name and password, so the login button
        // alone reaches the camp.
        string[] account = File.ReadAllLines(Accounts).Last().Split(' ');
        Assert.Equal(new[] { "guest3", "3", "Zed" }, new[] { account[0], account[2], account[3] });
        Assert.NotNull(Drawn("guest3"));
        Assert.NotNull(GUI.lastFrame.FirstOrDefault(d => d.kind == "textfield" && d.text == account[1]));
        Tap("btnLogin");
        EngineLoop.Run(0.2f);
        Assert.Equal(GameStart.CAMP_LEVEL, Application.loadedLevelName);
    }

    [Fact]
    public void AccountWithoutNicknameTakesAFreeOneThenEnters()
    {
        StartToLogin();
        Login("bob", "pw");
        // The login button is gone because an account without a nickname is taken to the nickname
        // screen instead of the camp.
        Assert.Null(Drawn("btnLogin"));
        // "Alice" already belongs to the first account, so popup 20 formatted with popup 22 is
        // shown. The second, free name enters the camp and is written onto the account's line.
        SetNickname("Alice");
        Assert.True(Shows(string.Format(Popup(20), Popup(22))));
        Tap("OK");
        SetNickname("Bobby");
        Assert.Equal(GameStart.CAMP_LEVEL, Application.loadedLevelName);
        Assert.Contains("bob pw 2 Bobby", File.ReadAllLines(Accounts));
    }

    [Fact]
    public void LeaveGameQuitsOnOkOnly()
    {
        StartToLogin();
        Tap("btnLeaveGame");
        Tap("CANCEL");
        Assert.False(Application.quitRequested);
        Tap("btnLeaveGame");
        Tap("OK");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void AccountComesBackNextRunWithItsPasswordOnlyIfSaved()
    {
        StartToLogin();
        // Resetting the engine loop, reloading PlayerPrefs and clearing the inventory instance act
        // as a restart that keeps only what was stored. After one tap on the save-password radio,
        // the next run shows the account name with an empty password field.
        Tap("radSavePassword");
        Login("alice", "secret");
        EngineLoop.Reset();
        PlayerPrefs.Reload();
        Inventory.mainInstance = null;
        StartToLogin();
        Assert.NotNull(Drawn("alice"));
        Assert.Equal(string.Empty, GUI.lastFrame.First(d => d.kind == "passwordfield").text);
    }

    [Fact]
    public void SettingsToggleTheSoundsAndHoldTheScreenUntilClosed()
    {
        StartToLogin();
        // The music and sound checkboxes write straight to GameConfig. While the settings panel is
        // open, taps on the login screen behind it are ignored, so quick login opens the nickname
        // screen only after btnClose.
        Tap("btnSetting");
        Tap("chkMusic");
        Tap("chkSound");
        Assert.False(GameConfig.EnableBackgroundMusic);
        Assert.False(GameConfig.EnableSoundEffect);
        Tap("btnQuickLogin");
        Assert.Null(Drawn("btnRegisterNickname"));
        Tap("btnClose");
        Assert.Null(Drawn("settingBg"));
        Tap("btnQuickLogin");
        Assert.NotNull(Drawn("btnRegisterNickname"));
    }

    [Fact]
    public void InfoButtonsShowTheirTextsAndDiscussOpensTheServersLink()
    {
        // Routing the log into a list lets the test catch the OpenURL line that the discuss button
        // writes for the first configured link.
        GameConfig.DiscussLink = new[] { "http://forum.example.com" };
        List<string> log = new List<string>();
        Debug.logHandler = log.Add;
        StartToLogin();
        // Each info button shows its text in a popup, and the popup must be closed with OK before
        // the next button can be tapped.
        foreach ((string button, string text) in new[] { ("btnHelp", Extra(74)), ("btnAbout", Popup(117)), ("btnMoreGame", Extra(71)) })
        {
            Tap(button);
            Assert.True(Shows(text));
            Tap("OK");
        }
        Tap("btnDiscuss");
        Assert.Contains("[log] OpenURL http://forum.example.com", log);
    }
}
