/*
 * Turns the sign-in service's string messages into typed static events: OnLoginOK parses the
 * bypass id, OnLoginFail passes its text on, and OnLoginCancel drops its parameter. Each raises
 * its event only when a handler is subscribed.
 */
using UnityEngine;

/// <summary>
/// Receiver of the sign-in service's answers.
/// </summary>
public class LoginDialogMsgHandler : PluginMsgManager<LoginDialogMsgHandler>
{
	public delegate void OnLoginOKDelegate(int bypassId);
	public delegate void OnLoginFailDelegate(string param);
	public delegate void OnLoginCancelDelegate();

	public static event OnLoginOKDelegate loginOkEvent;
	public static event OnLoginFailDelegate loginFailEvent;
	public static event OnLoginCancelDelegate loginCancelEvent;

	/// <summary>The parameter is the account's bypass id.</summary>
	private void OnLoginOK(string param)
	{
		if (loginOkEvent != null)
		{
			// int.Parse throws on a non-numeric parameter, before any handler runs.
			loginOkEvent(int.Parse(param));
		}
	}

	private void OnLoginFail(string param)
	{
		if (loginFailEvent != null)
		{
			loginFailEvent(param);
		}
	}

	private void OnLoginCancel(string param)
	{
		if (loginCancelEvent != null)
		{
			loginCancelEvent();
		}
	}
}
