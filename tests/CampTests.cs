/*
 * Tests of the login, camp and popup screens, driven frame by frame through EngineLoop and checked
 * through the helpers Drawn and Shows, the level name and the saved prefs file. The class passes
 * itself as PopupHandler to PopupInfo.Create, so presses on those popups come to
 * onPopupButtonPressed. That method records each press in pressed as id then button, and answers
 * with answer, which starts false and is set to true before the press that should close the popup.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class CampTests : Fresh, PopupHandler
{
    bool answer;
    readonly List<string> pressed = new List<string>();

    public bool onPopupButtonPressed(string popupId, PopupButtonType button)
    {
        pressed.Add(popupId + " " + button);
        return answer;
    }

    /// <summary>
    /// Raw text of the prefs file in dataDir; a saved value appears as key=value followed by a
    /// literal backslash and n, which is what the nickname assertion looks for.
    /// </summary>
    string SaveFile => File.ReadAllText(Path.Combine(dataDir, "PlayerPrefs.txt"));

    [Fact]
    public void OfflineRegistrationSavesTheFilteredNicknameAndLoadsTheCampUnderTheLoginPopup()
    {
        int saves = 0;
        // saveGameEvent is static, so the counter is detached in finally even when an assertion
        // fails, and later tests never add to this count.
        System.Action counted = () => saves++;
        Inventory.saveGameEvent += counted;
        try
        {
            StartToLogin();
            Tap("btnRegisterNickname");
            // A nickname made only of symbols is refused: the register button stays and nothing is
            // saved.
            Register("!?");
            Assert.NotNull(Drawn("btnRegisterNickname"));
            Assert.Equal(0, saves);
            // "Hero!x" is accepted with the '!' dropped, as the saved playerName=Herox shows, and
            // exactly one save follows.
            Register("Hero!x");
            Assert.Equal(1, saves);
            Assert.Equal("Rfo_chi_camp", Application.loadedLevelName);
            // The login popup's text is entry 0 of the popup text group, still shown over the
            // newly loaded camp.
            Assert.True(Shows(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0)));
            Assert.NotNull(Drawn("mainBg"));
            Assert.Contains("playerName=Herox\\n", SaveFile);
        }
        finally
        {
            Inventory.saveGameEvent -= counted;
        }
    }

    [Fact]
    public void ANewRunLoadsWhatTheLastSaved()
    {
        StartToCamp("Hero");
        OfflineManager.Instance.addItemCharSupporter("item", 4205, 0, 10);
        OfflineManager.Instance.addItemCharSupporter("char", 1007, 1, 1);
        OfflineManager.Instance.addItemCharSupporter("supporter", 2001, 0, 1);
        // The save must happen before NewRun, since the next run can only load what was written;
        // Run(1) then gives it 30 frames to load.
        Inventory.mainInstance.saveGame();
        NewRun();
        StartGame();
        EngineLoop.Run(1);
        Inventory inventory = Inventory.mainInstance;
        Assert.Equal("Hero", inventory.playerName);
        Assert.Equal(10, inventory.getItemQtyX(4205));
        Assert.Contains(inventory.charAttribArray, c => c.charInfo.charInfoId == 1007 && c.quality == 1);
        Assert.Single(inventory.supporterAttribArray);
        // Three characters in all, the one with id 1007 among them, and the first one must be a
        // battle character.
        Assert.Equal(3, inventory.charAttribArray.Count);
        Assert.True(inventory.isBattleCharUniqueId(inventory.charAttribArray[0].charUniqueId));
    }

    [Fact]
    public void TheCampShowsBothEnergiesAndHidesVersusOnTheCharactersScreen()
    {
        StartToCamp();
        Assert.NotNull(Drawn("60/60"));
        Assert.NotNull(Drawn("10/10"));
        Inventory.mainInstance.battleEnergy = 15;
        Inventory.mainInstance.versusEnergy = 5;
        EngineLoop.Frame();
        // Both widths fit a full bar of 170 scaled by the energy ratio: 170 × 15/60 = 42.5 and 170
        // × 5/10 = 85.
        Assert.Equal(42.5f, Drawn("battleEnergyBar").rect.width);
        Assert.Equal(85f, Drawn("versusEnergyBar").rect.width);
        GUIMainEventHandler camp = GUIMainEventHandler.Instance;
        // On the characters screen the battle energy shows its new 15/60, while every versus
        // element is gone.
        camp.updateState(GUIStateHandler.attachComponentTo<GUIRenWuStateHandler>(camp.gameObject));
        EngineLoop.Frame();
        Assert.NotNull(Drawn("15/60"));
        Assert.Null(Drawn("5/10"));
        Assert.Null(Drawn("versusEnergyBar"));
        Assert.Null(Drawn("versusEnergyBg"));
    }

    [Fact]
    public void APressGoesToTheHandlerAndClosesThePopupOnlyWhenItAnswersTrue()
    {
        StartGame();
        GUIPopupStateHandler popups = GUIPopupStateHandler.Instance;
        popups.addPopup(PopupInfo.Create(this, "ask", "Sure?", PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.CANCEL));
        EngineLoop.Frame();
        // answer is still false, so the press is recorded but the popup stays.
        Tap("CANCEL");
        Assert.True(Shows("Sure?"));
        answer = true;
        Tap("OK");
        Assert.False(popups.hasPopup());
        Assert.Equal(new[] { "ask CANCEL", "ask OK" }, pressed);
    }

    [Fact]
    public void AnAutoDismissPopupClosesAfterItsTimeAndTheNextShows()
    {
        StartGame();
        GUIPopupStateHandler popups = GUIPopupStateHandler.Instance;
        popups.addPopup(PopupInfo.Create(null, "wait", "Wait", PopupType.AUTO_DISMISS, PopupButtonType.NONE, PopupButtonType.NONE, 3f));
        popups.addPopup(PopupInfo.Create(null, "next", "Next", PopupType.MANUAL_CANCEL, PopupButtonType.OK));
        // Run(2.8) is 84 frames of 1/30 s, ending before the 3 s run out; Run(0.4) adds 12 more
        // frames, reaching 3.2 s.
        EngineLoop.Run(2.8f);
        Assert.True(Shows("Wait"));
        EngineLoop.Run(0.4f);
        Assert.False(Shows("Wait"));
        // Ten more seconds give the queue time to bring up the next popup.
        EngineLoop.Run(10);
        Assert.True(Shows("Next"));
        Tap("OK");
        Assert.False(popups.hasPopup());
    }

    [Fact]
    public void AReplaceablePopupGivesWayToTheNextAndRemoveTakesOneById()
    {
        StartGame();
        GUIPopupStateHandler popups = GUIPopupStateHandler.Instance;
        // The flags combine with |; CAN_BE_REPLACE lets the popup added after it take its place.
        popups.addPopup(PopupInfo.Create(null, "old", "Old", PopupType.MANUAL_CANCEL | PopupType.CAN_BE_REPLACE, PopupButtonType.OK));
        popups.addPopup(PopupInfo.Create(this, "new", "New", PopupType.MANUAL_CANCEL, PopupButtonType.NONE, PopupButtonType.NONE, 2f, -1, true));
        popups.addPopup(PopupInfo.Create(null, "last", "Last", PopupType.MANUAL_CANCEL, PopupButtonType.OK));
        EngineLoop.Frame();
        // New has taken Old's place and shows only a CLOSE button, with no OK.
        Assert.True(Shows("New"));
        Assert.NotNull(Drawn("CLOSE"));
        Assert.Null(Drawn("OK"));
        popups.removePopup("new");
        EngineLoop.Frame();
        // Removing "new" by its id brings up Last, not the replaced Old.
        Assert.True(Shows("Last"));
        popups.removePopup("last");
        // This removal empties the queue at once, with no frame in between.
        Assert.False(popups.hasPopup());
    }
}
