using UnityEngine;

/// <summary>
/// The connection to the game server: sends commands and raises the events of their answers.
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
	}
}
