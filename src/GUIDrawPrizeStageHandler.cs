/*
 * Runs a daily prize draw screen. Its prizes come from a fixed table of twenty entries in four
 * tiers of five, and today's draw count picks the tier. The drawing callback shows the current
 * tier's five prizes and only the draw button that matches the count, and the press callback sends
 * those buttons to drawPrize. drawPrize checks the price through canDrawPrize, picks one entry by
 * weighted random choice, stores it in _drawInfo and shows the popup group, whose icon then
 * renders that stored entry. In offline mode drawPrize also grants the prize, charges the price,
 * advances the count and saves. While the popup group is visible, presses on the main screen are
 * ignored and its live buttons become static textures.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIDrawPrizeStageHandler : GUIStateHandler, PopupHandler
{
    /// <summary>
    /// Holds one prize-table entry. For item, char and supporter types it builds the
    /// ItemCharSupporterInfo used to draw the icon and quality. Any other type, such as cash,
    /// leaves _itemCharSupporterInfo null, and the drawing code then falls back to the cash
    /// texture.
    /// </summary>
    public class DrawInfo
    {
        public string _type;
        public int _itemOrCharInfoId;
        public int _qty;
        public int _quality;
        /// <summary>
        /// Relative weight within its tier. drawPrize adds up the five weights of the tier and
        /// picks against that sum, so a tier's weights need not add to 100.
        /// </summary>
        public int _probability;
        public ItemCharSupporterInfo _itemCharSupporterInfo;

        /// <summary>
        /// Reads lookup tables from Inventory.mainInstance while it runs, so the table in init can
        /// only be built once that instance and its info resources are set up.
        /// </summary>
        public DrawInfo(string type, int itemOrCharInfoId, int qty, int quality, int probability)
        {
            _type = type;
            _itemOrCharInfoId = itemOrCharInfoId;
            _qty = qty;
            _quality = quality;
            _probability = probability;

            // Type strings are compared exactly and case-sensitively, so "Item" would build no
            // info and would be treated like cash when drawn.
            if (_type == "item")
            {
                InvItemInfo invItemInfo = Inventory.mainInstance.invItemInfoRes.getItemInfo(_itemOrCharInfoId);
                InvItemData invItemData = InvItemData.createItemData(invItemInfo, _qty, _quality);
                _itemCharSupporterInfo = new ItemCharSupporterInfo();
                _itemCharSupporterInfo.ItemData = invItemData;
            }
            else if (_type == "char")
            {
                CharInfo charInfo = Inventory.mainInstance.charInfoRes.getCharInfo(_itemOrCharInfoId);
                CharAttrib charAttrib = CharAttrib.createCharAttrib(charInfo, _quality);
                _itemCharSupporterInfo = new ItemCharSupporterInfo();
                _itemCharSupporterInfo.CharAttrib = charAttrib;
            }
            else if (_type == "supporter")
            {
                SupporterInfo supporterInfo = Inventory.mainInstance.supporterInfoRes.getSupporterInfo(itemOrCharInfoId);
                SupporterAttrib supporterAttrib = SupporterAttrib.createSupporterAttrib(supporterInfo, _quality);
                _itemCharSupporterInfo = new ItemCharSupporterInfo();
                _itemCharSupporterInfo.SupporterAttrib = supporterAttrib;
            }
        }
    }

    /// <summary>
    /// Flat table read as tierStart + slot. Both the display and drawPrize read indexes up to 19,
    /// so it must hold four tiers of five in the order init adds them.
    /// </summary>
    List<DrawInfo> _drawInfoList;
    GuiTextureFont _guiTextureFont;

    bool _displayPopup = false;
    /// <summary>
    /// The prize from the latest draw, shown by the popup icon. It stays null until the first draw,
    /// and while it is null the popup icon draws nothing.
    /// </summary>
    DrawInfo _drawInfo;
    /// <summary>
    /// Popup shown after a draw. Its _visible flag is the shared switch that the press and draw
    /// callbacks check to lock the main screen.
    /// </summary>
    GUIMain.GUIComponentGroup _drawPrizePopupGroup;


    public GUIDrawPrizeStageHandler()
    {
    }

    public override void init()
    {
        // Both lookups happen here, so enterState and both callbacks depend on init having run
        // first.
        _drawPrizePopupGroup = GUIMain.Instance.getGUIComponentGroup("drawPrizePopup");
        _guiTextureFont = GUIMainEventHandler.Instance.getGUITextureFont("fontCardNum");
        // Each tier's weights add to 100 here, so a weight reads directly as a percent chance. For
        // example, the character in tier 0 has weight 5, which is 5 draws in 100.
        _drawInfoList = new List<DrawInfo>();
        //0
        _drawInfoList.Add(new DrawInfo("item", 4213, 5, 0, 35));
        _drawInfoList.Add(new DrawInfo("item", 4213, 10, 0, 25));
        // Cash entries use 0 as the id and put the amount in qty, and the constructor builds no
        // ItemCharSupporterInfo for them.
        _drawInfoList.Add(new DrawInfo("cash", 0, 2000, 0, 20));
        _drawInfoList.Add(new DrawInfo("item", 4051, 1, 0, 15));
        _drawInfoList.Add(new DrawInfo("char", 1007, 1, 2, 5));
        //1
        _drawInfoList.Add(new DrawInfo("item", 4213, 5, 0, 40));
        _drawInfoList.Add(new DrawInfo("cash", 0, 2000, 0, 30));
        _drawInfoList.Add(new DrawInfo("item", 4213, 10, 0, 15));
        _drawInfoList.Add(new DrawInfo("item", 4091, 1, 0, 10));
        _drawInfoList.Add(new DrawInfo("char", 1004, 1, 2, 5));
        //2
        _drawInfoList.Add(new DrawInfo("item", 4213, 5, 0, 40));
        _drawInfoList.Add(new DrawInfo("item", 4213, 10, 0, 30));
        _drawInfoList.Add(new DrawInfo("cash", 0, 2000, 0, 15));
        _drawInfoList.Add(new DrawInfo("item", 4057, 1, 1, 10));
        _drawInfoList.Add(new DrawInfo("char", 1028, 1, 2, 5));
        //3
        _drawInfoList.Add(new DrawInfo("cash", 0, 5000, 0, 45));
        _drawInfoList.Add(new DrawInfo("item", 4035, 10, 0, 25));
        _drawInfoList.Add(new DrawInfo("cash", 0, 30000, 0, 15));
        _drawInfoList.Add(new DrawInfo("item", 4073, 1, 2, 10));
        _drawInfoList.Add(new DrawInfo("char", 1025, 1, 3, 5));
    }

    public override string getName()
    {
        return "DrawPrize";
    }

    /// <summary>
    /// Hides the popup on entry, so coming back to this state always starts on the main screen,
    /// even if it was left with the popup open.
    /// </summary>
    public override void enterState(EnterStateParam param)
    {
        _drawPrizePopupGroup._visible = false;
    }

    public override void leaveState()
    {
    }

    /// <summary>
    /// Returns true for every button name it owns, including presses it deliberately ignores, and
    /// false for anything else.
    /// </summary>
    public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        string groupName = componentGroup._groupName;
        string componentName = component._name;

        if (groupName == "drawPrize")
        {
            if (componentName == "btnBack")
            {
                // While the popup is open, the press is consumed but does nothing, so buttons
                // behind the popup cannot fire.
                if (_drawPrizePopupGroup._visible)
                {
                    return true;
                }

                // Leaves this screen by attaching a GUIActivityStateHandler to the same game
                // object and switching to it.
                GUIStateHandler handler = GUIStateHandler.attachComponentTo<GUIActivityStateHandler>(this.gameObject);
                GUIMainEventHandler.Instance.updateState(handler, null);

                return true;
            }

            // All four buttons call the same drawPrize. The tier and price come from
            // dayDrawPrizeCount, not from which button was pressed, and only the button matching
            // that count is drawn.
            if (componentName == "btnDraw1" || componentName == "btnDraw2" || componentName == "btnDraw3" || componentName == "btnDraw4")
            {
                if (_drawPrizePopupGroup._visible)
                {
                    return true;
                }

                drawPrize();

                return true;
            }
        }
        else if (groupName == "drawPrizePopup")
        {
            if (componentName == "btnBack")
            {
                _drawPrizePopupGroup._visible = false;

                return true;
            }

            // Hides the popup first, then calls drawPrize by name after 0.5 seconds. Because the
            // call is by string, renaming drawPrize would stop it from reaching the method.
            if (componentName == "btnDraw2" || componentName == "btnDraw3" || componentName == "btnDraw4")
            {
                _drawPrizePopupGroup._visible = false;
                Invoke("drawPrize", 0.5f);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ignores both arguments and reports every popup button as handled.
    /// </summary>
    public bool onPopupButtonPressed(string popupId, PopupButtonType buttonType)
    {
        return true;
    }

    /// <summary>
    /// Returns true for each component it owns, even when it draws nothing, as with a draw button
    /// whose count does not match.
    /// </summary>
    public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
    {
        string groupName = componentGroup._groupName;
        string componentName = component._name;
        Rect guiRect = component._rect;

        if (groupName == "drawPrize")
        {
            if (componentName == "icon")
            {
                // Uses the same capped formula as drawPrize, so the row shows exactly the five
                // entries a draw can pick. In offline mode the count rises after a draw, so the
                // row moves to the next tier while the popup still shows the prize just won.
                int tierStart = Mathf.Min(15, Inventory.mainInstance.dayDrawPrizeCount * 5);

                for (int i = 0; i < 5; ++i)
                {
                    Rect iconRect = guiRect;
                    // The five slots sit 120 pixels apart, starting at the component's own rect.
                    iconRect.x += i * 120;

                    // Texture 0 is the slot frame under each prize, texture 2 is the cash icon and
                    // texture 3 is one quality star.
                    GUI.DrawTexture(iconRect, component._texture2DList[0]);

                    DrawInfo drawInfo = _drawInfoList[tierStart + i];
                    ItemCharSupporterInfo itemCharSupporterInfo = drawInfo._itemCharSupporterInfo;
                    if (itemCharSupporterInfo != null)
                    {
                        GUI.DrawTexture(iconRect, itemCharSupporterInfo.getDisplayIcon());
                    
                        if (itemCharSupporterInfo.canDisplayQuality())
                        {
                            int quality = itemCharSupporterInfo.getQuality();
                            Rect qualityRect = iconRect;
                            // Centres quality + 1 stars spaced 15 apart. If the rect were 100 wide
                            // with quality 2: (100 - 45) / 2 - 6 = 21.5, so the three stars start
                            // at offsets 21.5, 36.5 and 51.5.
                            qualityRect.x += (guiRect.width - (quality + 1) * 15) / 2.0f - 6;
                            qualityRect.y += 65;
                            qualityRect.width = 20;
                            qualityRect.height = 18;

                            for (int j = 0; j <= quality; ++j)
                            {
                                GUI.DrawTexture(qualityRect, component._texture2DList[3]);
                                qualityRect.x += 15;
                            }
                        }

                        // Tapping a prize opens its card detail, but only while the popup is
                        // hidden, so the row cannot be used behind it.
                        if (!_drawPrizePopupGroup._visible && GUIMain.Instance.drawDummyButton(iconRect))
                        {
                            GUIPopupCardStateHandler.Instance.display(itemCharSupporterInfo, null);
                        }
                    }
                    else
                    {
                        // A null info whose type is not cash gets only the frame drawn.
                        if (drawInfo._type == "cash")
                        {
                            Rect cashRect = iconRect;
                            cashRect.x += 18;
                            cashRect.y += 10;
                            cashRect.width = component._texture2DList[2].width;
                            cashRect.height = component._texture2DList[2].height;

                            GUI.DrawTexture(cashRect, component._texture2DList[2]);
                        }
                    }                                        

                    // The number is shown only when qty is above 1. Single items and characters
                    // show no count, while cash amounts such as 2000 always do.
                    if (drawInfo._qty > 1)
                    {
                        Rect rect = iconRect;
                        rect.y += 65;
                        rect.height = 26;
                        _guiTextureFont.drawString(rect, drawInfo._qty.ToString(), 1.0f, 1.0f, TextAnchor.MiddleCenter);
                    }
                }

                return true;
            }

            if (componentName == "btnDraw1")
            {
                // The first, free button appears only when the count is 0. While the popup is open
                // it is drawn as a plain texture, so it looks the same but is not a live button.
                if (Inventory.mainInstance.dayDrawPrizeCount == 0)
                {
                    if (!_drawPrizePopupGroup._visible)
                    {
                        GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                    }
                    else
                    {
                        GUI.DrawTexture(guiRect, component._texture2DList[0]);
                    }
                }

                return true;
            }

            if (componentName == "btnDraw2")
            {
                if (Inventory.mainInstance.dayDrawPrizeCount == 1)
                {
                    if (!_drawPrizePopupGroup._visible)
                    {
                        GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                    }
                    else
                    {
                        GUI.DrawTexture(guiRect, component._texture2DList[0]);
                    }
                }

                return true;
            }

            if (componentName == "btnDraw3")
            {
                if (Inventory.mainInstance.dayDrawPrizeCount == 2)
                {
                    if (!_drawPrizePopupGroup._visible)
                    {
                        GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                    }
                    else
                    {
                        GUI.DrawTexture(guiRect, component._texture2DList[0]);
                    }
                }

                return true;
            }

            if (componentName == "btnDraw4")
            {
                // Uses >= so that this button covers the fourth draw and every later one.
                if (Inventory.mainInstance.dayDrawPrizeCount >= 3)
                {
                    if (!_drawPrizePopupGroup._visible)
                    {
                        GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                    }
                    else
                    {
                        GUI.DrawTexture(guiRect, component._texture2DList[0]);
                    }
                }

                return true;
            }
        }
        else if (groupName == "drawPrizePopup")
        {
            // Draws _drawInfo the same way as a row slot, but its card tap is not guarded by the
            // popup flag because this icon is in the popup itself.
            if (componentName == "icon")
            {
                if (_drawInfo != null)
                {
                    Rect iconRect = guiRect;
                    GUI.DrawTexture(iconRect, component._texture2DList[0]);

                    DrawInfo drawInfo = _drawInfo;
                    ItemCharSupporterInfo itemCharSupporterInfo = drawInfo._itemCharSupporterInfo;
                    if (itemCharSupporterInfo != null)
                    {
                        GUI.DrawTexture(iconRect, itemCharSupporterInfo.getDisplayIcon());

                        if (itemCharSupporterInfo.canDisplayQuality())
                        {
                            int quality = itemCharSupporterInfo.getQuality();
                            Rect qualityRect = iconRect;
                            qualityRect.x += (guiRect.width - (quality + 1) * 15) / 2.0f - 6;
                            qualityRect.y += 65;
                            qualityRect.width = 20;
                            qualityRect.height = 18;

                            for (int i = 0; i <= quality; ++i)
                            {
                                GUI.DrawTexture(qualityRect, component._texture2DList[3]);
                                qualityRect.x += 15;
                            }
                        }

                        if (GUIMain.Instance.drawDummyButton(iconRect))
                        {
                            GUIPopupCardStateHandler.Instance.display(itemCharSupporterInfo, null);
                        }
                    }
                    else
                    {
                        if (drawInfo._type == "cash")
                        {
                            Rect cashRect = iconRect;
                            cashRect.x += 18;
                            cashRect.y += 10;
                            cashRect.width = component._texture2DList[2].width;
                            cashRect.height = component._texture2DList[2].height;

                            GUI.DrawTexture(cashRect, component._texture2DList[2]);
                        }
                    }

                    if (drawInfo._qty > 1)
                    {
                        Rect rect = iconRect;
                        rect.y += 65;
                        rect.height = 26;
                        _guiTextureFont.drawString(rect, drawInfo._qty.ToString(), 1.0f, 1.0f, TextAnchor.MiddleCenter);
                    }
                }

                return true;
            }

            if (componentName == "btnDraw2")
            {
                // In offline mode the count has already been incremented when the popup shows.
                // After the free first draw the count is 1, so btnDraw2 offers the next, paid
                // draw.
                if (Inventory.mainInstance.dayDrawPrizeCount == 1)
                {
                    GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                }

                return true;
            }

            if (componentName == "btnDraw3")
            {
                if (Inventory.mainInstance.dayDrawPrizeCount == 2)
                {
                    GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                }

                return true;
            }

            if (componentName == "btnDraw4")
            {
                if (Inventory.mainInstance.dayDrawPrizeCount >= 3)
                {
                    GUIMain.Instance.drawNormalButton(componentGroup, listItemIndex, component);
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Prices by today's count: 0 is free, 1 needs 1000 cash, 2 needs 3000 cash, and 3 or more
    /// needs 20 gold coins. It only checks and never deducts. If the player is short, for example
    /// cash 2500 at count 2, it opens the purchase box and returns false.
    /// </summary>
    private bool canDrawPrize()
    {
        switch (Inventory.mainInstance.dayDrawPrizeCount)
        {
            case 0:
                break;
            case 1:
                if (Inventory.mainInstance.cash < 1000)
                {
                    GUIMain.Instance.callBuyCashBox();
                    return false;
                }
                break;
            case 2:
                if (Inventory.mainInstance.cash < 3000)
                {
                    GUIMain.Instance.callBuyCashBox();
                    return false;
                }
                break;
            default:
                if (Inventory.mainInstance.goldcoin < 20)
                {
                    GUIMain.Instance.callBuyGoldBox("DrawPrize", "DrawPrizeOne", string.Empty);
                    return false;
                }
                break;
        }

        return true;
    }

    private void drawPrize()
    {
        // Leaves without choosing a prize or showing the popup when the price cannot be paid.
        if (!canDrawPrize())
        {
            return;
        }

        // Picks the tier from today's draw count: 0 gives index 0, 1 gives 5, 2 gives 10, and 3 or
        // more stays at 15. The last tier therefore repeats for every draw after the third, and
        // tierStart + 4 never passes index 19.
        int tierStart = Mathf.Min(15, Inventory.mainInstance.dayDrawPrizeCount * 5);
        int sumProbability = 0;
        for (int i = 0; i < 5; ++i)
        {
            sumProbability += _drawInfoList[tierStart + i]._probability;
        }

        DrawInfo drawInfo = null;
        // With int arguments Random.Range excludes the maximum, so the value falls between 0 and
        // sum - 1. In tier 0, a roll of 50 gives 50 - 35 = 15, then 15 - 25 = -10, which is below
        // 0, so the second entry (ten of item 4213) wins. Each entry wins for exactly as many
        // rolls as its weight.
        int random = Random.Range(0, sumProbability);
        for (int i = 0; i < 5; ++i)
        {
            random -= _drawInfoList[tierStart + i]._probability;
            if (random < 0)
            {
                drawInfo = _drawInfoList[tierStart + i];
                break;
            }
        }

        // The popup is shown in both modes, but this method grants, charges and counts only in
        // offline mode.
        _drawInfo = drawInfo;
        _drawPrizePopupGroup._visible = true;

        if (!GameConfig.OnlineMode)
        {
            if (drawInfo._type == "item")
            {
                OfflineManager.Instance.addItemCharSupporter("item", drawInfo._itemOrCharInfoId, drawInfo._quality, drawInfo._qty);
            }
            else if (drawInfo._type == "char")
            {
                OfflineManager.Instance.addItemCharSupporter("char", drawInfo._itemOrCharInfoId, drawInfo._quality, drawInfo._qty);
            }
            else if (drawInfo._type == "supporter")
            {
                OfflineManager.Instance.addItemCharSupporter("supporter", drawInfo._itemOrCharInfoId, drawInfo._quality, drawInfo._qty);
            }
            else if (drawInfo._type == "cash")
            {
                // Cash prizes go straight into the inventory, while the other types go through
                // OfflineManager with their id, quality and quantity.
                Inventory.mainInstance.addQuantityResource(Inventory.QuantityResourceEnum.CASH, drawInfo._qty);
            }

            // Charges using the count before it is incremented, the same value canDrawPrize
            // checked, so the amount charged matches the amount verified.
            switch (Inventory.mainInstance.dayDrawPrizeCount)
            {
                case 0:
                    break;
                case 1:
                    Inventory.mainInstance.removeQuantityResource(Inventory.QuantityResourceEnum.CASH, 1000);
                    break;
                case 2:
                    Inventory.mainInstance.removeQuantityResource(Inventory.QuantityResourceEnum.CASH, 3000);
                    break;
                default:
                    // The default case also catches negative counts, and this test limits the gold
                    // charge to counts of 3 or more.
                    if (Inventory.mainInstance.dayDrawPrizeCount >= 3)
                    {
                        Inventory.mainInstance.removeQuantityResource(Inventory.QuantityResourceEnum.GOLDCOIN, 20);
                    }
                    break;
            }

            // Stores local time, and the increment below moves the next draw to the next tier.
            Inventory.mainInstance.lastDrawPrizeTime = System.DateTime.Now;
            Inventory.mainInstance.dayDrawPrizeCount++;

            // Saves only after the prize, the charge, the time and the count have all been
            // updated.
            Inventory.mainInstance.saveGame();

            if (GameConfig.EnableFlurry)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                // Logs the new count as the key with an empty value. For example, after the first
                // draw of the day the key is "1".
                param.Add(Inventory.mainInstance.dayDrawPrizeCount.ToString(), string.Empty);
                FlurryPlugin.logEvent(SceneManager.LogEventEnum.DRAW_PRIZE.ToString(), param);
            }
        }
    }
}
