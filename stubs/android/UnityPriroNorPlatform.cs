// Stand-in for the Java class com.albelix.unityledou.UnityPriroNorPlatform (the PriroNor platform SDK):
// init answers OnInitOK to the receiver object it names; the channel id is the environment variable
// PRIRONOR_CHANNEL (unset: "1").
using System;
using com.unity3d.player;

namespace com.albelix.unityledou
{
    public class UnityPriroNorPlatform
    {
        public static void init(string msgHandler) => UnityPlayer.UnitySendMessage(msgHandler, "OnInitOK", "OK");

        public static string getChannelId() => Environment.GetEnvironmentVariable("PRIRONOR_CHANNEL") ?? "1";
    }
}
