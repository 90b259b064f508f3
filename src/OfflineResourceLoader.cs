using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Loads the game's data from Resources: the game tables and the saved inventory at start, the item
/// mall when a screen sells.
/// </summary>
public class OfflineResourceLoader
{
	/// <summary>Loads the tables and the inventory, a step a frame, telling progress(done, steps);
	/// Inventory.mainInstance holds the result.</summary>
	public IEnumerator loadGameData(Action<int, int> progress)
	{
		const int steps = 6;
		Inventory inventory = new Inventory();
		inventory.invItemInfoRes = new InvItemInfoRes();
		progress(1, steps);
		yield return 0;
		inventory.charInfoRes = new CharInfoRes();
		progress(2, steps);
		yield return 0;
		inventory.supporterInfoRes = new SupporterInfoRes();
		progress(3, steps);
		yield return 0;
		inventory.itemCompoundInfoRes = new ItemCompoundInfoRes(inventory.invItemInfoRes, inventory.charInfoRes, inventory.supporterInfoRes);
		progress(4, steps);
		yield return 0;
		inventory.stageInfoRes = new StageInfoRes(inventory.invItemInfoRes, inventory.charInfoRes, inventory.supporterInfoRes);
		progress(5, steps);
		yield return 0;
		inventory.loadGame();
		Inventory.mainInstance = inventory;
		progress(steps, steps);
	}

	/// <summary>The item mall table: "id productIdentifier paycode payRMB addGoldcoin doubleGain
	/// giveQty"; a product identifier named GOLDCOIN150/300/500 is GameConfig's.</summary>
	public void loadItemmall(Action<bool, GameItemmallData> callback)
	{
		GameItemmallData itemmallData = new GameItemmallData();
		foreach (string[] columns in InfoRes<InvItemInfo>.readTable("Itemmall"))
		{
			GameItemmallData.Data data = new GameItemmallData.Data();
			data._id = int.Parse(columns[0]);
			data._productIdentifier = columns[1] == "GOLDCOIN150" ? GameConfig.GOLDCOIN150_IDENTIFIER()
				: columns[1] == "GOLDCOIN300" ? GameConfig.GOLDCOIN300_IDENTIFIER()
				: columns[1] == "GOLDCOIN500" ? GameConfig.GOLDCOIN500_IDENTIFIER() : columns[1];
			data._paycode = columns[2];
			data._payRMB = float.Parse(columns[3], CultureInfo.InvariantCulture);
			data._addGoldcoin = int.Parse(columns[4]);
			data._enableDoubleGain = int.Parse(columns[5]);
			data._giveQty3 = int.Parse(columns[6]);
			itemmallData._dataList.Add(data);
		}
		callback(itemmallData._dataList.Count > 0, itemmallData);
	}
}
