using UnityEngine;

/// <summary>
/// The connection to the game server (stubs/GameServer.cs): sends commands and raises the events of
/// their answers; an entered login sets the lessons the server kept and loads the camp level.
/// </summary>
public class GameConnectionEvent : MonoBehaviour
{
	public delegate void OnStartStageDelegate(bool result, int stageInfoId, long stageRecordId);

	public event OnStartStageDelegate startStageEvent;

	static GameConnectionEvent _instance;

	public static GameConnectionEvent Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void excuteCmd(GameConnectionCmd cmd)
	{
		Debug.Log("send " + cmd.GetType().Name);
		if (cmd is GameConnectionLoginCmd)
		{
			GameServer.login(((GameConnectionLoginCmd)cmd)._bypassId, loginEntered);
		}
		else if (cmd is GameSetTutorFlagCmd)
		{
			GameServer.setTutorFlag(((GameSetTutorFlagCmd)cmd)._tutorLesson.ToString());
		}
		else if (cmd is GameStartStageCmd)
		{
			GameStartStageCmd startStageCmd = (GameStartStageCmd)cmd;
			GameServer.startStage(startStageCmd._stageInfoId, startStageCmd._backingPlayerId, startStageResult);
		}
	}

	/// <summary>The player's finished lessons are the ones the server kept.</summary>
	void loginEntered(string[] tutorLessons)
	{
		for (int i = 0; i < Inventory.mainInstance.tutorFlags.Length; i++)
		{
			Inventory.mainInstance.tutorFlags[i] = System.Array.IndexOf(tutorLessons, ((Inventory.TutorLesson)i).ToString()) >= 0;
		}
		if (GameConfig.EnableLoadingScene)
		{
			GUILoadindPageEventHandler.helpLoadCampLevel(GameStart.CAMP_LEVEL);
		}
		else
		{
			Application.LoadLevel(GameStart.CAMP_LEVEL);
		}
	}

	void startStageResult(bool result, int stageInfoId, long stageRecordId)
	{
		if (startStageEvent != null)
		{
			startStageEvent(result, stageInfoId, stageRecordId);
		}
	}
}
