/*
 * Runs the GUI's first-time tutorial lessons, one at a time, from a single instance registered in
 * Awake. Each frame Update checks that the main or end-stage screen is up and that nothing blocks
 * a lesson, then hands startTutorMode the first unfinished lesson in a fixed order. startTutorMode
 * checks that lesson's preconditions, attaches the lesson's state handler to this GameObject,
 * records the flag and freezes every GUI group except "Tutor". A refused start blocks new attempts
 * for 60 s. finishedTutorMode marks a lesson done in the inventory, sends or saves it, and by
 * default calls endTutorMode to drop the handler and unfreeze.
 */
using UnityEngine;

public class GUITutorStateHandler : GUIStateHandler
{
    /// <summary>
    /// Lesson identifiers used by this handler. Completion is not stored under these numbers:
    /// tutorFlagToTutorLesson maps each one to an Inventory.TutorLesson, whose int indexes
    /// Inventory.mainInstance.tutorFlags.
    /// </summary>
    public enum TutorFlag
    {
        NONE = 0,
        GUI_START_BATTLE_1 = 16,
        GUI_UP_LEVEL_1 = 17,
        GUI_START_BATTLE_2 = 18,
        GUI_UP_LEVEL_2 = 19,
        GUI_BU_ZHENG = 20,
        GUI_COMPOUND = 21,
        UNLOCK_SUVIVAL = 22,
        UNLOCK_PVP = 23,
        UNLOCK_MIBAO = 24,
        UNLOCK_WORLDBOSS = 25,
        GUI_UP_LEVEL_3 = 26,
    }

    private static GUITutorStateHandler _instance;

    /// <summary>
    /// Lesson now running; NONE means no lesson, which is all inTutorMode tests.
    /// </summary>
    private TutorFlag _curTutorFlag = TutorFlag.NONE;

    /// <summary>
    /// Set at the start of every startTutorMode call and cleared only on its success path, so it
    /// stays true after an early return.
    /// </summary>
    private bool _failTutor = false;
    /// <summary>
    /// Time.realtimeSinceStartup of the last start attempt, so Time.timeScale does not stretch the
    /// 60 s back-off.
    /// </summary>
    private float _failTutorTime = 0;
    /// <summary>
    /// When false, Update starts no lesson and does not re-freeze the GUI.
    /// </summary>
    private bool _enableTutor = true;

    public static GUITutorStateHandler Instance
    {
        get
        {
            return _instance;
        }
    }

	// Use this for initialization
	void Awake ()
    {
        if (_instance != null)
        {
            // The whole duplicate GameObject is destroyed, not just this component, and the first
            // instance stays registered.
            GameObject.Destroy(gameObject);
            return;
        }

        _instance = this;
	}

    void OnDestroy()
    {
        // Only the registered instance clears the field, so destroying a duplicate leaves the
        // original reachable.
        if (_instance == this)
        {
            _instance = null;
        }
    }
	
