// Stand-in for the Java class com.flurry.android.FlurryAgent (the Flurry analytics SDK): each event
// logged is appended, its name then its parameters as key=value, as one line of flurry.log in
// Application.persistentDataPath.
using System.IO;
using System.Linq;
using UnityEngine;

namespace com.flurry.android
{
    public class FlurryAgent
    {
        public static void logEvent(string eventId, java.util.HashMap parameters)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "flurry.log"),
                eventId + " " + string.Join(" ", parameters.entries.Select(p => p.Key + "=" + p.Value)) + "\n");
        }
    }
}
