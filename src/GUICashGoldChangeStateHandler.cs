/*
 * Runs a popup that trades between gold coins and cash. In cash mode the player spends gold coins
 * for fixed cash amounts. Otherwise it offers three store products through the payment popup, or a
 * single GOLDCOIN500 offer panel on eligible builds until that product is bought. init starts the
 * store-data load, whose callback fills the per-box product entries; display then picks which
 * panel group is visible and freezes the rest of the GUI. Button presses and clickable drawn
 * images feed the same trade and purchase methods. _productIdentifierPurchasing blocks a second
 * purchase until a payment listener callback clears it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUICashGoldChangeStateHandler : GUIStateHandler, ItemmallPayStateListener
{
    /// <summary>
    /// Invoked by hide so the opener can react to the popup closing; display resets it to null, so
    /// a subscriber must be assigned after each display call.
    /// </summary>
    public static Action OnHideEvent;
    /// <summary>
    /// Optional result callback handed to OfflineManager.purchaseResult in offline mode; when null,
    /// GUIShangChengStateHandler.noticeItemmallResult is used instead. display also resets it.
    /// </summary>
    public static OfflineManager.NoticeItemmallResultDelegate NoticeItemmallEvent;
    /// <summary>
    /// Singleton reference kept by Awake and OnDestroy and exposed through Instance.
    /// </summary>
    private static GUICashGoldChangeStateHandler _instance;

    /// <summary>
    /// The three panel groups are looked up by name in display and stay null until it runs;
    /// ItemmallGold and Cash2Gold are swapped by the exit button.
    /// </summary>
    private GUIMain.GUIComponentGroup _cash2Gold;
    private GUIMain.GUIComponentGroup _gold2Cash;
    private GUIMain.GUIComponentGroup _itemmallGold;
    /// <summary>
    /// Full store list from the load callback; null until a load succeeds, and passed to every
    /// product lookup and to isPurchased.
    /// </summary>
    private List<GameItemmallData.Data> _itemmallDataList;
    /// <summary>
    /// Store entries for getItemmall1, getItemmall2 and getItemmall3 in that order, read by index
    /// 0, 1 and 2 in the Cash2Gold drawing; stays empty if the load reports failure.
    /// </summary>
    private List<GameItemmallData.Data> _3goldcoinItemmallDataList;
    /// <summary>
    /// Identifier of the purchase in flight; while non-null, buyItemmall ignores new requests.
    /// </summary>
    private String _productIdentifierPurchasing;
    /// <summary>
    /// Font for the rebate numbers, taken in init from whichever host handler exists.
    /// </summary>
    private GuiTextureFont _textureFont;
    /// <summary>
    /// Analytics context from display, attached to every click and success event.
    /// </summary>
    private String _popupPlace;
    private String _popupBtn;

    /// <summary>
    /// Keeps the first instance; a later duplicate destroys its whole GameObject, not just this
    /// component, so _instance keeps pointing at the original.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            _instance = this;
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying a rejected duplicate
        // leaves the original reachable.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static GUICashGoldChangeStateHandler Instance
    {
        get
        {
            return _instance;
        }
    }

    public override void init()
    {
        // Created before the load is requested so the drawing code can read Count even before or
        // without a successful callback.
        _3goldcoinItemmallDataList = new List<GameItemmallData.Data>();
        // The main-menu handler's font is preferred; the end-stage handler's quantity font is used
        // only when no main-menu handler exists.
        if (GUIMainEventHandler.Instance != null)
        {
            _textureFont = GUIMainEventHandler.Instance.getGUITextureFont("fontCardNum");
        }
        else if (GUIEndStageEventHandler.Instance != null)
        {
            _textureFont = GUIEndStageEventHandler.Instance._itemQtyFont;
        }

        OfflineManager.Instance.ResourceLoader.loadItemmall(loadItemmallResultInit);
    }

    public override String getName()
    {
        // display looks up this popup's non-freezable group data by this name, so it has to match
        // the name passed to setNonFreezableComponentGroup.
        return "CashGoldChange";
    }

    /// <summary>
    /// Gold-to-cash trade of 10 gold coins for 12000 cash, saved before the popup closes. With
    /// fewer coins nothing is removed and GUIMain.callBuyGoldBox gets this group and button name as
    /// context.
    /// </summary>
    private void buy10000()
    {
        if (Inventory.mainInstance.goldcoin >= 10)
        {
            Inventory.mainInstance.removeQuantityResource(Inventory.QuantityResourceEnum.GOLDCOIN, 10);
            Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.CASH, 12000);
            Inventory.mainInstance.saveGame();
            hide();
        }
        else
        {
            GUIMain.Instance.callBuyGoldBox("Gold2Cash", "buy10000", String.Empty);
        }
    }

    /// <summary>
    /// 200 gold coins for 400000 cash, 2000 cash per coin against 1200 per coin for the 10-coin
    /// trade.
    /// </summary>
    private void buy20000()
    {
        if (Inventory.mainInstance.goldcoin >= 200)
        {
            Inventory.mainInstance.removeQuantityResource(Inventory.QuantityResourceEnum.GOLDCOIN, 200);
            Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.CASH, 400000);
            Inventory.mainInstance.saveGame();
            hide();
        }
        else
        {
            GUIMain.Instance.callBuyGoldBox("Gold2Cash", "buy20000", String.Empty);
        }
    }

    /// <summary>
    /// 500 gold coins for 1100000 cash, 2200 cash per coin.
    /// </summary>
    private void buy50000()
    {
        if (Inventory.mainInstance.goldcoin >= 500)
        {
            Inventory.mainInstance.removeQuantityResource(Inventory.QuantityResourceEnum.GOLDCOIN, 500);
            Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.CASH, 1100000);
            Inventory.mainInstance.saveGame();
            hide();
        }
        else
        {
            GUIMain.Instance.callBuyGoldBox("Gold2Cash", "buy50000", String.Empty);
        }
    }

    /// <summary>
    /// Returns true only when a named button in one of the four groups was handled; anything else
    /// returns false so the press can go elsewhere. In Gold2Cash, buy200000 calls buy20000 and
    /// buy500000 calls buy50000.
    /// </summary>
    public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        if (componentGroup._groupName == "Gold2Cash" || componentGroup._groupName == "Cash2Gold" || componentGroup._groupName == "CashGoldButton" || componentGroup._groupName == "ItemmallGold")
        {
            String name = component._name;
            if (componentGroup._groupName == "Gold2Cash")
            {
                if (name == "buy10000")
                {
                    buy10000();
                    return true;
                }
                if (name == "buy200000")
                {
                    buy20000();
                    return true;
                }
                if (name == "buy500000")
                {
                    buy50000();
                    return true;
                }
            }
            else if (componentGroup._groupName == "Cash2Gold")
            {
                if (name == "buy10Btn")
                {
                    // The click is logged before buyItemmall runs, so it is recorded even when the
                    // request is ignored because a purchase is pending.
                    PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, getItemmall1());
                    buyItemmall(getItemmall1());
                    return true;
                }
                if (name == "buy20Btn")
                {
                    PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, getItemmall2());
                    buyItemmall(getItemmall2());
                    return true;
                }
                if (name == "buy30Btn")
                {
                    PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, getItemmall3());
                    buyItemmall(getItemmall3());
                    return true;
                }
            }
            else if (componentGroup._groupName == "CashGoldButton")
            {
                if (name == "ExitBtn")
                {
                    // Exit from the offer panel steps back to the three-product panel instead of
                    // closing; from any other panel it hides the popup.
                    if (_itemmallGold._visible)
                    {
                        _itemmallGold._visible = false;
                        _cash2Gold._visible = true;
                    }
                    else
                    {
                        hide();
                    }
                    return true;
                }
                if (name == "ShopBtn")
                {
                    // Opens the shop on its gold-coin charge page: in the main scene by switching
                    // state directly, in the end-stage scene by setting the default state and
                    // going back. The popup hides either way.
                    if (GUIMainEventHandler.Instance != null)
                    {
                        GUIStateHandler state = attachComponentTo<GUIShangChengStateHandler>(gameObject);
                        EnterStateStringParam param = new EnterStateStringParam();
                        param._stringParam = "chargeGoldcoin";
                        GUIMainEventHandler.Instance.updateState(state, param);
                    }
                    else if (GUIEndStageEventHandler.Instance != null)
                    {
                        GUIMainEventHandler.DefaultState("chargeGoldcoin");
                        GUIEndStageUpLevelStateHandler.back();
                    }
                    hide();
                    return true;
                }
            }
            else if (componentGroup._groupName == "ItemmallGold" && name == "btnBuy")
            {
                // The offer panel's button buys the same product as the third Cash2Gold box.
                PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, GameConfig.GOLDCOIN500_IDENTIFIER());
                buyItemmall(GameConfig.GOLDCOIN500_IDENTIFIER());
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Custom draw hook: true means the component was drawn or deliberately left blank here, false
    /// lets default drawing proceed. When server data enables image buttons, drawn images also act
    /// as click areas, so purchases can start from drawing as well as from onButtonPressed.
    /// </summary>
    public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        String cpGroupName = componentGroup._groupName;
        String name = component._name;
        Rect position = component._rect;

        if (componentGroup._groupName == "cashGoldcoinBg")
        {
            if (name == "bg")
            {
                // Leaves the current group and resets the matrix so the background covers the
                // whole screen. It then restores the matrix and reopens the group so the
                // surrounding EndGroup stays balanced.
                GUI.EndGroup();
                Matrix4x4 oldMatrix = GUI.matrix;
                GUI.matrix = Matrix4x4.identity;
                Rect newPosition = position;
                newPosition.x = newPosition.y = 0;
                newPosition.width = Screen.width;
                newPosition.height = Screen.height;
                GUI.DrawTexture(newPosition, component._texture2DList[0]);
                GUI.matrix = oldMatrix;
                GUI.BeginGroup(position);

                return true;
            }
        }

        if (componentGroup._groupName == "ItemmallGold")
        {
            if (name == "btnDummyBuy")
            {
                // drawDummyButton is reached only when the pool exists and EnableImgButton is
                // positive; otherwise the short-circuit leaves the image unclickable.
                if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                    GUIMain.Instance.drawDummyButton(position))
                {
                    buyItemmall(GameConfig.GOLDCOIN500_IDENTIFIER());
                }

                return true;
            }
        }
        else if (componentGroup._groupName == "Cash2Gold")
        {
            if (name == "10goldBox")
            {
                if (_3goldcoinItemmallDataList.Count > 0)
                {
                    // Texture 1 is the double-gain variant and texture 0 the normal box.
                    if (_3goldcoinItemmallDataList[0]._enableDoubleGain > 0)
                    {
                        GUI.DrawTexture(position, component._texture2DList[1]);
                    }
                    else
                    {
                        GUI.DrawTexture(position, component._texture2DList[0]);
                    }

                    if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                        GUIMain.Instance.drawDummyButton(position))
                    {
                        PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, getItemmall1());
                        buyItemmall(getItemmall1());
                    }
                }

                return true;
            }
            else if (name == "10goldBoxDouble")
            {
                // Returning false lets default drawing show the double badge only when slot 0 has
                // double gain; true hides it, including before the load fills the list.
                if (_3goldcoinItemmallDataList.Count > 0 && _3goldcoinItemmallDataList[0]._enableDoubleGain > 0)
                {
                    return false;
                }
                return true;
            }
            else if (name == "10goldBoxRebate")
            {
                if (_3goldcoinItemmallDataList.Count > 0)
                {
                    GameItemmallData.Data data = _3goldcoinItemmallDataList[0];
                    // The rebate badge shows its texture and the _giveQty3 number only when that
                    // quantity is positive; otherwise the component is consumed with nothing
                    // drawn.
                    if (data._giveQty3 > 0)
                    {
                        GUI.DrawTexture(position, component._texture2DList[0]);
                        _textureFont.drawString(position, data._giveQty3.ToString(), 1, 1, TextAnchor.MiddleCenter);
                        return true;
                    }
                }
                return true;
            }
            else if (name == "20goldBox")
            {
                if (_3goldcoinItemmallDataList.Count > 1)
                {
                    // Same as the first box, for slot 1.
                    if (_3goldcoinItemmallDataList[1]._enableDoubleGain > 0)
                    {
                        GUI.DrawTexture(position, component._texture2DList[1]);
                    }
                    else
                    {
                        GUI.DrawTexture(position, component._texture2DList[0]);
                    }

                    if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                        GUIMain.Instance.drawDummyButton(position))
                    {
                        PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, getItemmall2());
                        buyItemmall(getItemmall2());
                    }
                }

                return true;
            }
            else if (name == "20goldBoxDouble")
            {
                if (_3goldcoinItemmallDataList.Count > 1 && _3goldcoinItemmallDataList[1]._enableDoubleGain > 0)
                {
                    return false;
                }
                return true;
            }
            else if (name == "20goldBoxRebate")
            {
                if (_3goldcoinItemmallDataList.Count > 0)
                {
                    GameItemmallData.Data data = _3goldcoinItemmallDataList[1];
                    if (data._giveQty3 > 0)
                    {
                        GUI.DrawTexture(position, component._texture2DList[0]);
                        _textureFont.drawString(position, data._giveQty3.ToString(), 1, 1, TextAnchor.MiddleCenter);
                        return true;
                    }
                }
                return true;
            }
            else if (name == "30goldBox")
            {
                if (_3goldcoinItemmallDataList.Count > 1)
                {
                    // Same as the first box, for slot 2.
                    if (_3goldcoinItemmallDataList[2]._enableDoubleGain > 0)
                    {
                        GUI.DrawTexture(position, component._texture2DList[1]);
                    }
                    else
                    {
                        GUI.DrawTexture(position, component._texture2DList[0]);
                    }

                    if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                        GUIMain.Instance.drawDummyButton(position))
                    {
                        PriroNorDLogPlugin.customEventFlow("BuyGoldCoinBtnClick", _popupPlace, _popupBtn, getItemmall3());
                        buyItemmall(getItemmall3());
                    }
                }

                return true;
            }
            else if (name == "30goldBoxDouble")
            {
                if (_3goldcoinItemmallDataList.Count > 2 && _3goldcoinItemmallDataList[2]._enableDoubleGain > 0)
                {
                    return false;
                }
                return true;
            }
            else if (name == "30goldBoxRebate")
            {
                if (_3goldcoinItemmallDataList.Count > 0)
                {
                    GameItemmallData.Data data = _3goldcoinItemmallDataList[2];
                    if (data._giveQty3 > 0)
                    {
                        GUI.DrawTexture(position, component._texture2DList[0]);
                        _textureFont.drawString(position, data._giveQty3.ToString(), 1, 1, TextAnchor.MiddleCenter);
                        return true;
                    }
                }
                return true;
            }
            else if (name == "btnBuy")
            {
                // A server-downloaded buy-button texture wins when present; otherwise the
                // component's own first texture is used, both drawn by helpDrawTextureVibrate.
                if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonData.Texture != null)
                {
                    GUIMain.Instance.helpDrawTextureVibrate(position, ServerDownloadDataPool.Instance.BuyButtonData.Texture);
                }
                else
                {
                    GUIMain.Instance.helpDrawTextureVibrate(position, component._texture2DList[0]);
                }
                
                return true;
            }
        }
        else if (cpGroupName == "Gold2Cash")
        {
            if (name == "buy10000Bg")
            {
                // Trade backgrounds are always drawn and, with image buttons enabled, call the
                // same trade methods as the buttons.
                GUI.DrawTexture(position, component._texture2DList[0]);

                if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                    GUIMain.Instance.drawDummyButton(position))
                {
                    buy10000();
                }
                return true;
            }
            if (name == "buy200000Bg")
            {
                GUI.DrawTexture(position, component._texture2DList[0]);
                
                if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                    GUIMain.Instance.drawDummyButton(position))
                {
                    buy20000();
                }
                return true;
            }
            if (name == "buy500000Bg")
            {
                GUI.DrawTexture(position, component._texture2DList[0]);

                if (ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.BuyButtonRegionData.EnableImgButton > 0 &&
                    GUIMain.Instance.drawDummyButton(position))
                {
                    buy50000();
                }
                return true;
            }
        }

        // Any other group or name falls through to default drawing.
        return false;
    }

    /// <summary>
    /// Requires groups named Cash2Gold, Gold2Cash and ItemmallGold in this popup's data, since
    /// their visibility is set directly after the lookup.
    /// </summary>
    public void display(bool cashMode, String popupPlace, String openBtn)
    {
        // Clears both static callbacks so a subscriber from an earlier opening is not fired for
        // this one.
        OnHideEvent = null;
        NoticeItemmallEvent = null;

        // Exempts this popup's groups from freezing, then freezes the rest of the GUI; hide and
        // buyItemmall lift the freeze.
        GUIMain.Instance.setNonFreezableComponentGroup("CashGoldChange");
        GUIMain.Instance.setFreezeGUI(true);
        GUIMain.NonFreezableGUIComponentGroup nonFreezableComponentGroup = GUIMain.Instance.getNonFreezableGUIComponentGroup(getName());
        GUIComponentGroupData componentGroupData = nonFreezableComponentGroup._guiComponentGroupData;
        GUIMain.GUIComponentGroup[] componentGroupList = componentGroupData._componentGroupdList;
        _popupPlace = popupPlace;
        _popupBtn = openBtn;

        for (int i = 0; i < componentGroupList.Length; i++)
        {
            if (componentGroupList[i]._groupName == "Cash2Gold")
            {
                _cash2Gold = componentGroupList[i];
            }
            else if (componentGroupList[i]._groupName == "Gold2Cash")
            {
                _gold2Cash = componentGroupList[i];
            }
            else if (componentGroupList[i]._groupName == "ItemmallGold")
            {
                _itemmallGold = componentGroupList[i];
            }
        }

        // All panels are hidden first so exactly one set becomes visible below.
        _gold2Cash._visible = false;
        _cash2Gold._visible = false;
        _itemmallGold._visible = false;

        if (cashMode)
        {
            _gold2Cash._visible = true;
        }
        else
        {
            // The offer panel applies only on builds other than the two listed targets and when
            // server data enables the GOLDCOIN500 offer. On such a build, before that product is
            // bought has is false, so ItemmallGold shows and Cash2Gold stays hidden; after
            // purchase the three-product panel shows.
            bool palatformRestriction = GameConfig.GameBuildTarget != GameConfig.BuildTarget.PRIRONOR_CNMOBILE && GameConfig.GameBuildTarget != GameConfig.BuildTarget.PRIRONOR_TELECOM;
            palatformRestriction &= ServerDownloadDataPool.Instance != null && ServerDownloadDataPool.Instance.Goldcoin500Data.Enable > 0;
            if (palatformRestriction)
            {
                bool has = OfflineManager.Instance.isPurchased(GameConfig.GOLDCOIN500_IDENTIFIER(), _itemmallDataList);
                _cash2Gold._visible = has;
                _itemmallGold._visible = !has;
            }
            else
            {
                _cash2Gold._visible = true;
                _itemmallGold._visible = false;
            }
        }
    }

    /// <summary>
    /// On success keeps the full list and appends one looked-up entry per product in
    /// getItemmall1..3 order, which fixes the indices used in drawing; on failure nothing changes.
    /// </summary>
    private void loadItemmallResultInit(bool result, GameItemmallData itemmallData)
    {
        if (result)
        {
            _itemmallDataList = itemmallData._dataList;
            _3goldcoinItemmallDataList.Add(GUIShangChengStateHandler.getItemmallData(getItemmall1(), itemmallData._dataList));
            _3goldcoinItemmallDataList.Add(GUIShangChengStateHandler.getItemmallData(getItemmall2(), itemmallData._dataList));
            _3goldcoinItemmallDataList.Add(GUIShangChengStateHandler.getItemmallData(getItemmall3(), itemmallData._dataList));
        }
    }

    /// <summary>
    /// Product identifiers for the three Cash2Gold boxes, slots 0 to 2; the third is also the offer
    /// panel's product.
    /// </summary>
    public String getItemmall1()
    {
        return GameConfig.GOLDCOIN150_IDENTIFIER();
    }

    public String getItemmall2()
    {
        return GameConfig.GOLDCOIN300_IDENTIFIER();
    }

    public String getItemmall3()
    {
        return GameConfig.GOLDCOIN500_IDENTIFIER();
    }

    /// <summary>
    /// Starts at most one purchase: it returns without action while one is pending, for a null
    /// identifier, or when the identifier is not in the loaded store list. Otherwise it records the
    /// pending identifier and fills a purchase detail from the store entry. It then unfreezes the
    /// GUI and hands the detail to a GUIPopupPaymentStateHandler on this object, with this handler
    /// as listener.
    /// </summary>
    private void buyItemmall(String productIdentifierToBuy)
    {
        if (_productIdentifierPurchasing != null)
        {
            return;
        }
        if (productIdentifierToBuy != null)
        {
            GameItemmallData.Data data = GUIShangChengStateHandler.getItemmallData(productIdentifierToBuy, _itemmallDataList);
            if (data != null)
            {
                _productIdentifierPurchasing = productIdentifierToBuy;
                ItemmallPurchaseDetail itemmallPurchaseDetail = new ItemmallPurchaseDetail();
                itemmallPurchaseDetail._itemmallData = data;
                itemmallPurchaseDetail._itemmallId = data._id;
                itemmallPurchaseDetail._productIdentifier = data._productIdentifier;
                itemmallPurchaseDetail._paycode = data._paycode;
                GUIMain.Instance.setFreezeGUI(false);
                GUIPopupPaymentStateHandler handler = GUIStateHandler.attachComponentTo<GUIPopupPaymentStateHandler>(gameObject);
                handler.purchase(itemmallPurchaseDetail, this);
            }
        }
    }

    /// <summary>
    /// Payment listener callback. Offline builds apply the purchase through
    /// OfflineManager.purchaseResult, with NoticeItemmallEvent if set or the shop's default notice.
    /// Enabled analytics then get the purchase, and clearing the pending identifier last lets a new
    /// purchase start.
    /// </summary>
    public void purchaseSuccessful(ItemmallPurchaseDetail itemmallPurchaseDetail)
    {
        PriroNorDLogPlugin.customEventFlow("BuyGoldSuccess", _popupPlace, _popupBtn, itemmallPurchaseDetail._productIdentifier);

        if (!GameConfig.OnlineMode)
        {
            if (NoticeItemmallEvent != null)
            {
                OfflineManager.Instance.purchaseResult(itemmallPurchaseDetail._productIdentifier, _itemmallDataList, NoticeItemmallEvent);
            }
            else
            {
                OfflineManager.Instance.purchaseResult(itemmallPurchaseDetail._productIdentifier, _itemmallDataList, GUIShangChengStateHandler.noticeItemmallResult);
            }
        }
        if (GameConfig.EnableFlurry)
        {
            Dictionary<String, String> componentAttributes = new Dictionary<String, String>();
            // The item-mall id becomes an attribute key with an empty value.
            componentAttributes.Add(itemmallPurchaseDetail._itemmallId + "", String.Empty);
            FlurryPlugin.logEvent(SceneManager.LogEventEnum.BUY_ITEMMALL.ToString(), componentAttributes);
        }
        if (GameConfig.EnableTalkingData)
        {
            TalkingDataPlugin.buyItemMall((int)GameConfig.GameBuildTarget, itemmallPurchaseDetail._itemmallId, itemmallPurchaseDetail._itemmallData._payRMB, itemmallPurchaseDetail._itemmallData._addGoldcoin, "" + itemmallPurchaseDetail._payMethodId);
        }
        _productIdentifierPurchasing = null;
    }

    public void purchaseCancelled()
    {
        // Clearing the pending identifier lets the purchase buttons work again.
        _productIdentifierPurchasing = null;
    }

    public void purchaseFailed(String error)
    {
        // The error text is not used; only the pending identifier is cleared.
        _productIdentifierPurchasing = null;
    }

    private void hide()
    {
        // Only lifts the freeze and notifies OnHideEvent; no panel visibility is changed here.
        GUIMain.Instance.setFreezeGUI(false);
        if (OnHideEvent != null)
        {
            OnHideEvent();
        }
    }
}
