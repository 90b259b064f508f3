using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One of an item, a character or a supporter, as the lists, cards and sort popup show them.
/// </summary>
public class ItemCharSupporterInfo
{
	public bool _isItem;
	public bool _isChar;
	public bool _isSupporter;
	InvItemData _itemData;
	CharAttrib _charAttrib;
	SupporterAttrib _supporterAttrib;

	public InvItemData ItemData
	{
		get { return _itemData; }
		set { clear(); _itemData = value; _isItem = value != null; }
	}

	public CharAttrib CharAttrib
	{
		get { return _charAttrib; }
		set { clear(); _charAttrib = value; _isChar = value != null; }
	}

	public SupporterAttrib SupporterAttrib
	{
		get { return _supporterAttrib; }
		set { clear(); _supporterAttrib = value; _isSupporter = value != null; }
	}

	void clear()
	{
		_itemData = null;
		_charAttrib = null;
		_supporterAttrib = null;
		_isItem = _isChar = _isSupporter = false;
	}

	public int getLevel()
	{
		return _isItem ? _itemData.level : _isChar ? _charAttrib.level : _supporterAttrib.level;
	}

	public int getQuality()
	{
		return _isItem ? _itemData.quality : _isChar ? _charAttrib.quality : _supporterAttrib.quality;
	}

	public int getRare()
	{
		return _isItem ? _itemData.itemInfo.rare : _isChar ? _charAttrib.charInfo.rare : _supporterAttrib.supporterInfo.rare;
	}

	int getInfoId()
	{
		return _isItem ? _itemData.itemInfo.itemId : _isChar ? _charAttrib.charInfo.charInfoId : _supporterAttrib.supporterInfo.charInfoId;
	}

	/// <summary>Stacking items have no quality of their own.</summary>
	public bool canDisplayQuality()
	{
		return !_isItem || !InvItemInfo.isQtyItem(_itemData.itemInfo.itemClass);
	}

	public bool canDisplayRare()
	{
		return getRare() > 0;
	}

	public string getDisplayName(TextResLang textRes)
	{
		return _isItem ? textRes.getText(GameConfig.TextResGroupEnum.Item, _itemData.itemInfo.itemNameId)
			: textRes.getText(GameConfig.TextResGroupEnum.Char, _isChar ? _charAttrib.charInfo.charNickNameId : _supporterAttrib.supporterInfo.charNickNameId);
	}

	/// <summary>The icon: a blank placeholder named after the item, character or supporter.</summary>
	public Texture2D getDisplayIcon()
	{
		Texture2D icon = new Texture2D(96, 96);
		icon.name = "icon" + getInfoId();
		return icon;
	}

	public static bool canDisplayPopupCard(ItemCharSupporterInfo info)
	{
		return info != null && (info._isItem || info._isChar || info._isSupporter);
	}

	/// <summary>Sorts in place, keeping the order of entries the comparer finds equal.</summary>
	public static void Sort(List<ItemCharSupporterInfo> list, IComparer<ItemCharSupporterInfo> comparer)
	{
		List<ItemCharSupporterInfo> sorted = list.OrderBy(info => info, comparer).ToList();
		list.Clear();
		list.AddRange(sorted);
	}

	/// <summary>Characters, then supporters, then items by class, kind and id.</summary>
	public class TypeComparer : IComparer<ItemCharSupporterInfo>
	{
		public int Compare(ItemCharSupporterInfo v1, ItemCharSupporterInfo v2)
		{
			int result = typeRank(v1) - typeRank(v2);
			return result != 0 ? result : v1.getInfoId() - v2.getInfoId();
		}

		static int typeRank(ItemCharSupporterInfo v)
		{
			return v._isChar ? 0 : v._isSupporter ? 1 : 2 + (int)v._itemData.itemInfo.itemClass * 100 + (int)v._itemData.itemInfo.itemSubClass;
		}
	}

	/// <summary>What is equipped or in battle first, then by type.</summary>
	public class EquipedComparer : IComparer<ItemCharSupporterInfo>
	{
		public int Compare(ItemCharSupporterInfo v1, ItemCharSupporterInfo v2)
		{
			int result = (isEquiped(v2) ? 1 : 0) - (isEquiped(v1) ? 1 : 0);
			return result != 0 ? result : new TypeComparer().Compare(v1, v2);
		}

		static bool isEquiped(ItemCharSupporterInfo v)
		{
			return v._isItem ? Inventory.mainInstance.isItemEquiped(v._itemData)
				: v._isChar && Inventory.mainInstance.isBattleCharUniqueId(v._charAttrib.charUniqueId);
		}
	}

	public class QualityDecendingComparer : IComparer<ItemCharSupporterInfo>
	{
		public int Compare(ItemCharSupporterInfo v1, ItemCharSupporterInfo v2)
		{
			return v2.getQuality() - v1.getQuality();
		}
	}

	public class QualityAscendingComparer : IComparer<ItemCharSupporterInfo>
	{
		public int Compare(ItemCharSupporterInfo v1, ItemCharSupporterInfo v2)
		{
			return v1.getQuality() - v2.getQuality();
		}
	}

	public class LevelDecendingComparer : IComparer<ItemCharSupporterInfo>
	{
		public int Compare(ItemCharSupporterInfo v1, ItemCharSupporterInfo v2)
		{
			return v2.getLevel() - v1.getLevel();
		}
	}

	public class LevelAscendingComparer : IComparer<ItemCharSupporterInfo>
	{
		public int Compare(ItemCharSupporterInfo v1, ItemCharSupporterInfo v2)
		{
			return v1.getLevel() - v2.getLevel();
		}
	}

	/// <summary>A character, or an equipment piece, below its top level.</summary>
	public static bool canUpLevel(ItemCharSupporterInfo info)
	{
		if (info._isChar)
		{
			return info._charAttrib.level < info._charAttrib.charInfo.maxLevel;
		}
		return info._isItem && info._itemData.itemInfo.itemClass == InvItemClass.EQUIP && info._itemData.level < info._itemData.itemInfo.maxLevel;
	}

	/// <summary>A slot item, which can be embedded into equipment of that kind.</summary>
	public static bool canEmbed(ItemCharSupporterInfo info, InvItemSubClass targetSubClass)
	{
		return info._isItem && info._itemData.itemInfo.itemSubClass == InvItemSubClass.SLOT_ITEM && targetSubClass == InvItemSubClass.WEAPON;
	}

	/// <summary>Equipment with slots to embed into.</summary>
	public static bool canXiangQian(ItemCharSupporterInfo info)
	{
		return info._isItem && info._itemData.itemInfo.itemClass == InvItemClass.EQUIP && info._itemData.itemInfo.maxSlot > 0;
	}

	/// <summary>Equipment below its top quality, which refining other equipment raises.</summary>
	public static bool canRefine(ItemCharSupporterInfo info)
	{
		return info._isItem && info._itemData.itemInfo.itemClass == InvItemClass.EQUIP && info._itemData.quality < info._itemData.itemInfo.maxQuality;
	}
}
