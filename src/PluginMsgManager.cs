using UnityEngine;

/// <summary>
/// Base of the receivers of SDK callbacks, like UnicomVACPluginMsgManager: it renames its GameObject
/// to the class name so the Java side can address it by that name, and keeps one instance across
/// scene loads; a later duplicate destroys its own GameObject.
/// </summary>
public class PluginMsgManager<T> : MonoBehaviour where T : PluginMsgManager<T>
{
	private static T instance = null;

	private void Awake()
	{
		if (instance == null)
		{
			instance = (T)this;
			DontDestroyOnLoad(this);
		}
		else
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		gameObject.name = this.GetType().ToString();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
