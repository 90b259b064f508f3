// Stand-in for the Java class com.albelix.unityledoumobgi.UnityPriroNorMobgiPlugin (the Mobgi ads
// SDK): records what it is asked in `calls` and the log, shows no ad; init answers OnInit "OK" to the
// handler object it names.
using System.Collections.Generic;
using System.Linq;
using com.unity3d.player;
using UnityEngine;

namespace com.albelix.unityledoumobgi
{
    public class UnityPriroNorMobgiPlugin
    {
        static readonly UnityPriroNorMobgiPlugin _instance = new UnityPriroNorMobgiPlugin();

        /// <summary>Every call asked of the SDK, as "name arg arg ...".</summary>
        public static readonly List<string> calls = new List<string>();

        public static UnityPriroNorMobgiPlugin instance() => _instance;

        public void init(string appKey, string msgHandler, int arg3)
        {
            Record("init", appKey, msgHandler, arg3);
            UnityPlayer.UnitySendMessage(msgHandler, "OnInit", "OK");
        }

        public void onApplicationPause(bool isPause) => Record("onApplicationPause", isPause);
        public void onDestroy() => Record("onDestroy");
        public void activatePromotionAd(string blockId) => Record("activatePromotionAd", blockId);
        public void showCachedPromotionAd(string blockId) => Record("showCachedPromotionAd", blockId);
        public void showQuiltAdView(string blockId) => Record("showQuiltAdView", blockId);

        static void Record(string name, params object[] args)
        {
            string call = string.Join(" ", new object[] { name }.Concat(args));
            calls.Add(call);
            Debug.Log("Mobgi ads: " + call);
        }
    }
}
