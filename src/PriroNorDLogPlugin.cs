/*
 * Forwards game analytics events (currency and item changes, battle rounds, level-ups and custom
 * events) to static methods of an Android Java class through Unity's AndroidJavaClass bridge. Each
 * public method converts its enums to their integer values and makes one CallStatic on a shared
 * class handle that the PluginClass property creates on first use. No call needs to come before
 * another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

/// <summary>
/// Plugin that reports events to the PriroNorD log library
/// </summary>
public class PriroNorDLogPlugin
{
    public enum BattleType
    {
        None = 0,

        Pvp = 1,

        BossStage = 2,

        Racing = 3,
    }

    public enum MoneyType
    {
        None = 0,

        /// <summary>
        /// Goldcoin and Cash take the implicit values 1 and 2, and these integers are what the Java
        /// side receives, so reordering members changes the logged data.
        /// </summary>
        Goldcoin,

        Cash,

        /// <summary>
        /// 人民币
        /// </summary>
        RMB = 99
    }

    /// <summary>
    /// add to player, or reduce to player
    /// </summary>
    public enum ActionType
    {
        Add = 0,

        Reduce,
    }

    public enum GoodsType
    {
        None = 0,
        /// <summary>
        /// Members are numbered implicitly from 1 to 7, so a new member should go at the end to
        /// keep the existing values.
        /// </summary>
        Cash,

        Goldcoin,
		
		Item,
		
		Char,
		
		Supporter,
		
		Vip,
		
		MonthCard
    }

    /// <summary>
    /// The reason of adding or reducing money
    /// </summary>
    public enum Reason
    {
        None = 0,
        // 1 vip礼包
        PuchasedVip1 = 1,
        // 2 vip礼包
        PuchasedVip2,
        // 3 vip礼包
        PuchasedVip3,
        //四款月卡
        PuchasedMoneyCard,
        //招募抽卡
        DrawEgg1,
        /// <summary>
        /// Implicit numbering continues from PuchasedVip1 = 1, so DrawEgg10 is 6 and
        /// PuchasedWeekCard is 9.
        /// </summary>
        DrawEgg10,
        //免费转盘
        TurnTable,
        //4 vip礼包
        PuchasedVip4,
        //两款周卡
        PuchasedWeekCard,
    }

    static AndroidJavaClass _pluginClass;

    static Dictionary<string, int> am;

    /// <summary>
    /// Matching is exact and case-sensitive. "Cash" or any unknown string falls to the default and
    /// gives None, which is sent as 0.
    /// </summary>
    public static PriroNorDLogPlugin.GoodsType ConvertToGoodsType(string goodsType)
    {
        switch (goodsType)
        {
            case "cash":
                return PriroNorDLogPlugin.GoodsType.Cash;
            case "goldcoin":
                return PriroNorDLogPlugin.GoodsType.Goldcoin;
            case "item":
                return PriroNorDLogPlugin.GoodsType.Item;
            case "char":
                return PriroNorDLogPlugin.GoodsType.Char;
            case "supporter":
                return PriroNorDLogPlugin.GoodsType.Supporter;
            case "vip":
                return PriroNorDLogPlugin.GoodsType.Vip;
            case "monthcard":
                return PriroNorDLogPlugin.GoodsType.MonthCard;
            default:
                return PriroNorDLogPlugin.GoodsType.None;
        }
    }

    /// <summary>
    /// Gets the plugin class. Singleton
    /// </summary>
    /// <value>The plugin class.</value>
    public static AndroidJavaClass PluginClass {
        get {
            // The handle is built once and then reused by every event method.
            if (_pluginClass == null)
            {
                _pluginClass = new AndroidJavaClass("com.albelix.unityledoudlog.UnityPrironorDLog");
            }

            return _pluginClass;
        }
        private set {
            _pluginClass = value;
        }
    }

    // 获得和消费
    public static void moneyflow(ActionType actionType,int addCount,MoneyType moneyType,Reason reason)
    {
        // The trailing 0 and empty string are fixed extra arguments. Argument order must match the
        // Java method, and MoneyType.RMB is sent as 99.
        PluginClass.CallStatic("moneyflow", (int)actionType, addCount, (int)moneyType, (int)reason, 0, string.Empty);
    }

    // 道具增减
    public static void itemflow(ActionType actionType, int addCount, string goodsType, int goodsId, Reason reason)
    {
        // The goods type string is mapped and then cast, so "vip" is sent as 6.
        PluginClass.CallStatic("itemflow", (int)actionType, addCount, (int)ConvertToGoodsType(goodsType), goodsId, (int)reason, 0);
    }

    // 每局信息
    public static void roundflow(BattleType battleType, int roundScore, int roundTime, int result)
    {
        // The leading 0 and the two trailing 0s are fixed placeholders around the caller's values.
        PluginClass.CallStatic("roundflow", 0, (int)battleType, roundScore, roundTime, result, 0, 0);
    }

    // 玩家升级
    public static void playerExpFlow(int expChange, int beforeLevel, int afterLevel, int reason, int subReason)
    {
        PluginClass.CallStatic("playerExpFlow", expChange, beforeLevel, afterLevel, reason, subReason);
    }

    // 自定义事件
    public static void customEventFlow(string eventId, string eventParam, string eventParamValue, string extra)
    {
        PluginClass.CallStatic("customEventFlow", eventId, eventParam, eventParamValue, extra);
    }
}
