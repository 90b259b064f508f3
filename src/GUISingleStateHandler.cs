/// <summary>
/// A handler of which there is one at a time, reached through Instance.
/// </summary>
public class GUISingleStateHandler<T> : GUIStateHandler where T : GUISingleStateHandler<T>
{
	static T _instance;

	public static T Instance
	{
		get { return _instance; }
	}

	protected virtual void Awake()
	{
		_instance = (T)this;
	}

	/// <summary>A level unloading leaves its current state, as a state change would.</summary>
	protected virtual void OnDestroy()
	{
		if (_curStateHandler != null)
		{
			_curStateHandler.leaveState();
		}
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
