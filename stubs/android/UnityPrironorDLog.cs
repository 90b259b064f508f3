// Stand-in for the Java class com.albelix.unityledoudlog.UnityPrironorDLog (the PriroNorD analytics
// log SDK): each event is appended, its name then its arguments in order, as one line of dlog.log in
// Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace com.albelix.unityledoudlog
{
    public class UnityPrironorDLog
    {
        public static void moneyflow(int actionType, int addCount, int moneyType, int reason, int arg5, string arg6) =>
            Record("moneyflow", actionType, addCount, moneyType, reason, arg5, arg6);

        public static void itemflow(int actionType, int addCount, int goodsType, int goodsId, int reason, int arg6) =>
            Record("itemflow", actionType, addCount, goodsType, goodsId, reason, arg6);

        public static void roundflow(int arg1, int battleType, int roundScore, int roundTime, int result, int arg6, int arg7) =>
            Record("roundflow", arg1, battleType, roundScore, roundTime, result, arg6, arg7);

        public static void playerExpFlow(int expChange, int beforeLevel, int afterLevel, int reason, int subReason) =>
            Record("playerExpFlow", expChange, beforeLevel, afterLevel, reason, subReason);

        public static void customEventFlow(string eventId, string eventParam, string eventParamValue, string extra) =>
            Record("customEventFlow", eventId, eventParam, eventParamValue, extra);

        static void Record(string name, params object[] args)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "dlog.log"), name + " " + string.Join(" ", args) + "\n");
        }
    }
}
