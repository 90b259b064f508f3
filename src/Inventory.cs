/*
 * Every owned item, character and supporter gets its uniqueId from the one counter _nextUniqueId,
 * which is saved, so ids stay unique across runs and the equipped and battle lists can refer to
 * them. The save is a series of keyed records in the SaveSerializer text; loadGame reads them back
 * by key and turns saved ids into info rows through the Res tables, which must be set before it
 * runs. Starting a stage takes two calls: isStageRequirementPass to check it, then
 * payStageRequirement to pay for it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's state and the game tables it refers to. saveGame writes it through SaveSerializer
/// into PlayerPrefs as plain text; loadGame reads it back, and a new player starts with the defaults
/// of Resources/Tables/NewPlayer.txt.
/// </summary>
public class Inventory : ISaveSerializable
{
	/// <summary>The order indexes tutorFlags.</summary>
	public enum TutorLesson
	{
		GUI_START_BATTLE_1,
		GUI_START_BATTLE_2,
		GUI_UP_LEVEL_1,
		GUI_UP_LEVEL_2,
		GUI_BU_ZHENG,
		GUI_COMPOUND,
		UNLOCK_PVP,
		UNLOCK_MIBAO,
		UNLOCK_WORLDBOSS,
		GUI_UP_LEVEL_3,
	}

	public enum QuantityResourceEnum
	{
		CASH,
		GOLDCOIN,
		BATTLE_ENERGY,
		VERSUS_ENERGY,
	}

	public const string SAVE_KEY = "inventory";

	public static Inventory mainInstance;
	/// <summary>Raised after every save.</summary>
	public static event Action saveGameEvent;

	public InvItemInfoRes invItemInfoRes;
	public CharInfoRes charInfoRes;
	public SupporterInfoRes supporterInfoRes;
	public ItemCompoundInfoRes itemCompoundInfoRes;
	public StageInfoRes stageInfoRes;

	public string playerName = string.Empty;
	public int cash;
	public int goldcoin;
	public int battleEnergy;
	public int versusEnergy;
	public List<InvItemData> invItemDataArray = new List<InvItemData>();
	public List<CharAttrib> charAttribArray = new List<CharAttrib>();
	public List<SupporterAttrib> supporterAttribArray = new List<SupporterAttrib>();
	public List<int> equipedItemUniqueIds = new List<int>();
	public List<int> battleCharUniqueIds = new List<int>();
	public List<int> unlockedEffectArray = new List<int>();
	/// <summary>
	/// Indexed by (int)TutorLesson.
	/// </summary>
	public bool[] tutorFlags = new bool[Enum.GetValues(typeof(TutorLesson)).Length];
	public int[] bitFlagArray = new int[32];
	public List<StageProgress> stageProgressArray = new List<StageProgress>();
	public List<string> purchasedProductArray = new List<string>();
	public List<string> keycodeUsedArray = new List<string>();
	public List<int> keycodeUsedCountArray = new List<int>();
	public int shareCharInfoId;
	public int shareItemInfoId;
	public int shareCharLevel;
	public int shareItemModLevel;
	public int tryUseCharUniqueId;
	/// <summary>
	/// Starts at 1 and grows by one with every item piece, stack, character or supporter added.
	/// </summary>
	int _nextUniqueId = 1;
	int _dayDrawPrizeCount;
	DateTime _lastDrawPrizeTime;

	// The stage being played, set when one starts.
	public StageInfo battleStageInfo;
	public string battleEndLevelName;
	public int battleStageStartWave;
	public int battleStageEndWave;
	public long battleStageRecordId;
	public string battleGuestPlayerId;
	public int battleGuestPlayerIsAlly;
	public CharAttrib[] battleGuestCharArray;

	public int BattleEnergyMax
	{
		get { return 60; }
	}

	public int VersusEnergyMax
	{
		get { return 10; }
	}

	/// <summary>Draws made today; a new day starts again at 0.</summary>
	public int dayDrawPrizeCount
	{
		// A count from an earlier day reads as 0 without changing the stored field.
		get { return _lastDrawPrizeTime.Date == DateTime.Now.Date ? _dayDrawPrizeCount : 0; }
		set { _dayDrawPrizeCount = value; }
	}

	public DateTime lastDrawPrizeTime
	{
		get { return _lastDrawPrizeTime; }
		set
		{
			// Moving to another day clears the count, so set the time before the count, or the
			// count is lost.
			if (value.Date != _lastDrawPrizeTime.Date)
			{
				_dayDrawPrizeCount = 0;
			}
			_lastDrawPrizeTime = value;
		}
	}

	public void saveGame()
	{
		SaveSerializer serializer = new SaveSerializer();
		AppendSaveString(serializer);
		PlayerPrefs.SetString(SAVE_KEY, serializer.ToString());
		// PlayerPrefs.Save writes the prefs to disk now, and the event is raised only after that.
		PlayerPrefs.Save();
		if (saveGameEvent != null)
		{
			saveGameEvent();
		}
	}

	public void AppendSaveString(SaveSerializer serializer)
	{
		serializer.append("playerName", playerName);
		serializer.append("cash", cash);
		serializer.append("goldcoin", goldcoin);
		serializer.append("battleEnergy", battleEnergy);
		serializer.append("versusEnergy", versusEnergy);
		serializer.append("nextUniqueId", _nextUniqueId);
		foreach (InvItemData item in invItemDataArray)
		{
			// Slots are joined by ';' with an empty slot written as 0, so "12;0;15"; no slot array
			// at all gives an empty field.
			string slots = item.slotItemInfos == null ? string.Empty : string.Join(";", item.slotItemInfos.Select(slot => slot == null ? "0" : slot.itemId.ToString()));
			// An item record is uniqueId, itemId, qty, quality, level, slots, the order loadGame
			// reads back.
			serializer.append("item", string.Join(",", item.uniqueId, item.itemInfo.itemId, item.qty, item.quality, item.level, slots));
		}
		foreach (CharAttrib charAttrib in charAttribArray)
		{
			serializer.append("char", string.Join(",", charAttrib.charUniqueId, charAttrib.charInfo.charInfoId, charAttrib.quality, charAttrib.level));
		}
		foreach (SupporterAttrib supporter in supporterAttribArray)
		{
			serializer.append("supporter", string.Join(",", supporter.uniqueId, supporter.supporterInfo.charInfoId, supporter.quality, supporter.level));
		}
		serializer.append("equipedItems", string.Join(",", equipedItemUniqueIds));
		serializer.append("battleChars", string.Join(",", battleCharUniqueIds));
		serializer.append("unlockedEffects", string.Join(",", unlockedEffectArray));
		serializer.append("tutorFlags", string.Join(",", tutorFlags.Select(f => f ? 1 : 0)));
		serializer.append("bitFlags", string.Join(",", bitFlagArray));
		foreach (StageProgress progress in stageProgressArray)
		{
			serializer.append("stage", string.Join(",", progress.stageId, progress.playCount, progress.winCount, progress.bestClearTime));
		}
		for (int i = 0; i < keycodeUsedArray.Count; i++)
		{
			// Keycodes and their counts are paired by index, so the two lists must stay the same
			// length.
			serializer.append("keycodeUsed", keycodeUsedArray[i] + "," + keycodeUsedCountArray[i]);
		}
		foreach (string product in purchasedProductArray)
		{
			serializer.append("purchased", product);
		}
		serializer.append("share", string.Join(",", shareCharInfoId, shareItemInfoId, shareCharLevel, shareItemModLevel, tryUseCharUniqueId));
		serializer.append("dayDrawPrizeCount", _dayDrawPrizeCount);
		// The round-trip "o" format matches the RoundtripKind parse in loadGame, so the time's
		// kind survives.
		serializer.append("lastDrawPrizeTime", _lastDrawPrizeTime.ToString("o", CultureInfo.InvariantCulture));
	}

	/// <summary>Reads the saved game, or starts a new player when there is none.</summary>
	public void loadGame()
	{
		// With no saved text the default is null, which starts a new player.
		string saved = PlayerPrefs.GetString(SAVE_KEY, null);
		if (saved == null)
		{
			newPlayer();
			return;
		}
		Dictionary<string, List<string>> values = SaveSerializer.read(saved);
		// A missing key reads as empty text, so int.Parse fails on a missing number field and the
		// load stops there.
		Func<string, string> one = key => values.ContainsKey(key) ? values[key][0] : string.Empty;
		Func<string, List<string>> all = key => values.ContainsKey(key) ? values[key] : new List<string>();
		// Empty text gives an empty array.
		Func<string, int[]> ints = key => one(key).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
		playerName = one("playerName");
		cash = int.Parse(one("cash"));
		goldcoin = int.Parse(one("goldcoin"));
		battleEnergy = int.Parse(one("battleEnergy"));
		versusEnergy = int.Parse(one("versusEnergy"));
		_nextUniqueId = int.Parse(one("nextUniqueId"));
		foreach (string line in all("item"))
		{
			string[] fields = line.Split(',');
			InvItemData item = InvItemData.createItemData(invItemInfoRes.getItemInfo(int.Parse(fields[1])), int.Parse(fields[2]), int.Parse(fields[3]));
			item.uniqueId = int.Parse(fields[0]);
			item.level = int.Parse(fields[4]);
			// An empty slot field leaves the item without a slot array; otherwise each id is
			// looked up in the item table.
			item.slotItemInfos = fields[5].Length == 0 ? null : fields[5].Split(';').Select(id => invItemInfoRes.getItemInfo(int.Parse(id))).ToArray();
			invItemDataArray.Add(item);
		}
		foreach (string line in all("char"))
		{
			int[] fields = line.Split(',').Select(int.Parse).ToArray();
			CharAttrib charAttrib = CharAttrib.createCharAttrib(charInfoRes.getCharInfo(fields[1]), fields[2]);
			charAttrib.charUniqueId = fields[0];
			charAttrib.level = fields[3];
			charAttribArray.Add(charAttrib);
		}
		foreach (string line in all("supporter"))
		{
			int[] fields = line.Split(',').Select(int.Parse).ToArray();
			SupporterAttrib supporter = SupporterAttrib.createSupporterAttrib(supporterInfoRes.getSupporterInfo(fields[1]), fields[2]);
			supporter.uniqueId = fields[0];
			supporter.level = fields[3];
			supporterAttribArray.Add(supporter);
		}
		equipedItemUniqueIds = ints("equipedItems").ToList();
		battleCharUniqueIds = ints("battleChars").ToList();
		unlockedEffectArray = ints("unlockedEffects").ToList();
		// A flag is set only when saved as 1.
		tutorFlags = ints("tutorFlags").Select(f => f == 1).ToArray();
		bitFlagArray = ints("bitFlags");
		foreach (string line in all("stage"))
		{
			int[] fields = line.Split(',').Select(int.Parse).ToArray();
			stageProgressArray.Add(new StageProgress { stageId = fields[0], playCount = fields[1], winCount = fields[2], bestClearTime = fields[3] });
		}
		foreach (string line in all("keycodeUsed"))
		{
			string[] fields = line.Split(',');
			keycodeUsedArray.Add(fields[0]);
			keycodeUsedCountArray.Add(int.Parse(fields[1]));
		}
		purchasedProductArray = all("purchased");
		// The share record must hold five numbers, in the order AppendSaveString wrote them.
		int[] share = ints("share");
		shareCharInfoId = share[0];
		shareItemInfoId = share[1];
		shareCharLevel = share[2];
		shareItemModLevel = share[3];
		tryUseCharUniqueId = share[4];
		_dayDrawPrizeCount = int.Parse(one("dayDrawPrizeCount"));
		_lastDrawPrizeTime = DateTime.Parse(one("lastDrawPrizeTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
	}

	/// <summary>The new player's defaults: "cash N", "goldcoin N", "battleEnergy N", "versusEnergy N",
	/// "item ID QTY QUALITY [equip]", "char ID QUALITY [battle]", "supporter ID QUALITY".</summary>
	void newPlayer()
	{
		// Only the row reader of InfoRes is used; unknown first words are ignored.
		foreach (string[] columns in InfoRes<InvItemInfo>.readTable("NewPlayer"))
		{
			switch (columns[0])
			{
			case "cash":
				cash = int.Parse(columns[1]);
				break;
			case "goldcoin":
				goldcoin = int.Parse(columns[1]);
				break;
			case "battleEnergy":
				battleEnergy = int.Parse(columns[1]);
				break;
			case "versusEnergy":
				versusEnergy = int.Parse(columns[1]);
				break;
			case "item":
				InvItemData item = addItem(invItemInfoRes.getItemInfo(int.Parse(columns[1])), int.Parse(columns[2]), int.Parse(columns[3]));
				// Any fifth column marks the item as equipped; with several pieces it is the last
				// one made.
				if (columns.Length > 4)
				{
					equipedItemUniqueIds.Add(item.uniqueId);
				}
				break;
			case "char":
				CharAttrib charAttrib = addChar(charInfoRes.getCharInfo(int.Parse(columns[1])), int.Parse(columns[2]));
				if (columns.Length > 3)
				{
					battleCharUniqueIds.Add(charAttrib.charUniqueId);
				}
				break;
			case "supporter":
				addSupporter(supporterInfoRes.getSupporterInfo(int.Parse(columns[1])), int.Parse(columns[2]));
				break;
			}
		}
	}

	/// <summary>Adds to the stack of a stacking item, or adds new pieces.</summary>
	public InvItemData addItem(InvItemInfo itemInfo, int qty, int quality)
	{
		if (InvItemInfo.isQtyItem(itemInfo.itemClass))
		{
			// A stacking item joins the first stack of the same info: owning 3 and adding 2 gives
			// 5 and returns that stack, keeping its quality.
			InvItemData stack = invItemDataArray.Find(item => item.itemInfo == itemInfo);
			if (stack != null)
			{
				stack.qty += qty;
				return stack;
			}
			// A new stack holds at least 1.
			qty = qty > 0 ? qty : 1;
			InvItemData newStack = InvItemData.createItemData(itemInfo, qty, quality);
			newStack.uniqueId = _nextUniqueId++;
			invItemDataArray.Add(newStack);
			return newStack;
		}
		InvItemData piece = null;
		// Other items are made as pieces of one each, at least one, and the last is returned: qty
		// 3 adds three pieces with three new ids.
		for (int i = 0; i < Math.Max(qty, 1); i++)
		{
			piece = InvItemData.createItemData(itemInfo, 1, quality);
			piece.uniqueId = _nextUniqueId++;
			invItemDataArray.Add(piece);
		}
		return piece;
	}

	public CharAttrib addChar(CharInfo charInfo, int quality)
	{
		CharAttrib charAttrib = CharAttrib.createCharAttrib(charInfo, quality);
		charAttrib.charUniqueId = _nextUniqueId++;
		charAttribArray.Add(charAttrib);
		return charAttrib;
	}

	public SupporterAttrib addSupporter(SupporterInfo supporterInfo, int quality)
	{
		SupporterAttrib supporter = SupporterAttrib.createSupporterAttrib(supporterInfo, quality);
		supporter.uniqueId = _nextUniqueId++;
		supporterAttribArray.Add(supporter);
		return supporter;
	}

	public int getItemQtyX(int itemId)
	{
		// Sums the qty of every entry with that item id, stacks and single pieces alike.
		return invItemDataArray.Where(item => item.itemInfo.itemId == itemId).Sum(item => item.qty);
	}

	/// <summary>Takes qty of the item from its stacks; an emptied stack goes.</summary>
	public void removeInvItemQty(InvItemInfo itemInfo, int qty)
	{
		// The list is copied first so emptied entries can be removed while looping; stacks of 2
		// and 5 less 4 remove the first and leave 3 in the second.
		foreach (InvItemData item in invItemDataArray.Where(item => item.itemInfo == itemInfo).ToList())
		{
			int taken = Math.Min(qty, item.qty);
			item.qty -= taken;
			qty -= taken;
			if (item.qty == 0)
			{
				invItemDataArray.Remove(item);
				// An emptied entry also leaves the equipped list; asking for more than is owned
				// takes all there is.
				equipedItemUniqueIds.Remove(item.uniqueId);
			}
		}
	}

	public void addQuantityResource(QuantityResourceEnum resource, int qty)
	{
		// No bounds are kept: a total may pass its maximum or go below zero.
		switch (resource)
		{
		case QuantityResourceEnum.CASH:
			cash += qty;
			break;
		case QuantityResourceEnum.GOLDCOIN:
			goldcoin += qty;
			break;
		case QuantityResourceEnum.BATTLE_ENERGY:
			battleEnergy += qty;
			break;
		case QuantityResourceEnum.VERSUS_ENERGY:
			versusEnergy += qty;
			break;
		}
	}

	public void removeQuantityResource(QuantityResourceEnum resource, int qty)
	{
		addQuantityResource(resource, -qty);
	}

	ItemCompoundInfoRes.CompoundInfo compoundOf(int materialItemId)
	{
		return itemCompoundInfoRes.getCompoundInfoFromItemInfoId(materialItemId);
	}

	/// <summary>What compounding the material makes, at its default quality.</summary>
	public InvItemData getCompoundItem(int materialItemId)
	{
		ItemCompoundInfoRes.CompoundInfo info = compoundOf(materialItemId);
		// The result is new and not added to the inventory.
		return InvItemData.createItemData(info.itemInfo, 1, info.defaultQuality);
	}

	public CharAttrib getCompoundChar(int materialItemId)
	{
		ItemCompoundInfoRes.CompoundInfo info = compoundOf(materialItemId);
		// The compound's base info must be a CharInfo for this cast to succeed.
		return CharAttrib.createCharAttrib((CharInfo)info.charBaseInfo, info.defaultQuality);
	}

	public SupporterAttrib getCompoundSupporter(int materialItemId)
	{
		ItemCompoundInfoRes.CompoundInfo info = compoundOf(materialItemId);
		return SupporterAttrib.createSupporterAttrib((SupporterInfo)info.charBaseInfo, info.defaultQuality);
	}

	public bool isItemEquiped(InvItemData itemData)
	{
		return equipedItemUniqueIds.Contains(itemData.uniqueId);
	}

	public bool isBattleCharUniqueId(int charUniqueId)
	{
		return battleCharUniqueIds.Contains(charUniqueId);
	}

	public void addUnlockedEffect(int charInfoId)
	{
		// Each id is listed at most once.
		if (!unlockedEffectArray.Contains(charInfoId))
		{
			unlockedEffectArray.Add(charInfoId);
		}
	}

	public StageProgress getStageProcess(int stageId)
	{
		// Null for a stage never played.
		return stageProgressArray.Find(progress => progress.stageId == stageId);
	}

	public bool isStageCleared(int stageId)
	{
		StageProgress progress = getStageProcess(stageId);
		// A stage counts as cleared after at least one win.
		return progress != null && progress.winCount > 0;
	}

	/// <summary>1 when the stage may start; 0 for no stage, -1 while the stage it requires is not
	/// cleared, -2 without the battle energy it costs.</summary>
	public int isStageRequirementPass(StageInfo stageInfo)
	{
		if (stageInfo == null)
		{
			return 0;
		}
		// A required id of 0 or less means the stage needs no other stage.
		if (stageInfo.reqStageId > 0 && !isStageCleared(stageInfo.reqStageId))
		{
			return -1;
		}
		return battleEnergy >= stageInfo.reqEnergy ? 1 : -2;
	}

	/// <summary>Starting a stage costs its battle energy.</summary>
	public void payStageRequirement(StageInfo stageInfo)
	{
		// Energy is taken without a check, so call this only after isStageRequirementPass returned
		// 1.
		removeQuantityResource(QuantityResourceEnum.BATTLE_ENERGY, stageInfo.reqEnergy);
	}
}
