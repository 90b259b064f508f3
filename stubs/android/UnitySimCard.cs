// Stand-in for the Java class com.albelix.unitysimcard.UnitySimCard (SIM card queries): the IMSI is
// the environment variable SIM_IMSI (unset or empty: no SIM); its first five digits give the carrier.
using System;
using System.Linq;
using android.app;

namespace com.albelix.unitysimcard
{
    public class UnitySimCard
    {
        public static string getIMSI(Activity activity) => Environment.GetEnvironmentVariable("SIM_IMSI") ?? string.Empty;

        public static bool isCMCard(Activity activity) => Network(activity, "46000", "46002", "46007");
        public static bool isUnicomCard(Activity activity) => Network(activity, "46001", "46006");
        public static bool isTelecomCard(Activity activity) => Network(activity, "46003", "46005", "46011");

        static bool Network(Activity activity, params string[] codes)
        {
            string imsi = getIMSI(activity);
            return imsi.Length >= 5 && codes.Contains(imsi.Substring(0, 5));
        }
    }
}
