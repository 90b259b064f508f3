using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the game server does when the game plays offline: it gives the player what they won or bought.
/// </summary>
public class OfflineManager : MonoBehaviour
{
	public delegate void NoticeItemmallResultDelegate(bool result, GameItemmallData.Data data);

	static OfflineManager _instance;
	OfflineResourceLoader _resourceLoader = new OfflineResourceLoader();

	public static OfflineManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("OfflineManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<OfflineManager>();
			}
			return _instance;
		}
	}

	public OfflineResourceLoader ResourceLoader
	{
		get { return _resourceLoader; }
	}

	/// <summary>Adds an item stack, a character or a supporter to the player's inventory.</summary>
	public void addItemCharSupporter(string type, int infoId, int quality, int qty)
	{
		Inventory inventory = Inventory.mainInstance;
		if (type == "item")
		{
			inventory.addItem(inventory.invItemInfoRes.getItemInfo(infoId), qty, quality);
		}
		else if (type == "char")
		{
			for (int i = 0; i < qty; i++)
			{
				inventory.addChar(inventory.charInfoRes.getCharInfo(infoId), quality);
			}
		}
		else if (type == "supporter")
		{
			for (int i = 0; i < qty; i++)
			{
				inventory.addSupporter(inventory.supporterInfoRes.getSupporterInfo(infoId), quality);
			}
		}
	}

	/// <summary>Whether the player has bought that product before.</summary>
	public bool isPurchased(string productIdentifier, List<GameItemmallData.Data> dataList)
	{
		return Inventory.mainInstance.purchasedProductArray.Contains(productIdentifier);
	}

	/// <summary>Gives the player a paid product, saves, and tells notice the outcome.</summary>
	public void purchaseResult(string productIdentifier, List<GameItemmallData.Data> dataList, NoticeItemmallResultDelegate notice)
	{
		GameItemmallData.Data data = GUIShangChengStateHandler.getItemmallData(productIdentifier, dataList);
		if (data != null)
		{
			Inventory inventory = Inventory.mainInstance;
			inventory.addQuantityResource(Inventory.QuantityResourceEnum.GOLDCOIN, data.getGoldcoinGain());
			inventory.purchasedProductArray.Add(productIdentifier);
			inventory.saveGame();
		}
		notice(data != null, data);
	}
}
