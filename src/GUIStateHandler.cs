using UnityEngine;

/// <summary>
/// One screen or overlay: it names its layout (getName), draws what it wants of it and hears its
/// buttons. A handler can also host a current sub state (the scene's event handlers, the tutor).
/// </summary>
public class GUIStateHandler : MonoBehaviour
{
	public class EnterStateParam
	{
	}

	public class EnterStateStringParam : EnterStateParam
	{
		public string _stringParam;
	}

	public class EnterStateChapterParam : EnterStateParam
	{
		public int _chapterNameId;
		public int _hardMode;
	}

	protected GUIStateHandler _curStateHandler;

	public GUIStateHandler CurStateHandler
	{
		get { return _curStateHandler; }
	}

	public virtual void init()
	{
	}

	public virtual string getName()
	{
		return GetType().Name;
	}

	public virtual void enterState(EnterStateParam param)
	{
	}

	public virtual void leaveState()
	{
	}

	public virtual bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		return false;
	}

	public virtual bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		return false;
	}

	/// <summary>The handler of that type on the object, added and initialised the first time.</summary>
	public static T attachComponentTo<T>(GameObject gameObject) where T : GUIStateHandler
	{
		T handler = gameObject.GetComponent<T>();
		if (handler == null)
		{
			handler = gameObject.AddComponent<T>();
			handler.init();
		}
		return handler;
	}

	/// <summary>Leaves the current sub state and enters the new one.</summary>
	public void updateState(GUIStateHandler stateHandler, EnterStateParam param = null)
	{
		if (_curStateHandler != null)
		{
			_curStateHandler.leaveState();
		}
		_curStateHandler = stateHandler;
		if (stateHandler != null)
		{
			stateHandler.enterState(param);
		}
	}
}
