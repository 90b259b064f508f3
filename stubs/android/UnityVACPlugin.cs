// Stand-in for the Java class com.albelix.unityvac.UnityVACPlugin (China Unicom VAC billing): there
// is no billing service, so a purchase is never paid: it answers OnPurchaseFail (or OnPurchaseCancel)
// to the receiver named at init. Only a test may set `answer` to Paid (OnPurchaseOK).
using com.unity3d.player;
using UnityEngine;

namespace com.albelix.unityvac
{
    public class UnityVACPlugin
    {
        public enum Answer { Fail, Cancel, Paid }

        /// <summary>How purchases are answered; Fail unless a test sets it.</summary>
        public static Answer answer = Answer.Fail;

        static readonly UnityVACPlugin _instance = new UnityVACPlugin();
        string _receiver;

        public static UnityVACPlugin instance() => _instance;

        public void init(string receiver, int arg2, string company, string phone, string appName)
        {
            _receiver = receiver;
            Debug.Log("Unicom VAC: init " + appName + " (" + company + ", " + phone + "), answers to " + receiver);
        }

        public void purchase(string productIdentifier, string title, string money, string consumeCode)
        {
            Debug.Log("Unicom VAC: purchase " + productIdentifier + " " + title + " " + money + " " + consumeCode + ": " + answer);
            if (answer == Answer.Paid) UnityPlayer.UnitySendMessage(_receiver, "OnPurchaseOK", productIdentifier);
            else if (answer == Answer.Cancel) UnityPlayer.UnitySendMessage(_receiver, "OnPurchaseCancel", productIdentifier);
            else UnityPlayer.UnitySendMessage(_receiver, "OnPurchaseFail", "not paid: no billing service for " + productIdentifier);
        }
    }
}