	void Update ()
    {
        // Example: a start refused at 100 s holds back new attempts until just after 160 s, when
        // the flag drops and the chain is tried again.
        if (_failTutor && _failTutorTime + 60 < Time.realtimeSinceStartup)
        {
            _failTutor = false;
        }

        // && binds tighter than ||, so the middle clause skips only when neither the main nor the
        // end-stage handler has a current state. The method also skips while a previous start was
        // refused (for 60 s), tutoring is off, the GUI is frozen, or a popup is open.
        if (_failTutor || !_enableTutor || GUIMain.Instance._freezeGUI || (GUIMainEventHandler.Instance == null || GUIMainEventHandler.Instance.CurStateHandler == null) && (GUIEndStageEventHandler.Instance == null || GUIEndStageEventHandler.Instance.CurStateHandler == null) || (GUIPopupStateHandler.Instance != null && GUIPopupStateHandler.Instance.hasPopup()))
        {
            return;
        }

        // Update starts no new lesson while one is active. When it does reach this point the flag
        // is NONE, so only the finished checks below can block a lesson.
        if (!inTutorMode())
        {
            if (GUIMainEventHandler.Instance != null)
            {
                // GUIMain Tutor
                if (_curTutorFlag != TutorFlag.GUI_START_BATTLE_1 && !isTutorFinished(TutorFlag.GUI_START_BATTLE_1))
                {
                    startTutorMode(TutorFlag.GUI_START_BATTLE_1);
                }
                else if (_curTutorFlag != TutorFlag.GUI_START_BATTLE_2 && !isTutorFinished(TutorFlag.GUI_START_BATTLE_2))
                {
                    startTutorMode(TutorFlag.GUI_START_BATTLE_2);
                }
                else if (_curTutorFlag != TutorFlag.GUI_BU_ZHENG && !isTutorFinished(TutorFlag.GUI_BU_ZHENG))
                {
                    startTutorMode(TutorFlag.GUI_BU_ZHENG);
                }
                else if (_curTutorFlag != TutorFlag.GUI_COMPOUND && !isTutorFinished(TutorFlag.GUI_COMPOUND))
                {
                    startTutorMode(TutorFlag.GUI_COMPOUND);
                }

                // PVP Tutor, unless a lesson above has just started
                if (!inTutorMode() && _curTutorFlag != TutorFlag.UNLOCK_PVP && !isTutorFinished(TutorFlag.UNLOCK_PVP))
                {
                    startTutorMode(TutorFlag.UNLOCK_PVP);
                }
                // WorldBoss Tutor
                else if (!inTutorMode() && _curTutorFlag != TutorFlag.UNLOCK_WORLDBOSS && !isTutorFinished(TutorFlag.UNLOCK_WORLDBOSS))
                {
                    startTutorMode(TutorFlag.UNLOCK_WORLDBOSS);
                }
            }
            else if (GUIEndStageEventHandler.Instance != null)
            {
                // GUIEndStage Level Up Tutor
                if (_curTutorFlag != TutorFlag.GUI_UP_LEVEL_1 && !isTutorFinished(TutorFlag.GUI_UP_LEVEL_1) && GUIEndStageEventHandler.Instance != null && GUIEndStageEventHandler.Instance.CurStateHandler is GUIEndStageStateHandler)
                {
                    startTutorMode(TutorFlag.GUI_UP_LEVEL_1);
                }
                else if (_curTutorFlag != TutorFlag.GUI_UP_LEVEL_2 && !isTutorFinished(TutorFlag.GUI_UP_LEVEL_2) && GUIEndStageEventHandler.Instance != null && GUIEndStageEventHandler.Instance.CurStateHandler is GUIEndStageStateHandler)
                {
                    startTutorMode(TutorFlag.GUI_UP_LEVEL_2);
                }
            }
        }

        // Restores the freeze if other code cleared it while a lesson is still recorded. The
        // "Tutor" group is marked non-freezable first so the lesson's own components keep drawing.
        if (_curTutorFlag != TutorFlag.NONE && !GUIMain.Instance._freezeGUI)
        {
            GUIMain.Instance.setNonFreezableComponentGroup("Tutor");
            GUIMain.Instance.setFreezeGUI(true);
        }
	}

    // 已經引導過？
    public bool isTutorFinished(TutorFlag tutorFlag)
    {
        // The flag goes through tutorFlagToTutorLesson, so NONE or an unmapped flag reads the
        // GUI_START_BATTLE_1 entry.
        return Inventory.mainInstance.tutorFlags[(int)(tutorFlagToTutorLesson(tutorFlag))];
    }

    /**
    * Override
    */
    public override void init()
    {
    }

    /**
    * Override
    */
    public override string getName()
    {
        return "Tutor";
    }


    /**
   * Override
   */
    public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        string groupName = componentGroup._groupName;
        string componentName = component._name;
        Rect rect = component._rect;

