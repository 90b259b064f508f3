// Stand-in for the Java class com.albelix.unityledou.UnityPriroNorRankingPlugin (the PriroNor ranking
// SDK and its competition server). The server's data is ranking.txt in the data folder (a sample is
// written when it is missing): the channel its competitions run on, the platform user, the competitions,
// the scores (uploads are added) and the prize claims (claims are added). Every call is recorded in
// `calls`; results go to the handler object named at init through UnitySendMessage. The environment
// variable RANKING_NETWORK=off makes init fail with NoneInternetConnection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using com.unity3d.player;
using UnityEngine;

namespace com.albelix.unityledou
{
    public class UnityPriroNorRankingPlugin
    {
        const string Sample =
            "# The ranking stand-in's server (see the README): channel ID; user UID NICKNAME;\n" +
            "# competition ID open|closed PRIZE_PLACES START END NAME|RULE|PRIZE; score COMPETITION UID SCORE NICKNAME;\n" +
            "# claim COMPETITION UID applying|got PHONE\n" +
            "channel 1\n" +
            "user 5274 player\n" +
            "competition 1 closed 3 1397009417 1397628617 Spring cup|The best score of the week wins.|1st to 3rd: a phone card.\n" +
            "competition 2 open 3 1397700000 1398304800 Summer cup|The best score of the week wins.\\nEvery upload counts.|1st: a toy.\\n2nd and 3rd: a phone card.\n" +
            "score 1 6127 9999 Ann\n" +
            "score 1 5274 8800 player\n" +
            "score 1 5137 7600 Bob\n" +
            "score 2 6127 1200 Ann\n";

        static readonly UnityPriroNorRankingPlugin _instance = new UnityPriroNorRankingPlugin();

        /// <summary>Every call asked of the SDK, as "name arg arg ...".</summary>
        public static readonly List<string> calls = new List<string>();

        string _channel;
        string _handler;
        bool _challenged;

        public static UnityPriroNorRankingPlugin instance() => _instance;

        public void init(string channel, string msgHandler, int arg3)
        {
            Record("init", channel, msgHandler, arg3);
            _channel = channel;
            _handler = msgHandler;
            _challenged = false;
            if (Environment.GetEnvironmentVariable("RANKING_NETWORK") == "off") Send("OnInitFail", "NoneInternetConnection");
            else if (Rows("channel", 1).FirstOrDefault()?[0] != channel) Send("OnInitResult", "-1");
            else Send("OnInitResult", Current(channel) != null ? "1" : "2");
        }

        /// <summary>The open competition's id, name, times, status, rule and prize texts; empty when none is open.</summary>
        public string getCompetitionInfo()
        {
            Record("getCompetitionInfo");
            string[] c = Current(_channel);
            return c == null ? string.Empty : JsonSerializer.Serialize(Info(c));
        }

        public void popupBox(string title, string msg) => Record("popupBox", title, msg);

        public void challenge()
        {
            Record("challenge");
            _challenged = true;
        }

        public int getChallengeStatus()
        {
            Record("getChallengeStatus");
            return _challenged ? 1 : 0;
        }

        /// <summary>1 while the file names a platform user, else 0.</summary>
        public int getUserStatus()
        {
            Record("getUserStatus");
            return User() != null ? 1 : 0;
        }

        public string getUserNickName()
        {
            Record("getUserNickName");
            return User()?[1] ?? string.Empty;
        }

        public void uploadScore(string channel, string nickname, string antiCheating, int score)
        {
            Record("uploadScore", channel, nickname, antiCheating, score);
            string[] user = User(), c = Current(channel);
            if (user == null) Send("OnUploadScoreFail", "NotLogin");
            else if (c == null) Send("OnUploadScoreResult", "[202,0,0,0,]");
            else
            {
                File.AppendAllText(FilePath, "score " + c[0] + " " + user[0] + " " + score + " " + nickname + "\n");
                Send("OnUploadScoreResult", "[200," + Place(c[0], user[0]) + ",0,0,]");
            }
        }

        /// <summary>The open competition's standing: the user's entry and the first three.</summary>
        public void getCompetitionMyRank(string channel)
        {
            Record("getCompetitionMyRank", channel);
            SendRank("OnGetCompetitionMyRank", channel, 3);
        }

        /// <summary>The open competition's standing: the user's entry and the first ten.</summary>
        public void getCompetitionGlobalRank(string channel)
        {
            Record("getCompetitionGlobalRank", channel);
            SendRank("OnGetCompetitionGlobalRank", channel, 10);
        }

        /// <summary>The channel's competitions (all of them for id 0), each with the user's place, score and prize status.</summary>
        public void getPrizeInfoList(string channel, int competitionId, int limit)
        {
            Record("getPrizeInfoList", channel, competitionId, limit);
            string uid = User()?[0];
            var list = Competitions(channel).Where(c => competitionId == 0 || c[0] == competitionId.ToString()).Take(limit).Select(c =>
            {
                List<string[]> standing = Standing(c[0]);
                int place = Place(c[0], uid);
                Dictionary<string, object> entry = Info(c);
                entry["joinNum"] = standing.Count;
                entry["myPrizeStatus"] = PrizeStatus(c, uid);
                entry["myPlace"] = place;
                entry["myScore"] = place > 0 ? int.Parse(standing[place - 1][2]) : 0;
                return entry;
            });
            Send("OnGetPrizeInfoListResult", JsonSerializer.Serialize(new { list }));
        }

