// Stand-in for the Java class com.albelix.unitycmsms.UnityCMSms (China Mobile SMS billing): no SMS is
// sent; it records each request in `requests` and answers OnPurchaseFail to the receiver named at init.
using System.Collections.Generic;
using com.unity3d.player;
using UnityEngine;

namespace com.albelix.unitycmsms
{
    public class UnityCMSms
    {
        static readonly UnityCMSms _instance = new UnityCMSms();

        /// <summary>Every request, as "consumeCode orderId".</summary>
        public static readonly List<string> requests = new List<string>();
        string _receiver;

        public static UnityCMSms instance() => _instance;

        public void init(string receiver, int arg2)
        {
            _receiver = receiver;
            Debug.Log("China Mobile SMS: init, answers to " + receiver);
        }

        public void sendSms(string consumeCode, string orderId)
        {
            requests.Add(consumeCode + " " + orderId);
            Debug.Log("China Mobile SMS: " + consumeCode + " order " + orderId + " not paid");
            UnityPlayer.UnitySendMessage(_receiver, "OnPurchaseFail", "not paid: no SMS billing for order " + orderId);
        }
    }
}
