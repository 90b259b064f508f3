/*
 * Builds and draws a scrolling list of compound entries, where owned materials are spent to create
 * a character, supporter or item, or to raise an owned one by one quality. init makes one ListInfo
 * per enabled recipe, with a preview object chosen by the material's subclass. changeMode filters
 * these into _displayListInfoArray for the current tab, appends rows for owned instances that can
 * still go up a quality, refreshes counts through updateListInfo, sorts and sizes the scroll
 * group. The draw and button callbacks index that display list by row. A "collect" press runs
 * compoundItem, which edits the inventory and calls changeMode again, so row indexes only hold
 * until the next rebuild.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GUICompoundStateHandler: GUIStateHandler
{
	/// <summary>
	/// One list row. _copyItemCharSupporterInfo is what gets drawn. For upgrade rows,
	/// _invItemCharSupporterInfo is the owned instance that compoundItem raises.
	/// </summary>
	public class ListInfo
	{
		public ItemCompoundInfoRes.CompoundInfo _compoundInfo;
		/// <summary>
		/// On upgrade rows this is a clone with quality one higher, so drawing the preview leaves
		/// the owned instance unchanged.
		/// </summary>
		public ItemCharSupporterInfo _copyItemCharSupporterInfo;
		
		/// <summary>
		/// True for rows that upgrade an owned instance, and false for recipe rows that create a
		/// new one.
		/// </summary>
		public bool _isInvItem;
		public ItemCharSupporterInfo _invItemCharSupporterInfo;
		
		/// <summary>
		/// These four fields are recomputed by updateListInfo, and _canCompound is true when
		/// _ownItemQty is at least _compoundReqQty.
		/// </summary>
		public int _ownItemQty;
		public bool _canCompound;
		public int _compoundReqQty;
		public int _compoundQuality;
	}
	
	public class ListInfoComparer: IComparer<ListInfo>
	{
		/// <summary>
		/// When owned counts are equal and preview levels differ, the higher level sorts first.
		/// Otherwise rows sort by integer percent of the requirement held, highest first, and then
		/// by the smaller requirement.
		/// </summary>
		public int Compare(ListInfo v1, ListInfo v2)
		{
			int v1Level, v2Level;
			if (v1._ownItemQty == v2._ownItemQty)
			{
				v1Level = v1._copyItemCharSupporterInfo.getLevel();
				v2Level = v2._copyItemCharSupporterInfo.getLevel();
				if (v1Level != v2Level)
				{
					return v2Level - v1Level;
				}
			}
			
			// Example: owning 3 of 10 gives 30 and owning 5 of 20 gives 25, so 25 - 30 is negative
			// and the first row sorts ahead.
			v1Level = v1._ownItemQty * 100 / v1._compoundReqQty;
			v2Level = v2._ownItemQty * 100 / v2._compoundReqQty;
			if (v1Level != v2Level)
			{
				return v2Level - v1Level;
			}
			return v1._compoundReqQty - v2._compoundReqQty;
		}
	}
	
	/// <summary>
	/// _listInfoArray holds the fixed recipe rows from init. _displayListInfoArray is rebuilt by
	/// every changeMode, and it is the list that row indexes refer to.
	/// </summary>
	List<ListInfo> _listInfoArray;
	List<ListInfo> _displayListInfoArray;
	
	public enum Mode
	{
		CHAR,
		ITEM,
	}
	Mode _selectedMode;
	
	GUIQiangFaMenuHandler _qiangFaMenuHandler;
	GUICharIconHandler _charIconHandler;
	
	GUIMain.GUIComponentGroup _compoundScrollGroup;
	/// <summary>
	/// When positive, only the row with this index is drawn. Zero or below draws every row.
	/// </summary>
	int _tutorDrawIndex;
	
	public GUICompoundStateHandler()
	{
	}

	public override void init()
	{
		_listInfoArray = new List<ListInfo>();
		_displayListInfoArray = new List<ListInfo>();
		
		_qiangFaMenuHandler = attachComponentTo<GUIQiangFaMenuHandler>(gameObject);
		_charIconHandler = attachComponentTo<GUICharIconHandler>(gameObject);
		
		_compoundScrollGroup = GUIMain.Instance.getGUIComponentGroup("compoundScroll");
		
		foreach (ItemCompoundInfoRes.CompoundInfo compoundInfo
				in Inventory.mainInstance.itemCompoundInfoRes.compoundInfoArray)
		{
			// Disabled recipes never get a row. A material subclass that is not handled logs an
			// error and leaves the preview object empty.
			if (compoundInfo.isDisabled)
			{
				continue;
			}
			
			ListInfo listInfo = new ListInfo();
			listInfo._compoundInfo = compoundInfo;
			listInfo._copyItemCharSupporterInfo = new ItemCharSupporterInfo();
			listInfo._ownItemQty = 0;
			listInfo._isInvItem = false;
			_listInfoArray.Add(listInfo);
			
			// upgrade from material
			int itemId = compoundInfo.reqItemInfo.itemId;
			switch (compoundInfo.reqItemInfo.itemSubClass)
			{
			case InvItemSubClass.MATERIAL_WEAPON:
				listInfo._copyItemCharSupporterInfo.ItemData = Inventory.mainInstance.getCompoundItem(itemId);
				break;
			case InvItemSubClass.MATERIAL_CHAR:
				listInfo._copyItemCharSupporterInfo.CharAttrib = Inventory.mainInstance.getCompoundChar(itemId);
				break;
			case InvItemSubClass.MATERIAL_SUPPORTER:
				listInfo._copyItemCharSupporterInfo.SupporterAttrib = Inventory.mainInstance.getCompoundSupporter(itemId);
				break;
			case InvItemSubClass.MATERIAL_SLOT_ITEM:
				listInfo._copyItemCharSupporterInfo.ItemData = Inventory.mainInstance.getCompoundItem(itemId);
				break;
			default:
				Debug.LogError("no handle: " + itemId);
				break;
			}
		}
		
		// Start on the character tab. Later entries reuse whichever tab was last selected.
		_selectedMode = Mode.CHAR;
	}
	
	public override string getName()
	{
		return "Compound";
	}
	
	public override void enterState(EnterStateParam param)
	{
		_qiangFaMenuHandler.enterState(param);
		_qiangFaMenuHandler.changeMode(GUIQiangFaMenuHandler.Mode.Compound);
		
		_charIconHandler.enterState(param);
		
		// Rebuilds the list on every entry, so owned counts reflect the current inventory.
		changeMode(_selectedMode);
		
		StartCoroutine("popup");
	}
	
	public override void leaveState()
	{
	}
	
	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup,
			int listItemIndex, GUIMain.GUIComponent component)
	{
		String componentGroupName = componentGroup._groupName;
		String componentName = component._name;
		
		if (componentGroupName == "compound")
		{
			if (componentName == "radChar")
			{
				changeMode(Mode.CHAR);
				return true;
			}
			
			if (componentName == "radItem")
			{
				changeMode(Mode.ITEM);
				return true;
			}

			if (componentName == "btnBack")
			{
				GUIStateHandler stateHandler = attachComponentTo<GUIMainStateHandler>(gameObject);
				GUIMainEventHandler.Instance.updateState(stateHandler);
				return true;
			}
		}
		else if (componentGroupName == "compoundScroll")
		{
			if (componentName == "collect")
			{
				// Valid only because the same display list that was drawn is still current.
				ListInfo listInfo = _displayListInfoArray[listItemIndex];
				
				compoundItem(listInfo);
				return true;
			}
		}
		else if (componentGroupName == "qiangFaMenuBtn")
		{
			return _qiangFaMenuHandler.onButtonPressed(componentGroup, listItemIndex, component);
		}
		return false;
	}
	
	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup,
			int listItemIndex, GUIMain.GUIComponent component)
	{
		String componentGroupName = componentGroup._groupName;
		String componentName = component._name;
		
		Rect rect = component._rect;
		
		if (componentGroupName == "compoundScroll")
		{
			// Shifts the template rect by the row index times the per-row delta, so each row's
			// parts line up together.
			rect.x += listItemIndex * componentGroup._listItemDetail._nextItemDeltaX;
			rect.y += listItemIndex * componentGroup._listItemDetail._nextItemDeltaY;
			
			// Rows past the data, or rows other than the tutorial row, are reported as handled so
			// that nothing else draws them.
			if (listItemIndex >= _displayListInfoArray.Count
					|| (_tutorDrawIndex > 0 && _tutorDrawIndex != listItemIndex))
			{
				return true;
			}
			
			ListInfo listInfo = _displayListInfoArray[listItemIndex];
			
			if (componentName == "name")
			{
				GUI.DrawTexture(rect, component._texture2DList[0]);
				
				GUI.Label(rect, listInfo._copyItemCharSupporterInfo.getDisplayName(
						TextResLang.textResInstance), GUIMain._middleCenterLabel);
				return true;
			}
			
			if (componentName == "card")
			{
				_charIconHandler.drawCard(rect, listInfo._copyItemCharSupporterInfo, true, true);
				return true;
			}
			
			if (componentName == "collect")
			{
				// Texture 0 with a live dummy button when there is enough material, and texture 1
				// with no button otherwise. The click is routed through GUIMain back to
				// onButtonPressed.
				if (listInfo._canCompound)
				{
					GUI.DrawTexture(rect, component._texture2DList[0]);
					if (GUIMain.Instance.drawDummyButton(rect))
					{
						GUIMain.Instance.onButtonPressed(componentGroup, listItemIndex, component);
					}
				}
				else
				{
					GUI.DrawTexture(rect, component._texture2DList[1]);
				}
				return true;
			}
			
			if (componentName == "collectQty")
			{
				// Shows owned over required, for example "3/10".
				GUI.Label(rect, string.Format("{0}/{1}", listInfo._ownItemQty,
						listInfo._compoundReqQty), GUIMain._middleRightNumLabel);
				return true;
			}
			
			if (componentName == "btnTips")
			{
				if (listInfo._copyItemCharSupporterInfo != null)
				{
					GUIStyle guiStyle = GUIMain.Instance.getGUIStyle();
					guiStyle.normal.background = component._texture2DList[0];
					guiStyle.active.background = component._texture2DList[1];
					if (GUI.Button(rect, string.Empty, guiStyle))
					{
						GUIMain.Instance.playButtonSound();
						GUIPopupCardStateHandler.Instance.display(listInfo._copyItemCharSupporterInfo);
					}
				}
				return true;
			}
		}
		else if (componentGroupName == "compound")
		{
			if (componentName == "tap")
			{
				// The tab highlight moves 171 px per mode value, so CHAR is at offset 0 and ITEM
				// at 171.
				rect.x += (int)_selectedMode * 171;
				GUI.DrawTexture(rect, component._texture2DList[0]);
				return true;
			}
		}
		else if (componentGroupName == "qiangFaMenuBtn")
		{
			return _qiangFaMenuHandler.onDummyDrawComponent(componentGroup, listItemIndex, component);
		}
		return false;
	}
	
	/// <summary>
	/// The CHAR tab lists every char or supporter recipe even when none of its material is owned,
	/// while the ITEM tab lists only item recipes whose material count is above zero. Next, each
	/// listed recipe without a fixed defaultReqCount adds one row per matching owned instance below
	/// the top quality, previewing quality + 1. Afterwards the list is sorted, the scroll item
	/// count is set and the scroll position is fixed.
	/// </summary>
	void changeMode(Mode mode, bool resetScrollPos = true)
	{
		_selectedMode = mode;
		_displayListInfoArray.Clear();
		
		switch (mode)
		{
		case Mode.CHAR:
			foreach (ListInfo listInfo in _listInfoArray)
			{
				if (listInfo._copyItemCharSupporterInfo._isChar
						|| listInfo._copyItemCharSupporterInfo._isSupporter)
				{
					updateListInfo(listInfo);
					_displayListInfoArray.Add(listInfo);
				}
			}
			
			// next level upgrade
			for (int i = _displayListInfoArray.Count, j = 0; j < i; j++)
			{
				ListInfo listInfo = _displayListInfoArray[j];
				if (listInfo._compoundInfo.defaultReqCount > 0) continue;
				
				foreach (CharAttrib charAttrib in Inventory.mainInstance.charAttribArray)
				{
					if (charAttrib.charInfo.charInfoId == listInfo._compoundInfo.charBaseInfo.charInfoId
							&& charAttrib.quality < ItemCompoundInfoRes.QUALITY_REQ_QTY.Length - 1)
					{
						ListInfo nextListInfo = new ListInfo();
						_displayListInfoArray.Add(nextListInfo);
						nextListInfo._compoundInfo = listInfo._compoundInfo;
						
						nextListInfo._isInvItem = true;
						nextListInfo._invItemCharSupporterInfo = new ItemCharSupporterInfo();
						nextListInfo._invItemCharSupporterInfo.CharAttrib = charAttrib;
						
						nextListInfo._copyItemCharSupporterInfo = new ItemCharSupporterInfo();
						// Clone first so that raising the preview's quality does not touch the
						// owned character.
						nextListInfo._copyItemCharSupporterInfo.CharAttrib = charAttrib.Clone();
						nextListInfo._copyItemCharSupporterInfo.CharAttrib.quality = charAttrib.quality + 1;
						updateListInfo(nextListInfo);
					}
				}

				foreach (SupporterAttrib supporterAttrib in Inventory.mainInstance.supporterAttribArray)
				{
					if (supporterAttrib.supporterInfo.charInfoId == listInfo._compoundInfo.charBaseInfo.charInfoId
							&& supporterAttrib.quality < ItemCompoundInfoRes.QUALITY_REQ_QTY.Length - 1)
					{
						ListInfo nextListInfo = new ListInfo();
						_displayListInfoArray.Add(nextListInfo);
						nextListInfo._compoundInfo = listInfo._compoundInfo;

						nextListInfo._isInvItem = true;
						nextListInfo._invItemCharSupporterInfo = new ItemCharSupporterInfo();
						nextListInfo._invItemCharSupporterInfo.SupporterAttrib = supporterAttrib;
						
						nextListInfo._copyItemCharSupporterInfo = new ItemCharSupporterInfo();
						nextListInfo._copyItemCharSupporterInfo.SupporterAttrib = supporterAttrib.Clone();
						nextListInfo._copyItemCharSupporterInfo.SupporterAttrib.quality = supporterAttrib.quality + 1;
						updateListInfo(nextListInfo);
					}
				}
			}
			break;
			
		case Mode.ITEM:
			foreach (ListInfo listInfo in _listInfoArray)
			{
				if (listInfo._copyItemCharSupporterInfo._isItem)
				{
					updateListInfo(listInfo);
					// The count check runs after updateListInfo, because that call is what sets
					// _ownItemQty.
					if (listInfo._ownItemQty > 0)
					{
						_displayListInfoArray.Add(listInfo);
					}
				}
			}
			
			// next level upgrade
			for (int i = _displayListInfoArray.Count, j = 0; j < i; j++)
			{
				ListInfo listInfo = _displayListInfoArray[j];
				if (listInfo._compoundInfo.defaultReqCount > 0) continue;
				
				foreach (InvItemData invItemData in Inventory.mainInstance.invItemDataArray)
				{
					if (invItemData.itemInfo == listInfo._compoundInfo.itemInfo
							&& invItemData.quality < ItemCompoundInfoRes.QUALITY_REQ_QTY.Length - 1)
					{
						ListInfo nextListInfo = new ListInfo();
						_displayListInfoArray.Add(nextListInfo);
						nextListInfo._compoundInfo = listInfo._compoundInfo;
						
						nextListInfo._isInvItem = true;
						nextListInfo._invItemCharSupporterInfo = new ItemCharSupporterInfo();
						nextListInfo._invItemCharSupporterInfo.ItemData = invItemData;
						
						nextListInfo._copyItemCharSupporterInfo = new ItemCharSupporterInfo();
						nextListInfo._copyItemCharSupporterInfo.ItemData = invItemData.Clone();
						nextListInfo._copyItemCharSupporterInfo.ItemData.quality = invItemData.quality + 1;
						updateListInfo(nextListInfo);
					}
				}
			}
			break;
		}
		
		if (_displayListInfoArray.Count > 1)
		{
			_displayListInfoArray.Sort(new ListInfoComparer());
		}
		
		// Tells the scroll group how many rows to iterate, which matches the length of the display
		// list.
		_compoundScrollGroup._listItemDetail._curItemCount = _displayListInfoArray.Count;
		
		GUIMain.Instance.fixScrollPos(_compoundScrollGroup, resetScrollPos);
	}
	
	public void updateListInfo(ListInfo listInfo)
	{
		// Slot-item results always use the item's maxQuality. Upgrade rows use the preview
		// quality, which is already one higher, and recipe rows use defaultQuality. A recipe row
		// with a positive defaultReqCount requires that count, and every other row requires
		// QUALITY_REQ_QTY at the chosen quality. For example, upgrading an owned quality-2
		// instance previews 3 and requires QUALITY_REQ_QTY[3].
		listInfo._ownItemQty = Inventory.mainInstance.getItemQtyX(listInfo._compoundInfo.reqItemInfo.itemId);
		if (listInfo._compoundInfo.itemInfo != null
					&& listInfo._compoundInfo.itemInfo.itemSubClass == InvItemSubClass.SLOT_ITEM)
		{
			listInfo._compoundQuality = listInfo._compoundInfo.itemInfo.maxQuality;
		}
		else
		{
			listInfo._compoundQuality = listInfo._isInvItem ? listInfo._copyItemCharSupporterInfo.getQuality()
				: listInfo._compoundInfo.defaultQuality;
		}
		listInfo._compoundReqQty = !listInfo._isInvItem
				&& listInfo._compoundInfo.defaultReqCount > 0
				? listInfo._compoundInfo.defaultReqCount
				: ItemCompoundInfoRes.QUALITY_REQ_QTY[listInfo._compoundQuality];
		listInfo._canCompound = listInfo._ownItemQty >= listInfo._compoundReqQty;
	}
	
	/// <summary>
	/// Returns the highest quality among owned instances of itemInfo that are no higher than
	/// limitQuality, or -1 if no instance qualifies.
	/// </summary>
	public int getItemMaxQuality(InvItemInfo itemInfo, int limitQuality)
	{
		int maxQuality = -1;
		foreach (InvItemData invItemData in Inventory.mainInstance.invItemDataArray)
		{
			if (invItemData.itemInfo == itemInfo
					&& invItemData.quality <= limitQuality
					&& invItemData.quality > maxQuality)
			{
				maxQuality = invItemData.quality;
			}
		}
		return maxQuality;
	}
	
	void compoundItem(ListInfo listInfo)
	{
		// Rechecks the live inventory count, and acts only when that count suffices and the game
		// is not in online mode; otherwise the press does nothing. It removes the required
		// material, then either raises the owned instance's quality by one or adds one new
		// instance at _compoundQuality through OfflineManager. After that it saves, logs when
		// analytics is enabled and queues a popup.
		InvItemInfo reqItemInfo = listInfo._compoundInfo.reqItemInfo;
		int reqQty = listInfo._compoundReqQty;
		int quality = listInfo._compoundQuality;
		
		int itemQty = Inventory.mainInstance.getItemQtyX(reqItemInfo.itemId);
		if (itemQty >= reqQty && !GameConfig.OnlineMode)
		{
			Inventory.mainInstance.removeInvItemQty(reqItemInfo, reqQty);
			
			// textInfo appears only in the popup for new instances.
			String textInfo = String.Format(TextResLang.get(
					GameConfig.TextResGroupEnum.Popup, 154), quality + 1); 
			String nameInfo = string.Empty;
			if (listInfo._copyItemCharSupporterInfo._isItem)
			{
				if (listInfo._isInvItem)
				{
					listInfo._invItemCharSupporterInfo.ItemData.quality++;
				}
				else
				{
					OfflineManager.Instance.addItemCharSupporter("item", listInfo._compoundInfo.itemInfo.itemId, quality, 1);
				}
				nameInfo = TextResLang.get(GameConfig.TextResGroupEnum.Item,
						listInfo._compoundInfo.itemInfo.itemNameId);
			}
			else if (listInfo._copyItemCharSupporterInfo._isChar)
			{
				if (listInfo._isInvItem)
				{
					listInfo._invItemCharSupporterInfo.CharAttrib.quality++;
				}
				else
				{
					OfflineManager.Instance.addItemCharSupporter("char", listInfo._compoundInfo.charBaseInfo.charInfoId, quality, 1);
				}

				nameInfo = TextResLang.get(GameConfig.TextResGroupEnum.Char,
						listInfo._compoundInfo.charBaseInfo.charNickNameId);
			}
			else if (listInfo._copyItemCharSupporterInfo._isSupporter)
			{
				if (listInfo._isInvItem)
				{
					listInfo._invItemCharSupporterInfo.SupporterAttrib.quality++;
				}
				else
				{
					OfflineManager.Instance.addItemCharSupporter("supporter", listInfo._compoundInfo.charBaseInfo.charInfoId, quality, 1);
				}

				nameInfo = TextResLang.get(GameConfig.TextResGroupEnum.Char,
						listInfo._compoundInfo.charBaseInfo.charNickNameId);
			}
			
			Inventory.mainInstance.saveGame();
			
			if (GameConfig.EnableFlurry)
			{
				Dictionary<string, string> logParam = new Dictionary<string, string> ();
				logParam.Add(nameInfo, (quality + 1).ToString());
				FlurryPlugin.logEvent(SceneManager.LogEventEnum.COMPOUND_ITEM.ToString (), logParam);
			}
			
			PopupInfo popupInfo = PopupInfo.Create(null, "CompoundOK", listInfo._isInvItem
					? String.Format(TextResLang.get(GameConfig.TextResGroupEnum.Popup,
							136), quality, nameInfo, quality + 1)
					: string.Format(
					TextResLang.get(GameConfig.TextResGroupEnum.Popup, 51),
					textInfo + nameInfo, 1),
					PopupType.MANUAL_CANCEL, PopupButtonType.OK,
					PopupButtonType.NONE, 2.0f);
			GUIPopupStateHandler.Instance.addPopup(popupInfo);
			
			// Rebuilds the rows on the same tab, so counts, upgrade rows and indexes follow the
			// changed inventory.
			changeMode(_selectedMode);
		}
	}
	
	public void setTutorMode(int materialItemId)
	{
		// Switches the radio to the item tab and rebuilds the list. If a row for this material can
		// be compounded, the scroll resets and then moves left by index times the row width; for
		// example, index 2 with a 200 px delta scrolls by -400.
		GUIMain.GUIComponentGroup componentGroup = GUIMain.Instance.getGUIComponentGroup("compound");
		GUIMain.Instance.selectGUIComponent(componentGroup, "radItem");
		
		changeMode(Mode.ITEM);
		
		int index = getTutorDrawIndex(materialItemId);
		if (index != -1)
		{
			GUIMain.Instance.fixScrollPos(_compoundScrollGroup, true);
			GUIMain.Instance.onScroll(_compoundScrollGroup, -index * _compoundScrollGroup._listItemDetail._nextItemDeltaX, 0);
		}
	}
	
	/// <summary>
	/// Returns the first display row that uses this material and can be compounded, or -1 if there
	/// is none.
	/// </summary>
	public int getTutorDrawIndex(int materialItemId)
	{
		int index = -1;
		for (int i = 0; i < _displayListInfoArray.Count; i++)
		{
			if (_displayListInfoArray[i]._compoundInfo.reqItemInfo.itemId == materialItemId
					&& _displayListInfoArray[i]._canCompound)
			{
				index = i;
				break;
			}
		}
		return index;
	}
	
	public void setTutorDrawIndex(int tutorDrawIndex)
	{
		_tutorDrawIndex = tutorDrawIndex;
	}
	
	IEnumerator popup()
	{
		// Waits one frame before showing the entry gift popup.
		yield return 0;
		
		GUIPopupGiftStateHandler popupGift = attachComponentTo<GUIPopupGiftStateHandler>(gameObject);
		popupGift.display("enter_compound", false);
	}
}
