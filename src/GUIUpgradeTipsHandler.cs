/*
 * Keeps five public flags saying whether a character or weapon upgrade, embedding, refining or
 * compounding is currently possible. init subscribes to Inventory.saveGameEvent, and each save
 * starts the UpdateTips coroutine unless one is already running. UpdateTips waits briefly, makes
 * two wrapper lists mirror the inventory's items and characters, then resets every flag and
 * evaluates each rule in turn. The flags stay false until the first save has been processed.
 * OnDestroy unsubscribes and stops the coroutine.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GUIStateEnum;
using GUIDefinition;
using static GUIMain;

public class GUIUpgradeTipsHandler : GUIStateHandler 
{
	private List<ItemCharSupporterInfo> _itemArray;
	private List<ItemCharSupporterInfo> _charArray;
	
	/// <summary>
	/// Set for the whole run of UpdateTips, so saves arriving during the delay or the checks are
	/// dropped rather than queued.
	/// </summary>
	private bool _updating = false;
	
	public bool _canUpgradeChar = false;
	public bool _canUpgradeWeapon = false;
	public bool _canRefineWeapon = false;
	public bool _canEmbedWeapon = false;
	public bool _canCompound = false;
	
	public override void init()
	{
		_itemArray = new List<ItemCharSupporterInfo>();
		_charArray = new List<ItemCharSupporterInfo>();

		Inventory.saveGameEvent += saveGameEvent;
	}
	
	void OnDestroy()
	{	
		Inventory.saveGameEvent -= saveGameEvent;

		StopAllCoroutines();
	}
	
	public override string getName()
	{
		return "UpgradeTips";
	}
	
	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIComponent component)
	{
		return false;
	}
	
	private void saveGameEvent()
	{
		if(!_updating)
		{
			StartCoroutine(UpdateTips());
		}
	}
	
	private IEnumerator UpdateTips()
	{
		_updating = true;
		
		yield return new WaitForSeconds(0.1f);
		
		List<InvItemData> invItemDataArray = Inventory.mainInstance.invItemDataArray;
		List<CharAttrib> invCharArray = Inventory.mainInstance.charAttribArray;
		
		// Grows or shrinks the wrappers so their indices line up with the inventory list. For
		// example, 3 wrappers and 5 items adds 2, and 5 wrappers and 3 items removes indices 4 and
		// 3. Existing wrappers are reused and only get their data reassigned below.
		if(_itemArray.Count != invItemDataArray.Count)
		{
			for(int i = _itemArray.Count; i < invItemDataArray.Count; ++i)
			{
				_itemArray.Add(new ItemCharSupporterInfo());
			}
			for(int i = _itemArray.Count-1; i >= invItemDataArray.Count; --i)
			{
				_itemArray.RemoveAt(i);
			}
		}
		
		if(_charArray.Count != invCharArray.Count)
		{
			for(int i = _charArray.Count; i < invCharArray.Count; ++i)
			{
				_charArray.Add(new ItemCharSupporterInfo());
			}
			for(int i = _charArray.Count-1; i >= invCharArray.Count; --i)
			{
				_charArray.RemoveAt(i);
			}
		}
		
		for(int i = 0; i < invItemDataArray.Count; ++i)
		{
			_itemArray[i].ItemData = invItemDataArray[i];
		}
		
		for(int i = 0; i < invCharArray.Count; ++i)
		{
			_charArray[i].CharAttrib = invCharArray[i];
		}
		
		// Cleared first so that a condition which stopped holding since the last save no longer
		// shows a tip.
		_canUpgradeChar = false;
		_canUpgradeWeapon = false;
		_canRefineWeapon = false;
		_canEmbedWeapon = false;
		_canCompound = false;
		
		int cash = 0;
		int goldcoin = 0;
		
		//1. upgrade characters or weapon
		foreach(ItemCharSupporterInfo itemInfo in _itemArray)
		{
			// Only the first equipped item that can level up is priced. The loop breaks whether or
			// not cash and goldcoin suffice, so later items are never tried.
			if(Inventory.mainInstance.isItemEquiped(itemInfo.ItemData))
			{
				if(ItemCharSupporterInfo.canUpLevel(itemInfo))
				{
					//also check cash
					GUIQiangFaStateHandler.calcReqCashGoldcoin(itemInfo, out cash, out goldcoin);
				
					if(Inventory.mainInstance.cash >= cash &&
						Inventory.mainInstance.goldcoin >= goldcoin)
					{
						_canUpgradeWeapon = true;
					}
					
					break;
				}
			}
		}
		
		foreach(ItemCharSupporterInfo charInfo in _charArray)
		{
			// Same rule for characters in the battle lineup: only the first one that can level up
			// is priced.
			if(Inventory.mainInstance.isBattleCharUniqueId(charInfo.CharAttrib.charUniqueId))
			{
				if(ItemCharSupporterInfo.canUpLevel(charInfo))
				{
					//also check cash
					GUIQiangFaStateHandler.calcReqCashGoldcoin(charInfo, out cash, out goldcoin);
				
					if(Inventory.mainInstance.cash >= cash &&
						Inventory.mainInstance.goldcoin >= goldcoin)
					{
						_canUpgradeChar = true;
					}
					
					break;
				}
			}
		}
		
		//2. xiangqian - embed into equipped weapon
		
		//2a. check embeddable item exists
		bool hasSlotItem = false;
		foreach(ItemCharSupporterInfo itemInfo in _itemArray)
		{
			if(ItemCharSupporterInfo.canEmbed(itemInfo, InvItemSubClass.WEAPON))
			{
				hasSlotItem = true;
				break;
			}
		}
		
		if(hasSlotItem)
		{
			foreach(ItemCharSupporterInfo itemInfo in _itemArray)
			{
				if(Inventory.mainInstance.isItemEquiped(itemInfo.ItemData))
				{
					if(ItemCharSupporterInfo.canXiangQian(itemInfo))
					{
						// A free slot exists when the slot array is missing, shorter than maxSlot,
						// or has a null entry. For example, maxSlot 3 with 2 filled entries
						// qualifies.
						if(itemInfo.ItemData.slotItemInfos == null || 
							itemInfo.ItemData.slotItemInfos.Length < itemInfo.ItemData.itemInfo.maxSlot)
						{
							_canEmbedWeapon = true;
							break;
						}
						
						for(int i = 0; i < itemInfo.ItemData.slotItemInfos.Length; ++i)
						{
							if(itemInfo.ItemData.slotItemInfos[i] == null)
							{
								_canEmbedWeapon = true;
								break;
							}
						}
						
						if(_canEmbedWeapon)
						{
							break;
						}
					}
				}
			}
		}
		
		//3. refine - trash item
		if(_itemArray.Count >= 2)
		{
			// Needs an equipped EQUIP item that can be refined plus at least one unequipped EQUIP
			// item to consume. The test runs after every item, so their order does not matter. The
			// two-item minimum above follows from this.
			int trashCount = 0;
			bool canRefineWeapon = false;
			foreach(ItemCharSupporterInfo itemInfo in _itemArray)
			{
				if(itemInfo.ItemData.itemInfo.itemClass == InvItemClass.EQUIP)
				{
					if(Inventory.mainInstance.isItemEquiped(itemInfo.ItemData))
					{
						if(ItemCharSupporterInfo.canRefine(itemInfo))
						{
							canRefineWeapon = true;
						}
					}
					else
					{
						++trashCount;
					}
				}
				
				if(trashCount > 0 && canRefineWeapon)
				{
					_canRefineWeapon = true;
					break;
				}
			}
		}
		
		//4. compound - material collection
		foreach(ItemCharSupporterInfo itemInfo in _itemArray)
		{
			// Materials without compound info are skipped. A material is ready when its qty
			// reaches defaultReqCount, or QUALITY_REQ_QTY[0] when defaultReqCount is 0. For
			// example, defaultReqCount 5 needs qty 5.
			if(itemInfo.ItemData.itemInfo.itemClass == InvItemClass.MATERIAL)
			{
				ItemCompoundInfoRes.CompoundInfo compoundInfo = 
				Inventory.mainInstance.itemCompoundInfoRes.getCompoundInfoFromItemInfoId(itemInfo.ItemData.itemInfo.itemId);
				
				if(compoundInfo == null)
				{
					continue;
				}

				//material => qty
				if((compoundInfo.defaultReqCount > 0 && itemInfo.ItemData.qty >= compoundInfo.defaultReqCount) ||
					(compoundInfo.defaultReqCount == 0 && itemInfo.ItemData.qty >= ItemCompoundInfoRes.QUALITY_REQ_QTY[0]))
				{
					_canCompound = true;
					break;
				}
			}
		}
		
		// Reached only after all checks finish; from here the next save event can start a fresh
		// update.
		_updating = false;
	}
}
