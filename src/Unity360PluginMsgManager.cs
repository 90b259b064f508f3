/*
 * Passes the 360 SDK's authorization code unchanged to subscribers of onAuthorizationCodeEvent;
 * with no subscriber, the code is dropped.
 */
using UnityEngine;

/// <summary>
/// Receiver of the 360 SDK's sign-in callbacks.
/// </summary>
public class Unity360PluginMsgManager : PluginMsgManager<Unity360PluginMsgManager>
{
	public delegate void OnAuthorizationCodeDelegate(string authorizationCode);

	public static event OnAuthorizationCodeDelegate onAuthorizationCodeEvent;

	private void OnAuthorizationCode(string param)
	{
		if (onAuthorizationCodeEvent != null)
		{
			onAuthorizationCodeEvent(param);
		}
	}
}
