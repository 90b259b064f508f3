/*
 * Runs the start page's login screen. It draws the username, password and nickname fields, turns
 * button presses into requests on the LoginDialog singleton, and handles the OK, fail and cancel
 * events that LoginDialogMsgHandler raises. Each request method stores a LoginType in _loginType
 * before it calls LoginDialog; loginFail later reads that value to choose between the nickname
 * form, another state or a popup. Confirming the nickname form calls the same request method again
 * with autoCreateAccount true. Start and OnDestroy pair one set of event subscriptions, and
 * enterState and leaveState pair another, so handlers don't pile up.
 */
using System;
using System.IO;
using UnityEngine;

public class GUILoginStateHandler : GUIStateHandler, PopupHandler
{
	/// <summary>
	/// Filled from LoginDialog by restoreAccount and edited through the text fields drawn in
	/// onDummyDrawComponent. login copies it back into LoginDialog.
	/// </summary>
	public string _username = string.Empty;
	public string _password = string.Empty;
	/// <summary>
	/// Flipped by the radSavePassword button and handed to LoginDialog only when login runs.
	/// </summary>
	public bool _savePassword = true;
	/// <summary>
	/// Edited in onDummyDrawComponent (at most 10 characters) and rewritten by Update's character
	/// filter before any request sends it.
	/// </summary>
	public string _nickname = string.Empty;
	/// <summary>
	/// The last nickname Update has already filtered. While it equals _nickname, the filter loop is
	/// skipped, so the loop runs only on the frame after an edit.
	/// </summary>
	private string _nickNameCheckedAvailable = string.Empty;
	private string _360AuthorCode = string.Empty;
	/// <summary>
	/// Taken from the second field of a failed reply in loginFail and sent again when the nickname
	/// form is confirmed for LOGIN_360_ACCOUNT.
	/// </summary>
	private string _360Token = string.Empty;
	/// <summary>
	/// Sent by login360 only when it creates an account; otherwise "-" goes in its place.
	/// </summary>
	private string _registerKeycode = string.Empty;
	
	// GUI state
	private GUIMain.GUIComponentGroup _loginGroup;
	private GUIMain.GUIComponentGroup _loginSetNickNameGroup;
	private string _msg;
	
	/// <summary>
	/// The flow that sent the last request. loginFail and the nickname buttons branch on it, so
	/// each request method must set it before calling LoginDialog.
	/// </summary>
	private LoginType _loginType;
	/// <summary>
	/// Set in loginFail from the second field of the reply, then used by loginZalrovikBypass and
	/// loginBypass.
	/// </summary>
	private int _bypassId;

	private string MASK_PASSWORD = "********************"; // 20
	/// <summary>
	/// When true, the password is drawn as plain text. REGISTER_OK sets it, ShowPassword can set
	/// it, and leaveState clears it.
	/// </summary>
	private bool _showPassword = false;
	
	public enum LoginType
	{
		USERNAME_PASSWORD,
		LOGIN_DEVICE_ID,
		LOGIN_91_ACCOUNT,
		LOGIN_360_ACCOUNT,
		LOGIN_ZALROVIK_ACCOUNT,
		REGISTER_QUICK,
		LOGIN_BYPASS,
	};

	public GUILoginStateHandler()
	{
	}

	void Start()
	{
		// Offline mode subscribes to nothing, which matches OnDestroy. Login results reach this
		// handler only through these events, never as return values.
		if (GameConfig.OnlineMode)
		{
			if (GameConfig.DebugMode)
			{
				_username = "test0001";
				_password = "123456";
			}
			restoreAccount();
			LoginDialogMsgHandler.loginOkEvent += new LoginDialogMsgHandler.OnLoginOKDelegate(loginOk);
			LoginDialogMsgHandler.loginFailEvent += new LoginDialogMsgHandler.OnLoginFailDelegate(loginFail);
			LoginDialogMsgHandler.loginCancelEvent += new LoginDialogMsgHandler.OnLoginCancelDelegate(loginCancel);
		}
	}
	
