// Stand-in for the Java class com.albelix.unity360.Unity360GameCenter (the 360 game center SDK): the
// friends are the lines "qid nick score [avatar file]" of GameCenter360Friends.txt in the data folder;
// getGameFriendRank ranks them by score (orderType 1: highest first, otherwise lowest first) and answers
// ranks start+1 .. start+count to the handler's OnGetGameFriendRank as {"data":[{qid,nick,rank,score,avatar}]}.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using com.unity3d.player;
using UnityEngine;

namespace com.albelix.unity360
{
    public class Unity360GameCenter
    {
        public const string FILE = "GameCenter360Friends.txt";

        public static void getGameFriendRank(string handlerName, int type, int start, int count, int orderType)
        {
            string path = Path.Combine(Application.persistentDataPath, FILE);
            string[][] friends = (File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                .Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(c => c.Length >= 3).ToArray();
            var ranked = (orderType == 1 ? friends.OrderByDescending(c => long.Parse(c[2])) : friends.OrderBy(c => long.Parse(c[2])))
                .Select((c, i) => new { qid = c[0], nick = c[1], rank = i + 1, score = long.Parse(c[2]), avatar = c.Length > 3 ? c[3] : string.Empty })
                .Skip(start).Take(count);
            UnityPlayer.UnitySendMessage(handlerName, "OnGetGameFriendRank", JsonSerializer.Serialize(new { data = ranked }));
        }
    }
}
