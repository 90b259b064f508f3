/*
 * Drives a stage-selection screen for one chapter and difficulty: it collects the stages matching
 * a chapter and hard-mode value, lets the left and right buttons step through them, and draws the
 * selected stage's name, map, best time, win condition and prizes through the immediate-mode GUI
 * callbacks. enterState picks the chapter and stage from its parameter or from static fields
 * remembered from the last started stage. It also subscribes to the stage-start event and, when
 * enabled, a friend-rank callback; leaveState removes both. Starting a stage leads to a backing
 * screen, to a server command whose reply arrives in startStageResult, or, offline, straight to
 * startStageResult. Friend ranks are parsed into a sorted list, and Update then starts a coroutine
 * that downloads their avatar images.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using VMDataStruct;

public class GUIZhengTaoStageOldStateHandler : GUIStateHandler, PopupHandler
{
    public const int INSTANCE_BASE_CHAPTER = 11;

    /// <summary>
    /// The rank strip's group, hidden on every enterState and shown only once a rank callback
    /// delivers at least one entry; its visibility also moves the best-time label.
    /// </summary>
    private GUIMain.GUIComponentGroup _zhengTaoStage360RankGroup;

    private GUIMain.GUIComponent _btnStart;
    private GUIMain.GUIComponent _btnStartGlow;
    private GUIMain.GUIComponent _btnLeft;
    private GUIMain.GUIComponent _btnRight;
    private GUIMain.GUIComponent _mapLock;
    private GUIMain.GUIComponent _360Rank;

    /// <summary>
    /// Stage table taken from the inventory in init; every lookup and scan in this handler runs
    /// against it.
    /// </summary>
    private StageInfoRes _stageInfoRes;
    /// <summary>
    /// The stage whose details are drawn and which btnStart launches; it stays at its previous
    /// value when a chapter selection finds no stages.
    /// </summary>
    private StageInfo _selectedStageInfo;
    /// <summary>
    /// Stages of the current chapter and difficulty, in the table's order; _selectedStageInfoIndex
    /// indexes into it.
    /// </summary>
    private List<StageInfo> _displayStageInfo;

    /// <summary>
    /// Static, so the chapter and difficulty survive a new handler instance; enterState reads them
    /// back for the "progressStage" and "PreStage" string parameters.
    /// </summary>
    private static int _chapterNameId;
    private static int _hardMode;

    /// <summary>
    /// Set from the last stage that started; with the static chapter fields it lets "PreStage"
    /// return to that stage or the one after it.
    /// </summary>
    public static int _stageId;
    private int _selectedStageInfoIndex;

    /// <summary>
    /// Alpha curve for the start button glow; only times 0 to 1 are ever sampled, so the glow rises
    /// from 0.3 to 1 at half a second and then falls back before repeating.
    /// </summary>
    private AnimationCurve _animCurve;

    private List<RankInfo> _rankInfoList;
    private Vector2 _scrollPos;

    /// <summary>
    /// Raised by the rank callback and cleared by Update, which starts the avatar download
    /// coroutine once per batch.
    /// </summary>
    private bool _loadImg;
    /// <summary>
    /// Display wrapper for the first random reward of the selected stage, rebuilt by updateState;
    /// null when the stage has no random reward.
    /// </summary>
    private ItemCharSupporterInfo _prizeItemCharSupporterInfo;

    public override void init()
    {
        // Created before any selection, because selectChapter clears and refills this list and the
        // button handlers read its Count.
        _displayStageInfo = new List<StageInfo>();

        _stageInfoRes = Inventory.mainInstance.stageInfoRes;

        // The start, glow and arrow buttons live in the "zhengTaoStageButton" group, the lock
        // overlay in "zhengTaoStage"; updateState toggles their visible and disabled flags.
        GUIMain.GUIComponentGroup stageButton = GUIMain.Instance.getGUIComponentGroup("zhengTaoStageButton");
        _btnStart = GUIMain.Instance.getGUIComponent(stageButton, "btnStart");
        _btnStartGlow = GUIMain.Instance.getGUIComponent(stageButton, "btnStartGlow");
        _btnLeft = GUIMain.Instance.getGUIComponent(stageButton, "btnLeft");
        _btnRight = GUIMain.Instance.getGUIComponent(stageButton, "btnRight");

        GUIMain.GUIComponentGroup zhengTao = GUIMain.Instance.getGUIComponentGroup("zhengTaoStage");
        _mapLock = GUIMain.Instance.getGUIComponent(zhengTao, "mapLock");

        _zhengTaoStage360RankGroup = GUIMain.Instance.getGUIComponentGroup("zhengTaoStage360Rank");

        _animCurve = new AnimationCurve
        (
            new Keyframe(0f, 0.3f),
            new Keyframe(0.5f, 1f),
            new Keyframe(1.5f, 0.3f),
            new Keyframe(2f, 1f),
            new Keyframe(2.5f, 0.3f)
        );

        _rankInfoList = new List<RankInfo>();
    }

    public override string getName()
    {
        return "ZhengTaoStage";
    }

    /// <summary>
    /// Does nothing offline or when the connection event object is absent, so enter and leave can
    /// call it unconditionally; removal works because a new delegate over the same target and
    /// method compares equal to the one added.
    /// </summary>
    private void setGameConnectionEventHandler(bool subscribe)
    {
        if (!GameConfig.OnlineMode) return;
        if (GameConnectionEvent.Instance == null) return;

        if (subscribe)
        {
            GameConnectionEvent.Instance.startStageEvent += new GameConnectionEvent.OnStartStageDelegate(startStageResult);
        }
        else
        {
            GameConnectionEvent.Instance.startStageEvent -= new GameConnectionEvent.OnStartStageDelegate(startStageResult);
        }
    }

    /// <summary>
    /// Subscribes before choosing a stage so an online start reply is not missed. A null parameter
    /// leaves the previous chapter list and selection untouched.
    /// </summary>
    public override void enterState(EnterStateParam param)
    {
        setGameConnectionEventHandler(true);

        if (param != null)
        {
            // A chapter parameter stores the chapter and difficulty, then opens the most recently
            // played stage of that chapter from progress, or the chapter's first stage when none
            // was played.
            if (param is EnterStateChapterParam)
            {
                EnterStateChapterParam enterStateChapterParam = (EnterStateChapterParam)param;

                _chapterNameId = enterStateChapterParam._chapterNameId;
                _hardMode = enterStateChapterParam._hardMode;

                StageInfo stageInfo;
                stageInfo = getProgressStage(enterStateChapterParam._chapterNameId, enterStateChapterParam._hardMode);
                if (stageInfo != null)
                {
                    selectChapter(_chapterNameId, _hardMode, stageInfo.stageId);
                }
                else
                {
                    // Stage id 0 selects index 0 in selectChapter unless some stage actually has
                    // id 0.
                    selectChapter(_chapterNameId, _hardMode, 0);
                }
            }
            else if (param is EnterStateStringParam)
            {
                bool isProgressStage = ((EnterStateStringParam)param)._stringParam == "progressStage";
                bool isPreStage = ((EnterStateStringParam)param)._stringParam == "PreStage";

                // "progressStage" reopens the remembered chapter at the stage after the latest
                // played one; with no remembered chapter it falls back to chapter 1, normal
                // difficulty.
                if (isProgressStage)
                {
                    if (_chapterNameId > 0)
                    {
                        autoSelectProgressChapterStage(_chapterNameId, _hardMode, true);
                    }
                    else
                    {
                        selectChapter(1, 0, 0);
                    }
                }
                else if (isPreStage)
                {
                    // "PreStage" prefers the remembered stage id, then progress within the
                    // remembered chapter, then chapter 1; any other string leaves the selection
                    // unchanged.
                    if (_chapterNameId > 0 && _stageId > 0)
                    {
                        autoSelectPreChapterStage(_chapterNameId, _hardMode, _stageId, true);
                    }
                    else if (_chapterNameId > 0)
                    {
                        autoSelectProgressChapterStage(_chapterNameId, _hardMode, true);
                    }
                    else
                    {
                        selectChapter(1, 0, 0);
                    }
                }
            }
            else
            {
                selectChapter(1, 0, 0);
            }
        }

        // Hidden until onGetGameFriendRank reports entries; the request asks the plugin for friend
        // ranks with the four numeric arguments shown.
        _zhengTaoStage360RankGroup._visible = false;
        if (GameConfig.ENABLE_360_GAMECENTER)
        {
            Unity360GameCenterPluginMsgManager.onGetGameFriendRankEvent += new Unity360GameCenterPluginMsgManager.OnCallBackDelegate(onGetGameFriendRank);
            Unity360GameCenterPlugin.getGameFriendRank(1, 0, 20, 1);
        }
    }

    /// <summary>
    /// Mirrors the subscriptions made in enterState so callbacks stop reaching this handler after
    /// it leaves.
    /// </summary>
    public override void leaveState()
    {
        setGameConnectionEventHandler(false);

        if (GameConfig.ENABLE_360_GAMECENTER)
        {
            Unity360GameCenterPluginMsgManager.onGetGameFriendRankEvent -= new Unity360GameCenterPluginMsgManager.OnCallBackDelegate(onGetGameFriendRank);
        }
    }

    #region PopupHandler

    /// <summary>
    /// Accepts every popup button, including for the "zhengTao" popup this handler creates in
    /// startStageResult.
    /// </summary>
    public bool onPopupButtonPressed(string popupId, PopupButtonType buttonType)
    {
        return true;
    }

    #endregion PopupHandler

    public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        string componentName = component._name;

        // Each handled button returns true; an unknown name returns false so the caller can treat
        // it as not handled.
        if (componentName == "btnBack")
        {
            GUIStateHandler guiZhengTaoChapterStateHandler = attachComponentTo<GUIZhengTaoChapterStateHandler>(gameObject);
            GUIMainEventHandler.Instance.updateState(guiZhengTaoChapterStateHandler, null);
            return true;
        }
        else if (componentName == "btnStart")
        {
            if (_selectedStageInfo != null)
                startStage(_selectedStageInfo);
            return true;
        }
        else if (componentName == "btnLeft")
        {
            // Steps back one stage, clamped at 0; the bounds check keeps an empty list from being
            // indexed.
            _selectedStageInfoIndex--;
            if (_selectedStageInfoIndex < 0)
                _selectedStageInfoIndex = 0;
            if (_selectedStageInfoIndex < _displayStageInfo.Count)
                _selectedStageInfo = _displayStageInfo[_selectedStageInfoIndex];
            updateState();
            return true;
        }
        else if (componentName == "btnRight")
        {
            // Steps forward, clamped at the last index. With an empty list the index becomes -1
            // and the selection is left unchanged; updateState then sets the arrows from that
            // index.
            _selectedStageInfoIndex++;
            if (_selectedStageInfoIndex >= _displayStageInfo.Count)
                _selectedStageInfoIndex = _displayStageInfo.Count - 1;
            if (_displayStageInfo.Count > 0)
                _selectedStageInfo = _displayStageInfo[_selectedStageInfoIndex];
            updateState();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Custom drawing for named components, grouped by component group; returns true when this
    /// handler drew the component, false to let the caller draw it.
    /// </summary>
    public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        string groupName = componentGroup._groupName;
        string componentName = component._name;
        Rect componentRect = component._rect;

        if (groupName == "zhengTaoStageButton")
        {
            if (componentName == "btnStartGlow") // btnStartGlow
            {
                Color oldColor = GUI.color;
                Color color = Color.white;
                // Time modulo one second picks the curve position, e.g. Time.time 12.25 samples
                // 0.25, between the 0.3 and 1 keys; the old GUI color is restored so later widgets
                // are not tinted.
                color.a = _animCurve.Evaluate(Time.time % 1f);
                if (color.a > 1f)
                    color.a--;
                GUI.color = color;
                GUI.DrawTexture(componentRect, component._texture2DList[0]);
                GUI.color = oldColor;
                return true;
            }
        }
        else if (groupName == "zhengTaoStage")
        {
            if (componentName == "stageName")
            {
                if (_selectedStageInfo != null)
                {
                    string stageName = TextResLang.get(GameConfig.TextResGroupEnum.Stage, _selectedStageInfo.stageNameId);
                    GUI.Label(componentRect, stageName);
                }
                return true;
            }
            else if (componentName == "map")
            {
                if (_selectedStageInfo != null)
                {
                    if (_selectedStageInfo.mapTexture != null)
                        GUI.DrawTexture(componentRect, _selectedStageInfo.mapTexture);
                }

                return true;
            }
            else if (componentName == "bestTime")
            {
                // Moves the best-time row up to y 330 when the rank strip is visible and keeps it
                // at 422 otherwise, then draws the caption left and the time right in the same
                // rect.
                componentRect.y = _zhengTaoStage360RankGroup._visible ? 330 : 422;
                GUI.Label(componentRect, TextResLang.get(GameConfig.TextResGroupEnum.Extra, 0), GUIMain._middleLeftLabel);

                int hours = 0;
                int minutes = 0;
                int seconds = 0;

                StageProgress stageProgress = Inventory.mainInstance.getStageProcess(_selectedStageInfo.stageId);

                // Shows 0:0:0 until the stage has at least one win. A bestClearTime of 3725
                // seconds becomes 1 hour, 2 minutes, 5 seconds; TimeSpan.Hours only covers 0 to
                // 23, so whole days are not shown.
                if (stageProgress != null && stageProgress.winCount > 0)
                {
                    TimeSpan bestTime = TimeSpan.FromSeconds(stageProgress.bestClearTime);

                    hours = bestTime.Hours;
                    minutes = bestTime.Minutes;
                    seconds = bestTime.Seconds;
                }

                GUI.Label(componentRect, string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Extra, 1), hours, minutes, seconds), GUIMain._middleRightLabel);
                return true;
            }
            else if (componentName == "winCondition")
            {
                String winCondition = null;
                // With boss names the label is a heading followed by one boss name per line;
                // without any, a single alternative text is shown instead.
                if (_selectedStageInfo.winBossNameIds.Length > 0)
                {
                    winCondition = TextResLang.get(GameConfig.TextResGroupEnum.Extra, 12);
                    winCondition += "\n";
                    for (int i = 0; i < _selectedStageInfo.winBossNameIds.Length; i++)
                    {
                        String bossName = TextResLang.get(GameConfig.TextResGroupEnum.Char, _selectedStageInfo.winBossNameIds[i]);
                        winCondition += bossName + "\n";
                    }

                    GUI.Label(componentRect, winCondition, GUIMain._middleCenterLabel);
                }
                else
                {
                    winCondition = TextResLang.get(GameConfig.TextResGroupEnum.Extra, 13);

                    GUI.Label(componentRect, winCondition, GUIMain._middleCenterLabel);
                }
                return true;
            }
            else if (componentName == "prize")
            {
                // First-clear reward by default; once the inventory reports the stage cleared, the
                // replay reward amount is formatted instead.
                int cash = _selectedStageInfo.rewardCash;
                if (Inventory.mainInstance.isStageCleared(_selectedStageInfo.stageId))
                {
                    cash = _selectedStageInfo.replayRewardCash;
                }
                String prize = String.Format(TextResLang.get(GameConfig.TextResGroupEnum.Extra, 7), cash);
                GUI.Label(componentRect, prize, GUIMain._middleLeftLabel);
                return true;
            }
            else if (componentName == "prizeItem")
            {
                // The frame texture is drawn first and the reward icon over it; the icon is
                // clickable only when the wrapper says a popup card can be shown.
                GUI.DrawTexture(componentRect, component._texture2DList[0]);
                if (_prizeItemCharSupporterInfo != null)
                {
                    GUI.DrawTexture(componentRect, _prizeItemCharSupporterInfo.getDisplayIcon());
                    if (ItemCharSupporterInfo.canDisplayPopupCard(_prizeItemCharSupporterInfo))
                    {
                        if (GUIMain.Instance.drawDummyButton(componentRect))
                        {
                            GUIPopupCardStateHandler.Instance.display(_prizeItemCharSupporterInfo);
                        }
                    }
                }
                return true;
            }
            else if (componentName == "prizeItemName")
            {
                if (_prizeItemCharSupporterInfo != null)
                {
                    GUI.Label(componentRect, _prizeItemCharSupporterInfo.getDisplayName(TextResLang.textResInstance), GUIMain._middleLeftLabel);
                }
                return true;
            }
        }
        else if (groupName == "zhengTaoStage360Rank")
        {
            if (componentName == "360Rank")
            {
                // Room for at least three slots: e.g. 5 ranks with a step of 110 give a 550-wide
                // view, and with a 330-wide group the stored scroll offset is clamped to 0 through
                // 220 before being copied into the scroll position.
                int minRankSlots = 3;
                Rect scrollableViewRect = componentRect;
                scrollableViewRect.width = Mathf.Max(minRankSlots, _rankInfoList.Count) * componentGroup._listItemDetail._nextItemDeltaX;
                float maxScrolledX = scrollableViewRect.width - componentGroup._groupRect.width;
                componentGroup._listItemDetail._scrolledX = Mathf.Clamp(componentGroup._listItemDetail._scrolledX, 0, maxScrolledX);
                _scrollPos.x = componentGroup._listItemDetail._scrolledX;
                _scrollPos.y = 0;
                // The returned position is kept in _scrollPos, but each frame it is reset from the
                // group's stored offset above.
                _scrollPos = GUI.BeginScrollView(componentRect, _scrollPos, scrollableViewRect, true, true);
                for (int i = 0; i < _rankInfoList.Count; i++)
                {
                    RankInfo rankInfo = _rankInfoList[i];

                    // Each rank is a 102 by 126 cell: rank number on top, a 50 by 50 avatar, then
                    // score and nickname rows, using coordinates local to the group.
                    Rect subRect = componentRect;
                    subRect.width = 102;
                    subRect.height = 126;
                    GUI.BeginGroup(subRect);
                    {
                        float subx = 0;
                        float suby = 0;
                        subRect.y = suby;
                        subRect.x = subx;

                        subRect.width = 102;
                        subRect.height = 26;
                        // The label style is shared across the GUI, so each color change is undone
                        // right after its label is drawn.
                        Color oldColor = GUIMain._middleCenterLabel.normal.textColor;
                        GUIMain._middleCenterLabel.normal.textColor = Color.red;
                        GUI.Label(subRect, rankInfo._rank, GUIMain._middleCenterLabel);
                        GUIMain._middleCenterLabel.normal.textColor = oldColor;

                        subx = 26;
                        suby = 26;
                        subRect.y = suby;
                        subRect.x = subx;

                        subRect.width = 50;
                        subRect.height = 50;
                        // Until the avatar download succeeds, the component's default texture
                        // stands in for the image.
                        if (rankInfo._img != null)
                        {
                            GUI.DrawTexture(subRect, rankInfo._img);
                        }
                        else
                        {
                            GUI.DrawTexture(subRect, component._texture2DList[0]);
                        }

                        subRect.x = 0;
                        subRect.y = 74;

                        subRect.width = 102;
                        subRect.height = 26;
                        oldColor = GUIMain._middleCenterLabel.normal.textColor;
                        GUIMain._middleCenterLabel.normal.textColor = Color.yellow;
                        GUI.Label(subRect, rankInfo._score, GUIMain._middleCenterLabel);
                        GUIMain._middleCenterLabel.normal.textColor = oldColor;

                        subRect.x = 0;
                        subRect.y = 100;

                        subRect.width = 102;
                        subRect.height = 26;
                        oldColor = GUIMain._middleCenterLabel.normal.textColor;
                        GUIMain._middleCenterLabel.normal.textColor = Color.black;
                        GUI.Label(subRect, rankInfo._nickname, GUIMain._middleCenterLabel);
                        GUIMain._middleCenterLabel.normal.textColor = oldColor;
                    }
                    GUI.EndGroup();

                    // Shifts the next cell right by the group's item step, matching the width used
                    // for the scroll view.
                    componentRect.x += componentGroup._listItemDetail._nextItemDeltaX;
                }
                GUI.EndScrollView();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Records the battle setup in the inventory first; online, it clears any guest player and then
    /// either opens the backing screen or sends a start command with backing player "0", whose
    /// reply comes back through startStageEvent.
    /// </summary>
    public void startStage(StageInfo stageInfo)
    {
        Inventory.mainInstance.battleStageInfo = stageInfo;
        Inventory.mainInstance.battleEndLevelName = "Rfo_chi_camp";
        Inventory.mainInstance.battleStageStartWave = 0;
        Inventory.mainInstance.battleStageEndWave = 0;

        if (GameConfig.OnlineMode)
        {
            Inventory.mainInstance.battleGuestPlayerId = string.Empty;
            Inventory.mainInstance.battleGuestPlayerIsAlly = 0;
            Inventory.mainInstance.battleGuestCharArray = null;
            if (GameConfig.EnableAllyBacking)
            {
                GUIStateHandler guiBackingStateHandler = attachComponentTo<GUIBackingStateHandler>(gameObject);
                GUIMainEventHandler.Instance.updateState(guiBackingStateHandler, null);
            }
            else
            {
                GameStartStageCmd cmd = new GameStartStageCmd();
                cmd._stageInfoId = stageInfo.stageId;
                cmd._backingPlayerId = "0";
                GameConnectionEvent.Instance.excuteCmd(cmd);
            }
        }
        else
        {
            // Offline there is no server round trip, so the result is reported as successful at
            // once with stage record id 0.
            startStageResult(true, stageInfo.stageId, 0);
        }
    }

    /// <summary>
    /// Called from the stage-start event online or from startStage offline; a false result does
    /// nothing.
    /// </summary>
    private void startStageResult(bool result, int stageInfoId, long stageRecordId)
    {
        if (result)
        {
            StageInfo stageInfo = _stageInfoRes.getStage(stageInfoId);
            // Returns early when the id lookup yields no stage, tested through the type's implicit
            // bool conversion.
            if (!stageInfo)
            {
                return;
            }

            // Shows a "zhengTao" popup with no buttons and a 2 second value, then remembers
            // chapter, difficulty and stage in the static fields for the next enterState.
            PopupInfo popupInfo = PopupInfo.Create(this, "zhengTao", TextResLang.get(GameConfig.TextResGroupEnum.Popup, 11), PopupType.MANUAL_CANCEL, PopupButtonType.NONE, PopupButtonType.NONE, 2f, -1, false);
            GUIPopupStateHandler.Instance.addPopup(popupInfo);

            _chapterNameId = stageInfo.chapterNameId;
            _hardMode = stageInfo.hardMode;
            _stageId = stageInfo.stageId;

            if (GameConfig.EnableFlurry)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // Logs the start event with a single entry keyed by the record id and holding the
                // stage id.
                parameters.Add(stageRecordId.ToString(), _stageId.ToString());
                FlurryPlugin.logEvent(SceneManager.LogEventEnum.START_STAGE.ToString(), parameters);
            }

            // Only the offline path pays the stage requirement, saves, records the battle fields
            // with the record id and loads the level here.
            if (!GameConfig.OnlineMode)
            {
                Inventory.mainInstance.payStageRequirement(stageInfo);
                Inventory.mainInstance.saveGame();

                Inventory.mainInstance.battleStageInfo = stageInfo;
                Inventory.mainInstance.battleEndLevelName = "Rfo_chi_camp";
                Inventory.mainInstance.battleStageRecordId = stageRecordId;
                Inventory.mainInstance.battleStageStartWave = 0;
                Inventory.mainInstance.battleStageEndWave = 0;
                if (!GameConfig.EnableLoadingScene)
                {
                    // Loads the stage level, then adds the wave level on top of it when one is
                    // named; with a loading scene enabled both names are handed to the loading
                    // page helper instead.
                    Application.LoadLevel(stageInfo.levelName);
                    if (!string.IsNullOrEmpty(stageInfo.battleWaveName))
                    {
                        Application.LoadLevelAdditive(stageInfo.battleWaveName);
                    }
                }
                else
                {
                    GUILoadindPageEventHandler.helpLoadZhengTaoLevel(stageInfo.levelName, stageInfo.battleWaveName);
                }
            }
        }
    }

    /// <summary>
    /// Walks the progress array from its end and returns the first entry that was played at least
    /// once and whose stage matches the chapter and difficulty. For example, with played stages 101
    /// and 102 of chapter 3 in that order, 102 is returned. Returns null when nothing matches.
    /// </summary>
    public StageInfo getProgressStage(int chapterNameId, int hardMode)
    {
        for (int i = Inventory.mainInstance.stageProgressArray.Count - 1; i >= 0; i--)
        {
            StageProgress stageProgress = Inventory.mainInstance.stageProgressArray[i];
            if (stageProgress.playCount <= 0)
                continue;

            StageInfo stageInfo = _stageInfoRes.getStage(stageProgress.stageId);
            if (stageInfo == null)
                continue;

            if (stageInfo.chapterNameId != chapterNameId)
                continue;

            if (stageInfo.hardMode != hardMode)
                continue;

            return stageInfo;
        }
        return null;
    }

    /// <summary>
    /// An unknown stage id opens the given chapter at its first stage. Otherwise it either reopens
    /// that stage or, with enableNextStageId, looks for the stage that lists it as its requirement.
    /// </summary>
    private void autoSelectPreChapterStage(int chapterNameId, int hardMode, int stageId, bool enableNextStageId = false)
    {
        StageInfo stageInfo = Inventory.mainInstance.stageInfoRes.getStage(stageId);
        if (stageInfo == null)
        {
            selectChapter(chapterNameId, hardMode, 0);
        }
        else
        {
            if (!enableNextStageId)
            {
                selectChapter(stageInfo.chapterNameId, stageInfo.hardMode, stageInfo.stageId);
            }
            else
            {
                // 找下一个关卡
                for (int j = _stageInfoRes.stageInfoArray.Length - 1; j >= 0; j--)
                {
                    StageInfo nextStageInfo = _stageInfoRes.stageInfoArray[j];
                    if (nextStageInfo == null)
                        continue;
                    if (nextStageInfo.hardMode == hardMode)
                    {
                        if (nextStageInfo.reqStageId == stageInfo.stageId)
                        {
                            if (Inventory.mainInstance.isStageRequirementPass(nextStageInfo) > 0)
                                selectChapter(nextStageInfo.chapterNameId, nextStageInfo.hardMode, nextStageInfo.stageId);
                            else
                                selectChapter(stageInfo.chapterNameId, stageInfo.hardMode, stageInfo.stageId);
                            return;
                        }
                    }
                }

                //  找不到下一个关卡, 选择当前关卡
                selectChapter(stageInfo.chapterNameId, stageInfo.hardMode, stageInfo.stageId);
            }
        }
    }

    /// <summary>
    /// Same selection rules as autoSelectPreChapterStage, but the starting stage is the latest
    /// played stage of the chapter from getProgressStage rather than a stored id.
    /// </summary>
    private void autoSelectProgressChapterStage(int chapterNameId, int hardMode = 0, bool enableNextStageId = false)
    {
        StageInfo stageInfo = getProgressStage(chapterNameId, hardMode);
        if (stageInfo == null)
        {
            selectChapter(chapterNameId, hardMode, 0);
        }
        else
        {
            if (!enableNextStageId)
            {
                selectChapter(stageInfo.chapterNameId, stageInfo.hardMode, stageInfo.stageId);
            }
            else
            {
                // 找下一个关卡
                for (int j = _stageInfoRes.stageInfoArray.Length - 1; j >= 0; j--)
                {
                    StageInfo nextStageInfo = _stageInfoRes.stageInfoArray[j];
                    if (nextStageInfo == null)
                        continue;
                    if (nextStageInfo.hardMode == hardMode)
                    {
                        if (nextStageInfo.reqStageId == stageInfo.stageId)
                        {
                            if (Inventory.mainInstance.isStageRequirementPass(nextStageInfo) > 0)
                                selectChapter(nextStageInfo.chapterNameId, nextStageInfo.hardMode, nextStageInfo.stageId);
                            else
                                selectChapter(stageInfo.chapterNameId, stageInfo.hardMode, stageInfo.stageId);
                            return;
                        }
                    }
                }
                // 找不到下一个关卡, 选择当前关卡
                selectChapter(stageInfo.chapterNameId, stageInfo.hardMode, stageInfo.stageId);
            }
        }
    }

    /// <summary>
    /// Rebuilds the display list from the stage table in table order and selects the stage whose id
    /// equals stageId, or index 0 when none does; updateState then refreshes the buttons and the
    /// prize.
    /// </summary>
    private void selectChapter(int chapterNameId, int hardMode, int stageId = 0)
    {
        _displayStageInfo.Clear();

        _selectedStageInfoIndex = 0;

        foreach (var stageInfo in _stageInfoRes.stageInfoArray)
        {
            if (stageInfo == null)
                continue;

            if (stageInfo.hardMode == hardMode && stageInfo.chapterNameId == chapterNameId)
            {
                _displayStageInfo.Add(stageInfo);
                if (stageId == stageInfo.stageId)
                {
                    _selectedStageInfoIndex = _displayStageInfo.Count - 1;
                }
            }
        }
        // When no stage matches, the previous selection is kept while the list is empty.
        if(_displayStageInfo.Count > 0)
            _selectedStageInfo = _displayStageInfo[_selectedStageInfoIndex];

        updateState();
    }

    private void updateState()
    {
        // Arrows hide at the ends of the list; with a single stage both are hidden because index 0
        // is also the last index.
        _btnLeft._visible = !(_selectedStageInfoIndex == 0);
        _btnRight._visible = !(_selectedStageInfoIndex == _displayStageInfo.Count - 1);

        // A requirement result above zero counts as unlocked: it enables the start button and its
        // glow and hides the lock overlay, otherwise the reverse.
        int stageRequirementPass = Inventory.mainInstance.isStageRequirementPass(_selectedStageInfo);
        _btnStart._disabled = !(stageRequirementPass > 0);
        _btnStartGlow._visible = (stageRequirementPass > 0);

        _mapLock._visible = !(stageRequirementPass > 0);

        // Reset before rebuilding, so a stage without random rewards shows no prize item.
        _prizeItemCharSupporterInfo = null;

        if (_selectedStageInfo != null && _selectedStageInfo.rewardRandomItems.Length > 0)
        {
            _prizeItemCharSupporterInfo = new ItemCharSupporterInfo();
            // Only the first random reward is shown. An item reward takes precedence over a
            // character reward. Quantity items are created with 0 as the last argument and other
            // items with the reward's minimum quantity.
            RewardItemRec curVictoryItemRec = _selectedStageInfo.rewardRandomItems[0];
            if (curVictoryItemRec.itemInfo != null)
            {
                if (InvItemInfo.isQtyItem(curVictoryItemRec.itemInfo.itemClass))
                {
                    _prizeItemCharSupporterInfo.ItemData = InvItemData.createItemData(curVictoryItemRec.itemInfo, 1, 0);
                }
                else
                {
                    _prizeItemCharSupporterInfo.ItemData = InvItemData.createItemData(curVictoryItemRec.itemInfo, 1, curVictoryItemRec.qtyMin);
                }
            }
            else if(curVictoryItemRec.charBaseInfo != null)
            {
                // A character reward becomes a char attribute or a supporter attribute at level
                // argument 1, depending on its runtime type; any other type leaves the wrapper
                // empty.
                if (curVictoryItemRec.charBaseInfo is CharInfo)
                {
                    _prizeItemCharSupporterInfo.CharAttrib = CharAttrib.createCharAttrib((CharInfo)curVictoryItemRec.charBaseInfo, 1);
                }
                else if (curVictoryItemRec.charBaseInfo is SupporterInfo)
                {
                    _prizeItemCharSupporterInfo.SupporterAttrib = SupporterAttrib.createSupporterAttrib((SupporterInfo)curVictoryItemRec.charBaseInfo, 1);
                }
            }
        }
    }

    /// <summary>
    /// One friend-rank entry; rank, score and nickname are kept as the plugin's strings and shown
    /// as-is, while _img is filled later from _imgUrl by the download coroutine.
    /// </summary>
    public class RankInfo
    {
        public string _qid;
        public string _nickname;
        public string _rank;
        public string _score;

        public string _imgUrl;
        public Texture2D _img;
    }

    public class RankInfoComparer : IComparer<RankInfo>
    {
        public int Compare(RankInfo v1, RankInfo v2)
        {
            // int.Parse throws when a rank string is not a plain integer, which would abort the
            // sort in onGetGameFriendRank.
            int rank1 = int.Parse(v1._rank);
            int rank2 = int.Parse(v2._rank);

            // Orders by ascending rank number, so for example ranks 1, 3, 2 become 1, 2, 3.
            return rank1 - rank2;
        }
    }

    /// <summary>
    /// Replaces the whole list on each callback. An empty result leaves the rank strip in whatever
    /// visibility it had, so it stays hidden after a fresh enterState.
    /// </summary>
    private void onGetGameFriendRank(string param)
    {
        _rankInfoList.Clear();

        List<GameCenter360FriendRank> friendRankList = new List<GameCenter360FriendRank>();
        Unity360GameCenterPluginMsgManager.parseGetGameFriendRankJson(param, friendRankList);
        if (friendRankList.Count > 0)
        {
            _zhengTaoStage360RankGroup._visible = true;
            foreach (GameCenter360FriendRank rank in friendRankList)
            {
                RankInfo rankInfo = new RankInfo();
                rankInfo._qid = rank.qid;
                rankInfo._nickname = rank.nick;
                rankInfo._rank = rank.rank;
                rankInfo._score = rank.score;
                rankInfo._imgUrl = rank.avatar;

                _rankInfoList.Add(rankInfo);
            }

            // Sorted before the download flag is raised, so cells appear in rank order while
            // avatars arrive.
            _rankInfoList.Sort(new RankInfoComparer());

            // Update picks this flag up on the next frame and starts the download coroutine there.
            _loadImg = true;
        }
    }

    /// <summary>
    /// Starts at most one coroutine per raised flag; a second callback starts another coroutine
    /// alongside any unfinished one.
    /// </summary>
    void Update()
    {
        if (_loadImg)
        {
            _loadImg = false;
            StartCoroutine(loadImgTexture());
        }
    }

    IEnumerator loadImgTexture()
    {
        // A copy: a later callback rebuilds the list while these downloads are pending.
        foreach (RankInfo info in _rankInfoList.ToArray())
        {
            // Downloads run one after another, each waiting for the previous request; a failed
            // download leaves _img null, so the default texture keeps showing for that entry.
            WWW www = new WWW(info._imgUrl);
            yield return www;
            if (www.error == null)
            {
                info._img = www.texture;
            }
        }
    }

}