	void OnDestroy()
	{
		if (GameConfig.OnlineMode)
		{
			// A new delegate over the same method and target compares equal, so each -= removes
			// the handler added in Start.
			LoginDialogMsgHandler.loginOkEvent -= new LoginDialogMsgHandler.OnLoginOKDelegate(loginOk);
			LoginDialogMsgHandler.loginFailEvent -= new LoginDialogMsgHandler.OnLoginFailDelegate(loginFail);
			LoginDialogMsgHandler.loginCancelEvent -= new LoginDialogMsgHandler.OnLoginCancelDelegate(loginCancel);
		}
	}
	
	void Update()
	{
		// Each character is kept if it is an ASCII letter or digit or GameLangTranslator.available
		// accepts it. Otherwise it is swapped for GameLangTranslator.translate's result, or
		// dropped when that result is char 0. For example, if translate gave 0 for '#', "Ab#1"
		// would become "Ab1".
		if (_nickNameCheckedAvailable != _nickname)
		{
			string nick = string.Empty;
			for (int i = 0; i < _nickname.Length; i++)
			{
				char c = _nickname[i];
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || GameLangTranslator.available(c, true))
				{
					nick += c;
				}
				else
				{
					char translated = GameLangTranslator.translate(c);
					if (translated != (char)0)
					{
						nick += translated;
					}
				}
			}
			EditorLog(_nickname + " =>> " + nick);
			_nickname = nick;
			// Recording the filtered result makes both fields equal, so the next frame skips the
			// loop until the text field changes _nickname again.
			_nickNameCheckedAvailable = nick;
		}
	}

	/// <summary>
	/// Copies the saved credentials from LoginDialog into the fields and replaces whatever was
	/// typed. It runs from Start and again on every enterState.
	/// </summary>
	void restoreAccount()
	{
		LoginDialog.instance().restoreAccount();
		_username = LoginDialog.instance().username;
		_password = LoginDialog.instance().password;
	}

	void login()
	{
		// Online, the request goes through LoginDialog and the answer arrives later through
		// loginOk or loginFail. btnLogin's return value is ignored here.
		if (GameConfig.OnlineMode)
		{
			LoginDialog.instance().username = _username;
			LoginDialog.instance().password = _password;
			LoginDialog.instance().savePassword = _savePassword;
			_loginType = LoginType.USERNAME_PASSWORD;
			
			if (LoginDialog.instance().btnLogin())
			{
			}
		}
		else
		{
			// loging sucessfully
			if (GameConfig.EnableLoadingScene)
			{
				GUILoadindPageEventHandler.helpLoadCampLevel("Rfo_chi_camp");
			}
			else
			{
				Application.LoadLevel("Rfo_chi_camp");
			}
		}
	}

	void register()
	{
		// transit state
		GUIStartPageEventHandler eventHandler = GetComponent<GUIStartPageEventHandler>();
		// The switch to the register state happens only when this object also carries a
		// GUIStartPageEventHandler. Without one, the button does nothing.
		if (eventHandler != null)
		{
			GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIRegisterStateHandler>(gameObject);
			eventHandler.updateState(stateHandler);
		}
	}
	
	void forgotPassword()
	{
	}

	void loginOk(int bypassId)
	{
		_msg = "Login OK";
		EditorLog(_msg);

		// The bypass id from the event goes into GameConnectionLoginCmd, and GameConnectionEvent
		// runs that command for the next connection step.
		GameConnectionLoginCmd cmd = new GameConnectionLoginCmd();
		cmd._bypassId = bypassId;
		GameConnectionEvent.Instance.excuteCmd(cmd);
	}

	void loginFail(string param)
	{
		// Removes the auto-dismiss "login" popup the request methods show, so it doesn't stay up
		// next to the result.
		GUIPopupStateHandler.Instance.removePopup("login");

		// The reply has the form "CODE;extra". Only the code is kept in param, and splits[1] is
		// read below. For example, "ACCOUNT_NOT_EXIST;abc" after a LOGIN_360_ACCOUNT request shows
		// the nickname form and sets _360Token to "abc".
		string[] splits = param.Split( ";"[0] );
		if (splits.Length >= 1)
		{
			param = splits[0];
		}

		// GAMEACCOUNT_NOT_EXIST forces the bypass flow whatever was requested, so that code always
		// reaches the nickname form and returns.
		if (param == "GAMEACCOUNT_NOT_EXIST")
		{
			_loginType = LoginType.LOGIN_BYPASS;
		}
		if (param == "ACCOUNT_NOT_EXIST" || param == "GAMEACCOUNT_NOT_EXIST")
		{
			if (_loginType == LoginType.LOGIN_ZALROVIK_ACCOUNT || _loginType == LoginType.LOGIN_BYPASS)
			{
				// Zalrovik and bypass logins re-enter the login state before the nickname form is
				// shown.
				GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUILoginStateHandler>(gameObject);
				GUIStartPageEventHandler.Instance.updateState(stateHandler);
			}
			// USERNAME_PASSWORD is left out of this list, so ACCOUNT_NOT_EXIST for a normal login
			// falls through to the popup further down.
			if (_loginType == LoginType.LOGIN_DEVICE_ID || 
				_loginType == LoginType.LOGIN_360_ACCOUNT || 
				_loginType == LoginType.LOGIN_91_ACCOUNT || 
				_loginType == LoginType.LOGIN_ZALROVIK_ACCOUNT ||
				_loginType == LoginType.REGISTER_QUICK ||
				_loginType == LoginType.LOGIN_BYPASS)
			{
				_loginGroup._visible = false;
				_loginSetNickNameGroup._visible = true;
				
				if (_loginType == LoginType.LOGIN_360_ACCOUNT)
				{
					if (splits.Length >= 2)
					{
						_360Token = splits[1];
					}
				}
				else if (_loginType == LoginType.LOGIN_ZALROVIK_ACCOUNT || _loginType == LoginType.LOGIN_BYPASS)
				{
					if (splits.Length >= 2)
					{
						// int.Parse receives the text after the first ';' and throws if it isn't
						// an integer.
						_bypassId = int.Parse(splits[1]);
					}
				}
				return;
			}
		}
		else if (param == "REQUIRE_360_AUTHOR_CODE")
		{
			// This code is returned without a popup or state change.
			return;
		}
		else if (param == "REQUIRE_SELECT_BYPASS")
		{
			// The bypass list state takes over, and nothing is shown here.
			GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIBypassListStateHandler>(gameObject);
			GUIStartPageEventHandler.Instance.updateState(stateHandler);
			return;
		}
		else if (param == "REGISTER_OK")
		{
			PopupInfo popupInfo = PopupInfo.Create(
				null,
				"registerOK",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 26) + "\n" + TextResLang.get(GameConfig.TextResGroupEnum.Popup, 130),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
			GUIPopupStateHandler.Instance.addPopup(popupInfo);
			// Shows the register popup, re-enters the login state, shows the login group and shows
			// the password in plain text so the user can check it.
			GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUILoginStateHandler>(gameObject);
			GUIStartPageEventHandler.Instance.updateState(stateHandler);
			_loginGroup._visible = true;
			_loginSetNickNameGroup._visible = false;
			_showPassword = true;
			return;
		}
		
		// Every code not handled above reaches this point. ACCOUNT_NOT_EXIST does too when
		// _loginType is outside the nickname list.
		_msg = param;
		EditorLog("login fail {" + _msg + "}");
		// show alert message
		PopupInfo failPopupInfo = null;
		// Each known code maps to its own Popup text entry. Any other code, TOKEN_EXPIRE included,
		// gets entry 1.
		if (param == "MAINTAIN")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 60),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "CONNECTION_ERROR")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 3),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "username or password invalid")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 65),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "ACCOUNT_DELETED")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 94),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "ACCOUNT_NOT_EXIST")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 95),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "NICKNAME_EXIST")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				string.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup, 20), 
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 22)),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "WRONG_NICKNAME")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 84),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "WRONG_KEYCODE")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 97),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "REQUIRE_KEYCODE")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 98),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "NOT_REQUIRE_KEYCODE")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 99),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "KEYCODE_NOT_EXIST")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 100),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "KEYCODE_USED")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 101),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "KEYCODE_DELETED")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 102),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "WRONG_TIME")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 127),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "GAME_NOT_OPEN")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 128),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "ERROR_ACCOUNT_API")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 129),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else if (param == "ACCOUNT_BAND")
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 57),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		else
		{
			failPopupInfo = PopupInfo.Create(
				null,
				"loginFail",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 1),
				PopupType.MANUAL_CANCEL,
				PopupButtonType.OK, PopupButtonType.NONE);
		}
		GUIPopupStateHandler.Instance.addPopup(failPopupInfo);
		
		// After the popup, MAINTAIN sends the LOGIN_360_ACCOUNT, LOGIN_91_ACCOUNT and
		// LOGIN_ZALROVIK_ACCOUNT flows back to the start page. TOKEN_EXPIRE does the same for
		// every flow. Other codes stay on this screen.
		if (param == "MAINTAIN")
		{
			if (_loginType == LoginType.LOGIN_360_ACCOUNT || 
				_loginType == LoginType.LOGIN_91_ACCOUNT || 
				_loginType == LoginType.LOGIN_ZALROVIK_ACCOUNT)
			{
				GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIStartPageStateHandler>(gameObject);
				GUIStartPageEventHandler.Instance.updateState(stateHandler);
			}
		}
		else if (param == "TOKEN_EXPIRE")
		{
			GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIStartPageStateHandler>(gameObject);
			GUIStartPageEventHandler.Instance.updateState(stateHandler);
		}
	}
	
	void loginCancel()
	{
		_msg = "login cancel";
		EditorLog(_msg);
		// show alert message
		PopupInfo popupInfo = PopupInfo.Create(
			null,
			"loginCancel",
			TextResLang.get(GameConfig.TextResGroupEnum.Popup, 2),
			PopupType.AUTO_DISMISS, PopupButtonType.NONE, PopupButtonType.NONE, 3f);
		GUIPopupStateHandler.Instance.addPopup(popupInfo);
	}

	void extendToken(bool result)
	{
		// The result is reported only through EditorLog.
		_msg = result? "extend ok" : "extend fail";
		EditorLog(_msg);
	}

	/// <summary>
	/// Looks up both component groups by name and caches them. The nickname form starts hidden, and
	/// loginFail or enterState shows it later.
	/// </summary>
	public override void init()
	{
		_loginGroup = GUIMain.Instance.getGUIComponentGroup("login");
		_loginSetNickNameGroup = GUIMain.Instance.getGUIComponentGroup("loginSetNickName");
		
		_loginSetNickNameGroup._visible = false;
		
		GUIMain.GUIComponent btnQuickLogin = GUIMain.Instance.getGUIComponent(_loginGroup, "btnQuickLogin");
		btnQuickLogin._visible = false;
		GUIMain.GUIComponent btnDiscuss = GUIMain.Instance.getGUIComponent(_loginGroup, "btnDiscuss");
		// The discuss button is shown only when GameConfig.DiscussLink has an entry for the
		// current GameServerID.
		btnDiscuss._visible = GameConfig.DiscussLink[GameConfig.GameServerID] != null;

		// Sets the radio to match _savePassword so the checkbox and the flag start in step.
		GUIMain.Instance.setGUIComponentSelectState(_loginGroup, "radSavePassword", _savePassword);
		
		if (GameConfig.ENABLE_QUICK_LOGIN)
		{
			btnQuickLogin._visible = true;
		}
	}

	public override string getName()
	{
		return ("Login");
	}
	public override void enterState(GUIStateHandler.EnterStateParam param)
	{
		// Entering the state reloads the stored credentials every time, so values typed earlier
		// are replaced.
		restoreAccount();
		if (GameConfig.ENABLE_360_LOGIN)
		{
			// Subscribed here and removed in leaveState, so an authorization code only triggers
			// login360AuthorCode while this state is active.
			Unity360PluginMsgManager.onAuthorizationCodeEvent += new Unity360PluginMsgManager.OnAuthorizationCodeDelegate(login360AuthorCode);
		}

		if (GameConfig.ENABLE_360_LOGIN)
		{
			_loginGroup._visible = false;
			// A string parameter is passed to login360 as the author code with no nickname, so a
			// missing account comes back through loginFail as ACCOUNT_NOT_EXIST.
			if (param != null && param is EnterStateStringParam)
			{
				string cookie = ((EnterStateStringParam)param)._stringParam;
				login360(false, cookie, string.Empty);
			}
		}
		
		// Offline, no login form is shown: the nickname form serves as the whole screen, and
		// btnRegisterNickname saves the name locally.
		if (!GameConfig.OnlineMode)
		{
			_loginGroup._visible = false;
			_loginSetNickNameGroup._visible = true;
		}
	}
	public override void leaveState()
	{
		_showPassword = false;
		if (GameConfig.ENABLE_360_LOGIN)
		{
			Unity360PluginMsgManager.onAuthorizationCodeEvent -= new Unity360PluginMsgManager.OnAuthorizationCodeDelegate(login360AuthorCode);
		}
	}
	/// <summary>
	/// Returns true when the press was handled here. false lets the caller treat the button as
	/// unhandled.
	/// </summary>
	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		string groupName = componentGroup._groupName;
		string componentName = component._name;
		if (groupName == "login")
		{
			if (componentName == "btnLogin")
			{
				login();
				return true;
			}
			else if (componentName == "btnQuickLogin")
			{
				registerQuick(false);
				return true;
			}
			else if (componentName == "btnRegister")
			{
				register();
				return true;
			}
			else if (componentName == "btnForgetPassword")
			{
				forgotPassword();
				return true;
			}
			else if (componentName == "radSavePassword")
			{
				_savePassword = !_savePassword;
				return true;
			}
			else if (componentName == "btnContact")
			{
				PopupInfo popupInfo = PopupInfo.Create(
					null,
					"contact",
					TextResLang.get(GameConfig.TextResGroupEnum.Extra, 53),
					PopupType.MANUAL_CANCEL,
					PopupButtonType.OK, PopupButtonType.NONE);
				GUIPopupStateHandler.Instance.addPopup(popupInfo);
				return true;
			}
			else if (componentName == "btnDiscuss")
			{
				if (GameConfig.DiscussLink[GameConfig.GameServerID] != null)
				{
					Application.OpenURL(GameConfig.DiscussLink[GameConfig.GameServerID]);
				}
				return true;
			}
			else if (componentName == "btn360Forum")
			{
				if (GameConfig.DiscussLink[GameConfig.GameServerID] != null)
				{
					Application.OpenURL(GameConfig.DiscussLink[GameConfig.GameServerID]);
				}
				return true;
			}
			else if (componentName == "btnOfficialSite")
			{
				return true;
			}
		}
		else if (groupName == "login91")
		{
			if (componentName == "btnLogin91")
			{
				// If the IOS91Pay session is not logged in, this only starts its login. A later
				// loginNotification carries the result.
				if (!IOS91Pay.isLogined())
				{
					IOS91Pay.login();
				}
				else
				{
					login91();
				}
				return true;
			}
		}
		else if (groupName == "loginSetNickName")
		{
			if (componentName == "btnRegisterNickname")
			{
				// An empty nickname is ignored without a message. Update has already dropped
				// characters the filter rejects.
				if (string.IsNullOrEmpty(_nickname))
				{
					return true;
				}
				
				// Offline, the name is stored in the local inventory, saved, and the camp level
				// loads.
				if (!GameConfig.OnlineMode)
				{
					Inventory.mainInstance.playerName = _nickname;
					Inventory.mainInstance.saveGame();
					
					PopupInfo popupInfo = PopupInfo.Create(
						null,
						"login",
						TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0),
						PopupType.AUTO_DISMISS);
					GUIPopupStateHandler.Instance.addPopup(popupInfo);
					if (GameConfig.EnableLoadingScene)
					{
						GUILoadindPageEventHandler.helpLoadCampLevel("Rfo_chi_camp");
					}
					else
					{
						Application.LoadLevel("Rfo_chi_camp");
					}
				}
				else
				{
					// The retry goes back to the method that sent the first request, now with
					// autoCreateAccount true so it sends the nickname. LOGIN_91_ACCOUNT and
					// USERNAME_PASSWORD send nothing.
					if (_loginType == LoginType.LOGIN_DEVICE_ID)
					{
						loginDeviceId(true);
					}
					else if (_loginType == LoginType.LOGIN_91_ACCOUNT)
					{
					}
					else if (_loginType == LoginType.LOGIN_360_ACCOUNT)
					{
						login360(true, string.Empty, _360Token);
					}
					else if (_loginType == LoginType.LOGIN_ZALROVIK_ACCOUNT)
					{
						loginZalrovikBypass(true);
					}
					else if (_loginType == LoginType.REGISTER_QUICK)
					{
						registerQuick(true);
					}
					else if (_loginType == LoginType.LOGIN_BYPASS)
					{
						loginBypass(true);
					}
				}
				return true;
			}
			else if (componentName == "btnCancelRegisterNickname")
			{
				if (!GameConfig.OnlineMode)
				{
					GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIStartPageStateHandler>(gameObject);
					GUIStartPageEventHandler.Instance.updateState(stateHandler);
				}
				else
				{
					// Cancelling goes back to where the flow started. Device and quick
					// registration return to the login form, the bypass flows to the bypass list,
					// and the rest to the start page.
					if (_loginType == LoginType.LOGIN_DEVICE_ID || _loginType == LoginType.REGISTER_QUICK)
					{
						_loginGroup._visible = true;
						_loginSetNickNameGroup._visible = false;
					}
					else if (_loginType == LoginType.LOGIN_ZALROVIK_ACCOUNT || _loginType == LoginType.LOGIN_BYPASS)
					{
						GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIBypassListStateHandler>(gameObject);
						GUIStartPageEventHandler.Instance.updateState(stateHandler);
					}
					else
					{	
						GUIStartPageEventHandler eventHandler = GetComponent<GUIStartPageEventHandler>();
						if (eventHandler != null)
						{
							GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIStartPageStateHandler>(gameObject);
							if (stateHandler != null)
							{
								eventHandler.updateState(stateHandler);
							}
						}
					}
				}
				return true;
			}
		}
		else if (groupName == "loginCmButton")
		{
			if (componentName == "btnSetting")
			{
				GUIPopupSettingStateHandler.Instance.display(GUIPopupSettingStateHandler.Mode.SOUND_ONLY);
				return true;
			}
			else if (componentName == "btnHelp")
			{
				// These popups pass this handler as owner, so their buttons reach
				// onPopupButtonPressed. The popups that pass null get no callback here.
				PopupInfo popupInfo = PopupInfo.Create(
					this,
					"help",
					TextResLang.get(GameConfig.TextResGroupEnum.Extra, 74) + "\n" + 
					TextResLang.get(GameConfig.TextResGroupEnum.Extra, 75) + "\n" + 
					TextResLang.get(GameConfig.TextResGroupEnum.Extra, 76),
					PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE);
				GUIPopupStateHandler.Instance.addPopup(popupInfo);
				return true;
			}
			else if (componentName == "btnAbout")
			{
				PopupInfo popupInfo = PopupInfo.Create(
					this,
					"about",
					TextResLang.get(GameConfig.TextResGroupEnum.Popup, 117) + "\n" + TextResLang.get(GameConfig.TextResGroupEnum.Popup, 118),
					PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE);
				GUIPopupStateHandler.Instance.addPopup(popupInfo);
				return true;
			}
			else if (componentName == "btnMoreGame")
			{
				PopupInfo popupInfo = PopupInfo.Create(
					this,
					"moreGame",
					TextResLang.get(GameConfig.TextResGroupEnum.Extra, 71),
					PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE);
				GUIPopupStateHandler.Instance.addPopup(popupInfo);
				return true;
			}
			else if (componentName == "btnLeaveGame")
			{
				PopupInfo popupInfo = PopupInfo.Create(
					this,
					"exitGame",
					TextResLang.get(GameConfig.TextResGroupEnum.Popup, 50),
					PopupType.MANUAL_CANCEL,
					PopupButtonType.OK, PopupButtonType.CANCEL);
				GUIPopupStateHandler.Instance.addPopup(popupInfo);
				return true;
			}
		}
		return false;
	}
	
	public override bool onDummyDrawComponent(
		GUIMain.GUIComponentGroup componentGroup, 
		int listItemIndex, 
		GUIMain.GUIComponent component)
	{
		string groupName = componentGroup._groupName;
		string componentName = component._name;
		Rect area = component._rect;
		
		Inventory inventory = Inventory.mainInstance;
		// Without a main Inventory, nothing in any group is drawn here, the input fields included.
		if (inventory == null)
		{
			return false;
		}
		
		if (groupName == "login")
		{
			if (componentName == "username")
			{
				// The text field returns the edited string each frame, so the assignment keeps the
				// field and _username in step. Input is capped at 20 characters.
				_username = GUI.TextField(area, _username, 20);
				return true;
			}
			else if (componentName == "password")
			{
				if (_showPassword)
				{
					_password = GUI.TextField(area, _password, 20);
				}
				else
				{
					// The password field masks with '*' and caps at 20 characters. A label with
					// one '*' per character is drawn over the same rect.
					_password = GUI.PasswordField(area, _password, '*', 20);
					GUI.Label(area, new string('*', _password.Length), GUIMain._middleLeftLabel);
				}
				return true;
			}
		}
		else if (groupName == "loginSetNickName")
		{
			if (componentName == "nickname")
			{
				// The 10 character cap applies to the raw input, and Update filters the text
				// afterward.
				_nickname = GUI.TextField(area, _nickname, 10);
				return true;
			}
			else if (componentName == "registerKey")
			{
				_registerKeycode = GUI.TextField(area, _registerKeycode, 16);
				return true;
			}
		}
		else if (groupName == "loginContact")
		{
			if (componentName == "line1")
			{
				GUI.Label(area, TextResLang.get(GameConfig.TextResGroupEnum.Extra, 53));
				return true;
			}
			else if (componentName == "line2")
			{
				GUI.Label(area, TextResLang.get(GameConfig.TextResGroupEnum.Extra, 54));
				return true;
			}
		}
		else if (componentName == "lolginBg")
		{
			GUI.DrawTexture(area, component._texture2DList[1]);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Only two exact strings are acted on: the first continues with login91, and the second
	/// returns to the start page when a GUIStartPageEventHandler is present. Any other string is
	/// only logged.
	/// </summary>
	public void loginNotification(string param)
	{
		EditorLog("loginNotification: " + param);
		if (param == "error=0&result=1")
		{
			login91();
		}
		else if (param == "error=-12&result=0")
		{
			GUIStartPageEventHandler eventHandler = GetComponent<GUIStartPageEventHandler>();
			if (eventHandler != null)
			{
				GUIStateHandler stateHandler = GUIStateHandler.attachComponentTo<GUIStartPageStateHandler>(gameObject);
				eventHandler.updateState(stateHandler);
			}
		}
	}
	
	void login91()
	{
	}
	
	void loginDeviceId(bool autoCreateAccount)
	{
		if (GameConfig.OnlineMode)
		{
			// A null device id skips the request, shows no popup and leaves _loginType unchanged.
			DeviceIdPlugin.init();
			
			string deviceId = DeviceIdPlugin.getDeviceId();
			if (deviceId != null)
			{
				_loginType = LoginType.LOGIN_DEVICE_ID;
				// Without account creation, "-" is sent in place of the nickname and the flag is
				// 0. The server's reply then goes through loginFail, which can ask for a nickname.
				string nickname = autoCreateAccount? _nickname : "-";
				
				// The "login" popup is shown only when LoginDialog accepts the request. loginFail
				// removes it when the failure arrives.
				if (LoginDialog.instance().loginDeviceId(deviceId, nickname, autoCreateAccount? 1 : 0))
				{
					PopupInfo popupInfo = PopupInfo.Create(
						null,
						"login",
						TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0),
						PopupType.AUTO_DISMISS);
					GUIPopupStateHandler.Instance.addPopup(popupInfo);
				}
			}
		}
	}

	void login360(bool autoCreateAccount, string authorCode, string token360)
	{
		if (GameConfig.OnlineMode)
		{
			// The code and token are kept so that a nickname retry can send the token again.
			// loginFail may first replace _360Token with the token from the reply.
			_360AuthorCode = authorCode;
			_360Token = token360;
			_loginType = LoginType.LOGIN_360_ACCOUNT;
			string nickname = autoCreateAccount? _nickname : "-";
			string registerKeycode = autoCreateAccount? _registerKeycode : "-";

			if (LoginDialog.instance().login360(authorCode, token360, nickname, autoCreateAccount? 1 : 0, registerKeycode))
			{
				PopupInfo popupInfo = PopupInfo.Create(
					null,
					"login",
					TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0),
					PopupType.AUTO_DISMISS);
				GUIPopupStateHandler.Instance.addPopup(popupInfo);
			}
		}
	}

	/// <summary>
	/// Handler for the 360 plugin event. A null code is ignored. Otherwise it starts login360
	/// without account creation.
	/// </summary>
	void login360AuthorCode(string authorCode)
	{
		if (authorCode != null)
		{
			login360(false, authorCode, string.Empty);
		}
	}
	
	/// <summary>
	/// Sends the typed username and password. Like the other request methods, it shows the "login"
	/// popup only if LoginDialog accepts the request.
	/// </summary>
	void loginZalrovikMember(bool autoCreateAccount)
	{
		_loginType = LoginType.LOGIN_ZALROVIK_ACCOUNT;
		string nickname = autoCreateAccount? _nickname : "-";

		if (LoginDialog.instance().loginZalrovikMember(_username, _password, nickname, autoCreateAccount? 1 : 0))
		{
			PopupInfo popupInfo = PopupInfo.Create(
				null,
				"login",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0),
				PopupType.AUTO_DISMISS);
			GUIPopupStateHandler.Instance.addPopup(popupInfo);
		}
	}

	void loginZalrovikBypass(bool autoCreateAccount)
	{
		// This records LOGIN_ZALROVIK_ACCOUNT, not LOGIN_BYPASS, so a failed reply and the
		// nickname retry come back to this method.
		_loginType = LoginType.LOGIN_ZALROVIK_ACCOUNT;
		string nickname = autoCreateAccount? _nickname : "-";

		if (LoginDialog.instance().loginZalrovikBypass(_bypassId, nickname, autoCreateAccount? 1 : 0))
		{
			PopupInfo popupInfo = PopupInfo.Create(
				null,
				"login",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0),
				PopupType.AUTO_DISMISS);
			GUIPopupStateHandler.Instance.addPopup(popupInfo);
		}
	}
	
	/// <summary>
	/// Handles only the popups this class created with itself as owner. exitGame quits on OK, and
	/// any other id returns false.
	/// </summary>
	public bool onPopupButtonPressed(string popupId, PopupButtonType popupButton)
	{
		if (popupId == "exitGame")
		{
			if (popupButton == PopupButtonType.OK)
			{
				QuitGameManager.quit();
			}
			return true;
		}
		else if (popupId == "help" || popupId == "about" || popupId == "moreGame")
		{
			return true;
		}
		return false;
	}
	
	public void registerQuick(bool autoCreateAccount)
	{
		_loginType = LoginType.REGISTER_QUICK;
		
		if (!autoCreateAccount)
		{
			// This skips the server and acts as if the account were missing. _loginType is set
			// first, so loginFail opens the nickname form, and the confirm button then calls back
			// with autoCreateAccount true.
			loginFail("ACCOUNT_NOT_EXIST");
		}
		else
		{
			// Only the filtered nickname is sent. The reply arrives through the usual login
			// events.
			LoginDialog.instance ().registerQuick (_nickname);
		}
	}

	/// <summary>
	/// Lets other code switch the password field to plain text. leaveState turns it off again.
	/// </summary>
	public bool ShowPassword {
		set {
			this._showPassword = value;
		}
	}
	
	/// <summary>
	/// Sends _bypassId, which loginFail set from the reply, with the nickname or "-".
	/// </summary>
	public void loginBypass(bool autoCreateAccount)
	{
		_loginType = LoginType.LOGIN_BYPASS;
		string nickname = autoCreateAccount? _nickname : "-";

		if (LoginDialog.instance().loginBypass(_bypassId, nickname, autoCreateAccount? 1 : 0))
		{
			PopupInfo popupInfo = PopupInfo.Create(
				null,
				"login",
				TextResLang.get(GameConfig.TextResGroupEnum.Popup, 0),
				PopupType.AUTO_DISMISS);
			GUIPopupStateHandler.Instance.addPopup(popupInfo);
		}
	}
	
	/// <summary>
	/// Writes to the Unity log only in DebugMode, so the messages built by the callers cost nothing
	/// visible otherwise.
	/// </summary>
	private void EditorLog(string msg)
	{
		if (GameConfig.DebugMode)
		{
			Debug.Log(msg);
		}
	}
}
