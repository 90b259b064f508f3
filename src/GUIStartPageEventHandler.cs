using UnityEngine;

/// <summary>
/// The start page level: the logo while the game data loads, then the start page; its states
/// (login, registration, ...) take over from there.
/// </summary>
public class GUIStartPageEventHandler : GUISingleStateHandler<GUIStartPageEventHandler>
{
	public Texture2D _blackTexture;

	protected override void Awake()
	{
		base.Awake();
		_blackTexture = new Texture2D(Screen.width, Screen.height);
		_blackTexture.name = "black";
	}

	void Start()
	{
		GUIMain.Instance._sceneHandler = this;
		GUIZenvaliaLogoStateHandler logo = attachComponentTo<GUIZenvaliaLogoStateHandler>(gameObject);
		updateState(logo);
		if (Inventory.mainInstance == null)
		{
			StartCoroutine(OfflineManager.Instance.ResourceLoader.loadGameData(logo.setLoadingProgress));
		}
	}

	/// <summary>The start page follows the logo once the data has loaded.</summary>
	void Update()
	{
		GUIZenvaliaLogoStateHandler logo = _curStateHandler as GUIZenvaliaLogoStateHandler;
		if (logo != null && logo.IsFinishedDisplayLogo && Inventory.mainInstance != null)
		{
			GUIMain.Instance._dummyTexture = null;
			updateState(attachComponentTo<GUIStartPageStateHandler>(gameObject));
		}
	}
}
