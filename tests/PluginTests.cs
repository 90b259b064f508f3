/*
 * Checks the platform plugin wrappers against the Unity-side classes that record what reaches
 * them. It covers the log flows written to dlog.log, the goods-type name lookup, and the ad and
 * SMS wrappers that ignore calls until init. It also covers the carrier checks read from SIM_IMSI,
 * the web view's URL and post parameters, and the purchase message manager that keeps a single
 * instance. Several wrappers hold their state in statics, so tests clear it first through the
 * nested subclasses or the recorded call lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.albelix.unitycmsms;
using com.albelix.unityledoumobgi;
using com.albelix.unitywebview;
using UnityEngine;
using Xunit;
using DLog = PriroNorDLogPlugin;

public class PluginTests : Fresh
{
    // The wrappers keep their Java object in a static; these clear it for a test that starts before init.
    class Mobgi : PriroNorMobgiPlugin { public static void Forget() => _pluginObject = null; }
    class CM : UnityCMPlugin { public static void Forget() => _pluginObject = null; }

    /// <summary>
    /// The handler is found by the name of its GameObject, so init must be given "AdHandler" for
    /// OnInit to receive the reply.
    /// </summary>
    public class AdHandler : MonoBehaviour, IPriroNorMobgiPluginHandler
    {
        public string init;
        public void OnInit(string param) => init = param;
    }

    [Fact]
    public void DLogFlowsReachTheLogWithTheirArgsInOrder()
    {
        // Each flow writes one line: its name, then its arguments, with enums written as numbers.
        // The comparison is exact, so the trailing space after the money line's last field is part
        // of the expected format.
        DLog.moneyflow(DLog.ActionType.Reduce, 100, DLog.MoneyType.Cash, DLog.Reason.DrawEgg10);
        DLog.itemflow(DLog.ActionType.Add, 3, "char", 7, DLog.Reason.TurnTable);
        DLog.roundflow(DLog.BattleType.BossStage, 500, 60, 1);
        DLog.playerExpFlow(10, 2, 3, 4, 5);
        DLog.customEventFlow("e", "p", "v", "x");
        Assert.Equal(new[] { "moneyflow 1 100 2 6 0 ", "itemflow 0 3 4 7 7 0", "roundflow 0 2 500 60 1 0 0",
            "playerExpFlow 10 2 3 4 5", "customEventFlow e p v x" }, File.ReadAllLines(Path.Combine(dataDir, "dlog.log")));
    }

    [Fact]
    public void GoodsTypeNamesAreExactLowercase()
    {
        string[] names = { "cash", "goldcoin", "item", "char", "supporter", "vip", "monthcard" };
        // GoodsType values run from 1 in the order of the names array, so "cash" gives 1 and
        // "monthcard" gives 7. A case difference, a partial name, an empty string or null all give
        // None.
        for (int i = 0; i < names.Length; i++) Assert.Equal((DLog.GoodsType)(i + 1), DLog.ConvertToGoodsType(names[i]));
        foreach (string other in new[] { "Cash", "gold", "", null }) Assert.Equal(DLog.GoodsType.None, DLog.ConvertToGoodsType(other));
    }

    [Fact]
    public void MobgiDoesNothingBeforeInitThenInitAnswersTheHandler()
    {
        Mobgi.Forget();
        UnityPriroNorMobgiPlugin.calls.Clear();
        // Before init the call is dropped and nothing is recorded. After init it is forwarded. The
        // handler's reply arrives one frame later, so OnInit has not run right after init and
        // receives "OK" after the frame.
        PriroNorMobgiPlugin.showQuiltAdView("b1");
        Assert.Empty(UnityPriroNorMobgiPlugin.calls);
        AdHandler handler = new GameObject("AdHandler").AddComponent<AdHandler>();
        PriroNorMobgiPlugin.init("key1", "AdHandler");
        PriroNorMobgiPlugin.showQuiltAdView("b1");
        Assert.Contains("showQuiltAdView b1", UnityPriroNorMobgiPlugin.calls);
        Assert.Null(handler.init);
        EngineLoop.Frame();
        Assert.Equal("OK", handler.init);
    }

    [Fact]
    public void SimCarrierComesFromTheImsiSetting()
    {
        try
        {
            // The carrier checks are read from this variable on each call, and the finally block
            // clears it for the other tests. With the variable unset, getIMSI returns an empty
            // string and no carrier check holds.
            Environment.SetEnvironmentVariable("SIM_IMSI", "460011234567890");
            Assert.Equal("460011234567890", SimcardPlugin.getIMSI());
            Assert.True(SimcardPlugin.isUnicomCard());
            Assert.False(SimcardPlugin.isCMCard() || SimcardPlugin.isTelecomCard());
            Environment.SetEnvironmentVariable("SIM_IMSI", "460071234567890");
            Assert.True(SimcardPlugin.isCMCard());
            Environment.SetEnvironmentVariable("SIM_IMSI", "460111234567890");
            Assert.True(SimcardPlugin.isTelecomCard());
            Environment.SetEnvironmentVariable("SIM_IMSI", null);
            Assert.Equal("", SimcardPlugin.getIMSI());
            Assert.False(SimcardPlugin.isCMCard() || SimcardPlugin.isUnicomCard() || SimcardPlugin.isTelecomCard());
        }
        finally { Environment.SetEnvironmentVariable("SIM_IMSI", null); }
    }

    [Fact]
    public void WebViewGetsThePageAndItsPostParameters()
    {
        WebViewPlugin.showDialog("http://h/p", new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }, "Web");
        Assert.Equal(("http://h/p", "Web"), (UnityWebView.lastUrl, UnityWebView.lastMsgHandler));
        // Entries are compared sorted, so the test does not depend on the dictionary's order.
        Assert.Equal(new[] { "a=1", "b=2" }, UnityWebView.lastParameters.entries.Select(e => e.Key + "=" + e.Value).OrderBy(s => s));
        // A null dictionary leaves an empty entry list rather than the previous call's parameters.
        WebViewPlugin.showDialog("http://h/q", null, "Web");
        Assert.Empty(UnityWebView.lastParameters.entries);
    }

    [Fact]
    public void UnicomPurchaseFailsToTheOneKeptManager()
    {
        // The first manager renames its object to the class name. The second one is gone by the
        // next frame, so only one manager stays.
        UnicomVACPluginMsgManager first = new GameObject("m1").AddComponent<UnicomVACPluginMsgManager>();
        new GameObject("m2").AddComponent<UnicomVACPluginMsgManager>();
        Assert.Equal("UnicomVACPluginMsgManager", first.gameObject.name);
        string failed = null;
        UnicomVACPluginMsgManager.ParamPurchaseFailDelegate onFail = p => failed = p;
        // The event is static, so the handler is removed in finally to keep it from firing in
        // later tests. The purchase ends on this fail event, and its parameter contains the
        // product id.
        UnicomVACPluginMsgManager.purchaseFailEvent += onFail;
        try
        {
            UnicomVACPlugin.init();
            UnicomVACPlugin.purchase("p1", "title", "1.00", "c1");
            EngineLoop.Frame();
            Assert.Null(GameObject.Find("m2"));
            Assert.Contains("p1", failed);
        }
        finally { UnicomVACPluginMsgManager.purchaseFailEvent -= onFail; }
    }

    [Fact]
    public void CMSmsReachesTheSdkOnlyAfterInit()
    {
        CM.Forget();
        UnityCMSms.requests.Clear();
        // Before init the SMS is dropped. After init the same call is recorded as code and order
        // joined by a space.
        UnityCMPlugin.sendSms("c1", "o1");
        Assert.Empty(UnityCMSms.requests);
        UnityCMPlugin.init();
        UnityCMPlugin.sendSms("c1", "o1");
        Assert.Equal(new[] { "c1 o1" }, UnityCMSms.requests);
    }
}
