using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The camp level: its screens, the panels drawn under all of them, the music and the fonts.
/// </summary>
public class GUIMainEventHandler : GUISingleStateHandler<GUIMainEventHandler>
{
	static string _defaultState;
	Dictionary<string, GuiTextureFont> _fonts = new Dictionary<string, GuiTextureFont>();

	/// <summary>The screen the camp opens with next time it loads ("chargeGoldcoin": the shop's gold page).</summary>
	public static void DefaultState(string state)
	{
		_defaultState = state;
	}

	void Start()
	{
		GUIMain.Instance._sceneHandler = this;
		GUIMain.Instance._panels.Add(attachComponentTo<GUICharEnergyInfoHandler>(gameObject));
		attachComponentTo<GUIUpgradeTipsHandler>(gameObject);
		playMusic(GameConfig.EnableBackgroundMusic);
		if (_defaultState == "chargeGoldcoin")
		{
			EnterStateStringParam param = new EnterStateStringParam();
			param._stringParam = _defaultState;
			updateState(attachComponentTo<GUIShangChengStateHandler>(gameObject), param);
		}
		else
		{
			updateState(attachComponentTo<GUIMainStateHandler>(gameObject));
		}
		_defaultState = null;
	}

	/// <summary>Starts or stops the camp's background music.</summary>
	public void playMusic(bool play)
	{
		AudioSource source = GetComponent<AudioSource>();
		if (source == null)
		{
			source = gameObject.AddComponent<AudioSource>();
		}
		source.mute = !play;
	}

	public GuiTextureFont getGUITextureFont(string name)
	{
		if (!_fonts.ContainsKey(name))
		{
			_fonts[name] = new GuiTextureFont(name, 16, 26);
		}
		return _fonts[name];
	}
}
