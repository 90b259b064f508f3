using UnityEngine;

/// <summary>
/// Receiver of the platform SDK's callbacks.
/// </summary>
public class PriroNorPluginMsgManager : PluginMsgManager<PriroNorPluginMsgManager>
{
	public delegate void InitOKDelegate(string param);

	public static event InitOKDelegate initOKEvent;

	private void OnInitOK(string param)
	{
		if (initOKEvent != null)
		{
			initOKEvent(param);
		}
	}
}