        if (groupName == "tutorBg")
        {
            if (componentName == "bg")
            {
                // The full-screen backdrop must ignore the enclosing group's clipping and offset
                // and the GUI scaling matrix. The code closes the group, draws in raw screen
                // pixels, then restores the matrix and reopens the same rect so the caller's
                // BeginGroup/EndGroup pairing stays balanced.
                GUI.EndGroup();
                Matrix4x4 cachedMatrix = GUI.matrix;
                GUI.matrix = Matrix4x4.identity;
                Rect screenRect = rect;
                screenRect.x = screenRect.y = 0;
                screenRect.width = Screen.width;
                screenRect.height = Screen.height;
                // Only the first texture in the component's list is used; the list must not be
                // empty.
                GUI.DrawTexture(screenRect, component._texture2DList[0]);
                GUI.matrix = cachedMatrix;
                GUI.BeginGroup(rect);
                return true;
            }
        }
        else if (groupName == "tutorTips")
        {
            if (componentName == "drawTool")
            {
                // The tips group's drawTool component goes through the base class drawing.
                base.onDummyDrawComponent(componentGroup, listItemIndex, component);
                return true;
            }
        }
        return false;
    }

    // 開始引導
    public void startTutorMode(TutorFlag tutorFlag)
    {
        // The failure mark is set first, so any return before the success path below leaves it set
        // and makes Update wait 60 s. The default branch for an unhandled flag does the same.
        _failTutorTime = Time.realtimeSinceStartup;
        _failTutor = true;

        GUIStateHandler tutorStateHandler = null;

        switch (tutorFlag)
        {
            // GUIMain Tutor
            case TutorFlag.GUI_START_BATTLE_1:
                if (GUIMainEventHandler.Instance == null)
                {
                    return;
                }
                // If the main screen is not showing GUIMainStateHandler, it is switched to one
                // attached here before the lesson handler takes over this handler's own state.
                if (!(GUIMainEventHandler.Instance.CurStateHandler is GUIMainStateHandler))
                {
                    tutorStateHandler = attachComponentTo<GUIMainStateHandler>(gameObject);
                    GUIMainEventHandler.Instance.updateState(tutorStateHandler);
                }
                tutorStateHandler = attachComponentTo<GUITutorStartBattleStateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.GUI_START_BATTLE_2:
                if (GUIMainEventHandler.Instance == null)
                {
                    return;
                }
                tutorStateHandler = attachComponentTo<GUITutorStartBattle2StateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.GUI_UP_LEVEL_1:
                if (GUIEndStageEventHandler.Instance == null)
                {
                    return;
                }
                // The up-level lessons first force the end-stage screen into
                // GUIEndStageStateHandler, in the same way as the first start-battle lesson does
                // for the main screen.
                if (!(GUIEndStageEventHandler.Instance.CurStateHandler is GUIEndStageStateHandler))
                {
                    tutorStateHandler = attachComponentTo<GUIEndStageStateHandler>(gameObject);
                    GUIEndStageEventHandler.Instance.updateState(tutorStateHandler);
                }
                tutorStateHandler = attachComponentTo<GUITutorUpLevel1StateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.GUI_UP_LEVEL_2:
                if (GUIEndStageEventHandler.Instance == null)
                {
                    return;
                }
                // Stage 402 must have a progress record with at least one play, or the lesson is
                // refused.
                StageProgress stageProcess = Inventory.mainInstance.getStageProcess(402);
                if (stageProcess == null || stageProcess.playCount <= 0)
                {
                    return;
                }
                if (!(GUIEndStageEventHandler.Instance.CurStateHandler is GUIEndStageStateHandler))
                {
                    tutorStateHandler = attachComponentTo<GUIEndStageStateHandler>(gameObject);
                    GUIEndStageEventHandler.Instance.updateState(tutorStateHandler);
                }
                tutorStateHandler = attachComponentTo<GUITutorUpLevel2StateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.GUI_COMPOUND:
                if (GUIMainEventHandler.Instance == null)
                {
                    return;
                }
                bool enoughSoul = false;
                // At least one inventory entry of MATERIAL_ITEM_ID must hold 10 or more. Example:
                // a quantity of 9 refuses the lesson until the next retry.
                foreach (InvItemData itemData in Inventory.mainInstance.invItemDataArray)
                {
                    if (itemData.itemInfo.itemId == GUITutorCompoundStateHandler.MATERIAL_ITEM_ID && itemData.qty >= 10)
                    {
                        enoughSoul = true;
                        break;
                    }
                }
                if (!enoughSoul)
                {
                    return;
                }
                tutorStateHandler = attachComponentTo<GUITutorCompoundStateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.GUI_BU_ZHENG:
                if (GUIMainEventHandler.Instance == null)
                {
                    return;
                }
                StageProgress stageProcess2 = Inventory.mainInstance.getStageProcess(402);
                if (stageProcess2 == null || stageProcess2.playCount <= 0)
                {
                    return;
                }
                bool hasSlot = false;
                // Needs a character with charInfoId 1004 that is not in the battle team. Only its
                // existence is checked here.
                foreach (CharAttrib charAttrib in Inventory.mainInstance.charAttribArray)
                {
                    if (charAttrib.charInfo.charInfoId == 1004 && !Inventory.mainInstance.isBattleCharUniqueId(charAttrib.charUniqueId))
                    {
                        hasSlot = true;
                        break;
                    }
                }
                if (!hasSlot)
                {
                    return;
                }
                tutorStateHandler = attachComponentTo<GUITutorBuZhengStateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.UNLOCK_PVP:
                if (GUIMainEventHandler.Instance == null)
                {
                    return;
                }
                // Index 10 of bitFlagArray must be nonzero. The screen must also be
                // GUIMainStateHandler or GUIDayQuestStateHandler; this lesson does not switch the
                // screen.
                if (Inventory.mainInstance.bitFlagArray[10] == 0)
                {
                    return;
                }
                if (!(GUIMainEventHandler.Instance.CurStateHandler is GUIMainStateHandler) && !(GUIMainEventHandler.Instance.CurStateHandler is GUIDayQuestStateHandler))
                {
                    return;
                }
                tutorStateHandler = attachComponentTo<GUITutorUnlockPvpStateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;

            case TutorFlag.UNLOCK_WORLDBOSS:
                if (GUIMainEventHandler.Instance == null)
                {
                    return;
                }
                // Same gate as PVP, but on index 11 of bitFlagArray.
                if (Inventory.mainInstance.bitFlagArray[11] == 0)
                {
                    return;
                }
                if (!(GUIMainEventHandler.Instance.CurStateHandler is GUIMainStateHandler) && !(GUIMainEventHandler.Instance.CurStateHandler is GUIDayQuestStateHandler))
                {
                    return;
                }
                tutorStateHandler = attachComponentTo<GUITutorUnlockWorldBossStateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;
            case TutorFlag.GUI_UP_LEVEL_3:
                if (GUIEndStageEventHandler.Instance == null)
                {
                    return;
                }
                // Same checks as GUI_UP_LEVEL_2, but stage 403 must have been played.
                StageProgress stageProcess3 = Inventory.mainInstance.getStageProcess(403);
                if (stageProcess3 == null || stageProcess3.playCount <= 0)
                {
                    return;
                }
                if (!(GUIEndStageEventHandler.Instance.CurStateHandler is GUIEndStageStateHandler))
                {
                    tutorStateHandler = attachComponentTo<GUIEndStageStateHandler>(gameObject);
                    GUIEndStageEventHandler.Instance.updateState(tutorStateHandler);
                }
                tutorStateHandler = attachComponentTo<GUITutorUpLevel3StateHandler>(gameObject);
                updateState(tutorStateHandler);
                break;
            default:
                Debug.Log("unhandle tutor flag: " + tutorFlag);
                return;
        }

        // Reached only after a lesson handler was installed. This clears the back-off, records the
        // lesson and freezes everything except the "Tutor" group.
        _failTutor = false;
        _curTutorFlag = tutorFlag;
        GUIMain.Instance.setNonFreezableComponentGroup("Tutor");
        GUIMain.Instance.setFreezeGUI(true);
    }

    public Inventory.TutorLesson tutorFlagToTutorLesson(TutorFlag tutorFlag)
    {
        switch (tutorFlag)
        {
            // GUIMain Tutor
            case TutorFlag.GUI_START_BATTLE_1:
                return Inventory.TutorLesson.GUI_START_BATTLE_1;

            case TutorFlag.GUI_UP_LEVEL_1:
                return Inventory.TutorLesson.GUI_UP_LEVEL_1;

            case TutorFlag.GUI_START_BATTLE_2:
                return Inventory.TutorLesson.GUI_START_BATTLE_2;

            case TutorFlag.GUI_UP_LEVEL_2:
                return Inventory.TutorLesson.GUI_UP_LEVEL_2;

            case TutorFlag.GUI_COMPOUND:
                return Inventory.TutorLesson.GUI_COMPOUND;

            case TutorFlag.GUI_BU_ZHENG:
                return Inventory.TutorLesson.GUI_BU_ZHENG;

            case TutorFlag.UNLOCK_PVP:
                return Inventory.TutorLesson.UNLOCK_PVP;

            case TutorFlag.UNLOCK_MIBAO:
                return Inventory.TutorLesson.UNLOCK_MIBAO;

            case TutorFlag.UNLOCK_WORLDBOSS:
                return Inventory.TutorLesson.UNLOCK_WORLDBOSS;

            case TutorFlag.GUI_UP_LEVEL_3:
                return Inventory.TutorLesson.GUI_UP_LEVEL_3;

            // An unmapped flag falls back to GUI_START_BATTLE_1 instead of failing. Callers
            // passing NONE therefore read or write that lesson's slot.
            default:
                Debug.Log("unhandle finishedTutorMode: " + tutorFlag);
                return Inventory.TutorLesson.GUI_START_BATTLE_1;
        }
    }

    // endTutor 是否要關閉引導模式
    public void finishedTutorMode(TutorFlag tutorFlag, bool endTutor = true)
    {
        Inventory.TutorLesson tutorLesson = tutorFlagToTutorLesson(tutorFlag);
        // The local flag is set before any network or save step, so isTutorFinished reports true
        // straight away whatever happens to the command.
        Inventory.mainInstance.tutorFlags[(int)tutorLesson] = true;

        // Online, the server is told through GameSetTutorFlagCmd. Offline, the whole game is saved
        // locally instead.
        if (GameConfig.OnlineMode)
        {
            GameSetTutorFlagCmd cmd = new GameSetTutorFlagCmd();
            cmd._tutorLesson = tutorLesson;
            GameConnectionEvent.Instance.excuteCmd(cmd);
        }
        else
        {
            Inventory.mainInstance.saveGame();
        }

        // With endTutor false, the current lesson, its handler and the GUI freeze all stay in
        // place, and Update starts nothing new.
        if (endTutor)
        {
            endTutorMode();
        }
    }

    public void endTutorMode()
    {
        // Clearing the flag first lets Update pick the next unfinished lesson on a following
        // frame.
        _curTutorFlag = TutorFlag.NONE;

        if (_curStateHandler != null)
        {
            // The lesson handler gets leaveState before the reference is dropped.
            _curStateHandler.leaveState();
            _curStateHandler = null;
        }

        // Writes the freeze field directly instead of calling setFreezeGUI.
        GUIMain.Instance._freezeGUI = false;
    }

    public bool inTutorMode()
    {
        // Same as _curTutorFlag != TutorFlag.NONE.
        return (_curTutorFlag == TutorFlag.NONE) ? false : true;
    }
}
