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

	protected virtual void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