        /// <summary>0 and the claim is kept as applying when the user's prize can be got; 1 refuses any other claim.</summary>
        public void applyforPrize(string channel, int competitionId, string phoneNum)
        {
            Record("applyforPrize", channel, competitionId, phoneNum);
            string uid = User()?[0];
            string[] c = Competitions(channel).FirstOrDefault(r => r[0] == competitionId.ToString());
            if (c == null || PrizeStatus(c, uid) != 2)
            {
                Send("OnApplyforPrizeResult", "1");
                return;
            }
            File.AppendAllText(FilePath, "claim " + c[0] + " " + uid + " applying " + phoneNum + "\n");
            Send("OnApplyforPrizeResult", "0");
        }

        public void getRuleByCompetitionId(string channel, int competitionId)
        {
            Record("getRuleByCompetitionId", channel, competitionId);
            string[] c = Competitions(channel).FirstOrDefault(r => r[0] == competitionId.ToString());
            if (c == null) Send("OnGetRuleByCompetitionIdFail", "NoCompetition");
            else Send("OnGetRuleByCompetitionIdResult", JsonSerializer.Serialize(Info(c)));
        }

        void SendRank(string callback, string channel, int top)
        {
            string[] c = Current(channel);
            if (c == null)
            {
                Send(callback + "Fail", "NoCompetition");
                return;
            }
            List<string[]> standing = Standing(c[0]);
            var json = new Dictionary<string, object> { ["rankNum"] = standing.Count, ["top"] = standing.Take(top).Select(Entry) };
            int mine = Place(c[0], User()?[0]);
            if (mine > 0) json["userInfo"] = Entry(standing[mine - 1], mine - 1);
            Send(callback + "Result", JsonSerializer.Serialize(json));
        }

        static Dictionary<string, object> Entry(string[] score, int index) => new Dictionary<string, object>
        {
            ["place"] = index + 1, ["uid"] = score[1], ["score"] = int.Parse(score[2]), ["nickname"] = score[3],
        };

        static Dictionary<string, object> Info(string[] c)
        {
            string[] texts = c[5].Split('|');
            return new Dictionary<string, object>
            {
                ["id"] = int.Parse(c[0]), ["name"] = texts[0], ["status"] = c[1] == "open" ? 1 : 2,
                ["startTime"] = long.Parse(c[3]), ["endTime"] = long.Parse(c[4]), ["ruleintro"] = texts[1], ["prizeintro"] = texts[2],
            };
        }

        /// <summary>0 not joined, 1 no prize (or not closed yet), 2 can get, 3 applying, 4 got.</summary>
        static int PrizeStatus(string[] c, string uid)
        {
            string[] claim = Rows("claim", 4).LastOrDefault(r => r[0] == c[0] && r[1] == uid);
            if (claim != null) return claim[2] == "got" ? 4 : 3;
            int place = Place(c[0], uid);
            if (place == 0) return 0;
            return c[1] == "closed" && place <= int.Parse(c[2]) ? 2 : 1;
        }

        /// <summary>The uid's place in the competition, 1 first; 0 when it has no score there.</summary>
        static int Place(string competition, string uid) => Standing(competition).FindIndex(s => s[1] == uid) + 1;

        /// <summary>Each player's best score in the competition, best first.</summary>
        static List<string[]> Standing(string competition) =>
            Rows("score", 4).Where(s => s[0] == competition).GroupBy(s => s[1])
                .Select(g => g.OrderByDescending(s => int.Parse(s[2])).First())
                .OrderByDescending(s => int.Parse(s[2])).ToList();

        static string[] User() => Rows("user", 2).FirstOrDefault();

        /// <summary>The competitions of the channel: none when the file's channel is another.</summary>
        static IEnumerable<string[]> Competitions(string channel) =>
            Rows("channel", 1).FirstOrDefault()?[0] == channel ? Rows("competition", 6) : Enumerable.Empty<string[]>();

        static string[] Current(string channel) => Competitions(channel).LastOrDefault(c => c[1] == "open");

        static string FilePath => Path.Combine(Application.persistentDataPath, "ranking.txt");

        /// <summary>The fields of the file's lines of that kind; the last field takes the rest of its line.</summary>
        static List<string[]> Rows(string kind, int fields)
        {
            if (!File.Exists(FilePath))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, Sample);
            }
            return File.ReadAllLines(FilePath).Select(l => l.Split(' ', fields + 1))
                .Where(w => w[0] == kind && w.Length == fields + 1).Select(w => w.Skip(1).ToArray()).ToList();
        }

        void Send(string method, string param) => UnityPlayer.UnitySendMessage(_handler, method, param);

        static void Record(string name, params object[] args)
        {
            string call = string.Join(" ", new object[] { name }.Concat(args));
            calls.Add(call);
            Debug.Log("PriroNor ranking: " + call);
        }
    }
}
