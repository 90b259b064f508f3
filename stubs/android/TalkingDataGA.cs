// Stand-in for the Java class com.tendcloud.tenddata.TalkingDataGA (the TalkingData game analytics
// SDK): sends nothing; records each charge it is told of in `charges` and the log.
using System.Collections.Generic;
using UnityEngine;

namespace com.tendcloud.tenddata
{
    public class TalkingDataGA
    {
        /// <summary>Every charge reported, as "order amount goldcoin payType".</summary>
        public static readonly List<string> charges = new List<string>();

        public static void onChargeSuccess(string orderId, double amount, int goldcoin, string payType)
        {
            string charge = orderId + " " + amount + " " + goldcoin + " " + payType;
            charges.Add(charge);
            Debug.Log("TalkingData: charge " + charge);
        }
    }
}
