/*
 * Builds one shared set of server settings on the first read of Instance, parsing the key=value
 * ServerData resource and copying three values into the nested holder objects.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The settings the game server sends to the client; offline they come from
/// Resources/ServerData.txt (key=value).
/// </summary>
public class ServerDownloadDataPool
{
	public class BuyButtonRegion
	{
		public int EnableImgButton;
	}

	public class BuyButton
	{
		public Texture2D Texture;
	}

	public class Goldcoin500
	{
		public int Enable;
	}

	static ServerDownloadDataPool _instance;

	public BuyButtonRegion BuyButtonRegionData = new BuyButtonRegion();
	public BuyButton BuyButtonData = new BuyButton();
	public Goldcoin500 Goldcoin500Data = new Goldcoin500();

	public static ServerDownloadDataPool Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ServerDownloadDataPool();
				// Each key must be present with at least one value, or indexing throws; _instance
				// is already set by then, so later reads return it partly filled.
				Dictionary<string, List<string>> values = SaveSerializer.read(Resources.Load<TextAsset>("ServerData").text);
				_instance.BuyButtonRegionData.EnableImgButton = int.Parse(values["EnableImgButton"][0]);
				_instance.Goldcoin500Data.Enable = int.Parse(values["Goldcoin500Enable"][0]);
				string texture = values["BuyButtonTexture"][0];
				// An empty name leaves Texture null; otherwise a new 200x80 texture carries only
				// that name.
				if (texture.Length > 0)
				{
					_instance.BuyButtonData.Texture = new Texture2D(200, 80);
					_instance.BuyButtonData.Texture.name = texture;
				}
			}
			return _instance;
		}
	}
}
