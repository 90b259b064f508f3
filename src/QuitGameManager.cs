using UnityEngine;

/// <summary>
/// Leaves the game: the scripts that need to hear it (IQuitGameNotice) first, then the application.
/// </summary>
public class QuitGameManager
{
	public static void quit()
	{
		foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
		{
			IQuitGameNotice notice = behaviour as IQuitGameNotice;
			if (notice != null)
			{
				notice.onPrepareApplicationQuit();
			}
		}
		Application.Quit();
	}
}
