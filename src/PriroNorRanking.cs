/*
 * Wraps a native ranking plugin for a competition leaderboard behind RankingBase. Setup is driven
 * by events: Awake subscribes to the plugin init event, whose handler reads the channel id and
 * starts ranking init, and OnInitResult or OnInitFail then set the flags that gate every request.
 * Request methods forward to PriroNorRankingPlugin with the stored channel id. The On* callbacks
 * parse JSON or bracketed replies, refill the shared lists and hand them to the RankingBase notice
 * methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The On* methods form the IPriroNorRankingPluginHandler side; they set the flags and lists below and
/// raise the notice callbacks.
/// </summary>
public class PriroNorRanking : RankingBase, IPriroNorRankingPluginHandler {
    /// <summary>
    /// ToString joins all eleven fields with commas in declaration order, and commas inside values
    /// are not escaped.
    /// </summary>
    public class CompetitionInfo
    {
        public string _id;
        public string _name;
        public string _marketId;
        public string _createTime;
        public string _startTime;
        public string _endTime;
        public string _prizeIntro;
        public string _ruleIntro;
        public string _status;
        public string _title;
        public string _content;

        public string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                _id, _name, _marketId,
                _createTime, _startTime, _endTime,
                _prizeIntro, _ruleIntro, _status,
                _title, _content);
        }
    }
    /// <summary>
    /// readRankInfo fills the level fields only when the JSON has "level" and "levelname";
    /// otherwise they stay null and print as empty.
    /// </summary>
    public class PriroNorRankInfo : RankInfo
    {
        public string _level;
        public string _levelName;

        public string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4},{5}",
                _place, _uid, _score, _nickname, _level, _levelName);
        }
    }
    /// <summary>
    /// Built by readPrizeInfo: _id and _prizeStatus are parsed to numbers, and the other fields
    /// keep the JSON strings.
    /// </summary>
    public class PriroNorPrizeInfo : CompetitionPrizeInfo
    {
        public string _status;
        public string _joinNum;
        public string _level;
        public string _levelName;
        public string _startTime;
        public string _endTime;

        public string ToString()
        {
            return string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10}",
                _id, _name,
                _status, _joinNum, _prizeStatus,
                _myPlace, _myScore, _level, _levelName, 
                _startTime, _endTime
                );
        }
    }

    /// <summary>
    /// Read from PriroNorPlugin when the init event fires and passed to every channel-based plugin
    /// call; it is null before that.
    /// </summary>
    string _channelNum = null;
    /// <summary>
    /// Set by OnInitResult; until then each request method returns without calling the plugin.
    /// </summary>
    bool _inited = false;
    /// <summary>
    /// Set by OnInitFail for "NoneInternetConnection" and never cleared here, so requests stay
    /// blocked for the rest of this component's lifetime.
    /// </summary>
    bool _noNetwork = false;
    bool _networkError = false;
    /// <summary>
    /// Both are set by OnInitResult: code 1 sets both, code 2 sets _enabled and clears
    /// _competitionStarting, and code -1 clears only _enabled.
    /// </summary>
    bool _enabled = false;
    bool _competitionStarting = false;

    /// <summary>
    /// Each list is cleared and refilled by its result callback, and the same instance goes to the
    /// notice, so a listener that keeps it sees the next result overwrite it.
    /// </summary>
    List<RankInfo> _myRankInfoList;
    List<RankInfo> _globalRankInfoList;
    List<CompetitionPrizeInfo> _prizeInfoList;

    void Awake()
    {
        _myRankInfoList = new List<RankInfo>();
        _globalRankInfoList = new List<RankInfo>();
        _prizeInfoList = new List<CompetitionPrizeInfo>();

		PriroNorPluginMsgManager.initOKEvent += priroNorPluginInitOK;
	}
	
	void OnDestroy()
	{
		PriroNorPluginMsgManager.initOKEvent -= priroNorPluginInitOK;
	}
    
	public void priroNorPluginInitOK(string param) {
		_channelNum = PriroNorPlugin.getChannelId();
        PriroNorRankingPlugin.init(_channelNum, gameObject.name);
    }

    /// <summary>
    /// Left empty: setup waits for the plugin init event, where the channel id is read from
    /// PriroNorPlugin.
    /// </summary>
    public override void init()
    {
		// 移到leDouPluginInitOK(string param)
    }

	public override bool isEnabled()
	{
        // Needs both flags, so after result code 2 this is false even though _enabled is true.
        return _enabled && _competitionStarting;
	}

	public override bool isNoNetwork()
	{
        return _noNetwork;
	}

	public override bool isCompetitionStarting()
	{
        // After code -1 this keeps the earlier _competitionStarting value, which is false unless a
        // code 1 came first.
        return _inited && _competitionStarting;
	}

	public override void uploadScore(int score, string antiCheating, string nickname)
	{
        // Guard shared by the request methods: before init, or after a no-network failure, the
        // call is dropped and no notice is raised.
        if (!_inited || _noNetwork)
        {
            return;
        }

        // Only null triggers the plugin lookup; an empty nickname is sent as given.
        if (nickname == null)
        {
            nickname = PriroNorRankingPlugin.getUserNickName();
        }

        PriroNorRankingPlugin.uploadScore(_channelNum, nickname, antiCheating, score);
    }

    public override void getMyRank()
    {
        if (!_inited || _noNetwork)
        {
            return;
        }

        PriroNorRankingPlugin.getCompetitionMyRank(_channelNum);
    }

    public override void getGobalRank()
    {
        if (!_inited || _noNetwork)
        {
            return;
        }
        PriroNorRankingPlugin.getCompetitionGlobalRank(_channelNum);
    }

    public override void getPrizeList()
    {
        if (!_inited || _noNetwork)
        {
            return;
        }
        // Returns early unless the plugin reports user status 1, again with no notice raised.
        if (PriroNorRankingPlugin.getUserStatus() != 1)
        {
            return;
        }

        PriroNorRankingPlugin.getPrizeInfoList(_channelNum, 0, 999);
    }

    public override void challenge()
    {
        if (!_inited || _noNetwork)
        {
            return;
        }
        PriroNorRankingPlugin.challenge();
    }

    public override bool getChallengeStatus()
    {
        if (!_inited || _noNetwork)
        {
            return false;
        }

        return PriroNorRankingPlugin.getChallengeStatus();
    }



    public override void applyforPrize(int competitionId, string phoneNum)
    {
        if (!_inited || _noNetwork)
        {
            return;
        }
        // Same user-status gate as getPrizeList; when it fails, no apply-prize notice follows.
        if (PriroNorRankingPlugin.getUserStatus() != 1)
        {
            return;
        }
        PriroNorRankingPlugin.applyforPrize(_channelNum, competitionId, phoneNum);
    }

    /// <summary>
    /// Returns rule text, a newline, then prize text. It returns null when not ready, when the
    /// plugin gives null or empty, when either field is missing, or when parsing throws and is
    /// logged.
    /// </summary>
    public override string getCompetitionInfo()
    {
        if (!_inited || _noNetwork)
        {
            return null;
        }

        try
        {
            string strContent = PriroNorRankingPlugin.getCompetitionInfo();
            if (!String.IsNullOrEmpty(strContent))
            {
                JSONObject json = new JSONObject(strContent);
                if (json.GetField("ruleintro") != null && json.GetField("prizeintro") != null)
                {
                    string ruleIntro = json.GetField("ruleintro").str;
                    string prizeIntro = json.GetField("prizeintro").str;
                    // The two-backslash form is replaced first. For the characters a\\nb,
                    // replacing the single form first would match only the last backslash and n
                    // and leave a stray backslash; this order gives a, newline, b.
                    ruleIntro = ruleIntro.Replace("\\\\n", "\n").Replace("\\n", "\n");
                    prizeIntro = prizeIntro.Replace("\\\\n", "\n").Replace("\\n", "\n");
                    return ruleIntro + "\n" + prizeIntro;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }

        return null;
    }

    public override void popupBox(string title, string msg)
    {
        // Checks only _inited, so popups still go to the plugin after a no-network failure.
        if (!_inited)
        {
            return;
        }
        PriroNorRankingPlugin.popupBox(title, msg);
    }

    public void OnInitFail(string param)
    {
        // Reasons other than these two strings change nothing, and in every case _inited stays
        // false, so requests remain blocked.
        if(param == "NoneInternetConnection")
        {
            _noNetwork = true;
        }
        else if(param == "NetworkError")
        {
            _networkError = true;
        }
    }

    public void OnInitResult(string param)
    {
        // Set before parsing, so a non-numeric param still marks the component initialised before
        // int.Parse throws; codes other than -1, 1 and 2 change no other flag.
        _inited = true;
        int result = int.Parse(param);
        switch (result)
        {
            //非乐斗渠道
            case -1:
                _enabled = false;
                break;
            //开启比赛
            case 1:
                _enabled = true;
                _competitionStarting = true;
                break;
            //关闭比赛
            case 2:
                _enabled = true;
                _competitionStarting = false;
                break;
        }
    }

    public void OnUploadScoreFail(string param)
    {
        noticeUploadScoreResult(false, param);
    }

    public void OnUploadScoreResult(string param)
    {
        try
        {
            // Brackets are stripped and the text is split on commas, so "[200,1,123,1,]" gives
            // "200","1","123","1","" and only the first element is read. Codes other than 200, 201
            // and 202 raise no notice, and a null or non-numeric param is caught and logged.
            string[] resultArray = param.Replace("[", string.Empty).Replace("]", string.Empty).Split(',');
            if (resultArray.Length > 0)
            {
                int result = int.Parse(resultArray[0]);
                switch (result)
                {
                    case 200:
                        noticeUploadScoreResult(true, "Success");
                        break;
                    case 201:
                        noticeUploadScoreResult(false, "UnknowError");
                        break;
                    case 202:
                        noticeUploadScoreResult(false, "CompetitionEnded");
                        break;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public void OnGetCompetitionMyRankFail(string param)
    {
    }

    public void OnGetCompetitionMyRankResult(string param)
    {
        try
        {
            JSONObject baseJson = new JSONObject(param);
            JSONObject userInfoJson = baseJson.GetField("userInfo");
            JSONObject topJson = baseJson.GetField("top");

            // The caller's own "userInfo" row goes in first, then each "top" entry in order. A
            // missing userInfo adds nothing, and an entry that fails to parse is skipped inside
            // readRankInfo while the rest continue.
            _myRankInfoList.Clear();
            readRankInfo(_myRankInfoList, userInfoJson);
            if (topJson != null)
            {
                for (int i = 0; i < topJson.list.Count; i++)
                {
                    readRankInfo(_myRankInfoList, topJson[i]);
                }
            }
            noticeGetMyRankListResult(_myRankInfoList);

        }
        catch (Exception e)
        {
			Debug.Log(e.ToString());
        }
    }

    public void OnGetCompetitionGlobalRankFail(string param)
    {
    }

    public void OnGetCompetitionGlobalRankResult(string param)
    {
        try
        {
            JSONObject baseJson = new JSONObject(param);
            JSONObject userInfoJson = baseJson.GetField("userInfo");
            JSONObject topJson = baseJson.GetField("top");

            // Same layout as the own-rank result, but it fills the global list and raises the
            // global notice.
            _globalRankInfoList.Clear();
            readRankInfo(_globalRankInfoList, userInfoJson);
            if (topJson != null)
            {
                for (int i = 0; i < topJson.list.Count; i++)
                {
                    readRankInfo(_globalRankInfoList, topJson[i]);
                }
            }
            noticeGetGlobalRankListResult(_globalRankInfoList);

        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public void OnGetPrizeInfoListFail(string param)
    {
    }

    public void OnGetPrizeInfoListResult(string param)
    {
        try
        {
            JSONObject baseJson = new JSONObject(param);
            JSONObject listJson = baseJson.GetField("list");

            // An absent "list" still clears the list and raises the notice with zero entries.
            _prizeInfoList.Clear();
            if (listJson != null)
            {
                for (int i = 0; i < listJson.list.Count; i++)
                {
                    readPrizeInfo(_prizeInfoList, listJson[i]);
                }
            }
            noticeGetPrizeListResult(_prizeInfoList);
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    public void OnApplyforPrizeFail(string param)
    {
        noticeApplyPrizeResult(-1);
    }

    public void OnApplyforPrizeResult(string param)
    {
        // Not inside a try, so a non-numeric reply throws out of this callback and no notice is
        // raised.
        int result = int.Parse(param);
        noticeApplyPrizeResult(result);
    }

    public void OnGetRuleByCompetitionIdFail(string param)
    {
    }

    public void OnGetRuleByCompetitionIdResult(string param)
    {
        try
        {
            JSONObject baseJson = new JSONObject(param);
            string strRule = baseJson.GetField("ruleintro").str;
            string strPrize = baseJson.GetField("prizeintro").str;
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
    }

    /// <summary>
    /// Appends one entry and returns it, or returns null. A null list or object adds nothing, and
    /// an object with no keys adds a null entry. uid, score, nickname and place are required; if
    /// any is missing the exception is logged and nothing is added, because Add runs only after
    /// every read.
    /// </summary>
    public static RankInfo readRankInfo(List<RankInfo> list, JSONObject rankInfoObject)
    {
        if (list == null || rankInfoObject == null)
        {
            return null;
        }

        PriroNorRankInfo info = null;
        try
        {
            if (rankInfoObject.keys.Count > 0)
            {
                info = new PriroNorRankInfo();
                info._uid = rankInfoObject.GetField("uid").str;
                info._score = rankInfoObject.GetField("score").str;
                info._nickname = rankInfoObject.GetField("nickname").str;
                info._place = rankInfoObject.GetField("place").str;
                if (rankInfoObject.GetField("level") != null)
                {
                    info._level = rankInfoObject.GetField("level").str;
                }
                if (rankInfoObject.GetField("levelname") != null)
                {
                    info._levelName = rankInfoObject.GetField("levelname").str;
                }
            }

            list.Add(info);
            return info;
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }

        return null;
    }

    
    /// <summary>
    /// Builds one prize entry. Every field except level and levelname is required, and id and
    /// myPrizeStatus must be numeric; otherwise the exception is logged, null is returned and
    /// nothing is added.
    /// </summary>
    public static CompetitionPrizeInfo readPrizeInfo(List<CompetitionPrizeInfo> list, JSONObject prizeInfoObject)
    {
        if (list == null || prizeInfoObject == null)
        {
            return null;
        }

        try
        {
            PriroNorPrizeInfo info = new PriroNorPrizeInfo();
            info._id = int.Parse(prizeInfoObject.GetField("id").str);
            info._name = prizeInfoObject.GetField("name").str;
            info._status = prizeInfoObject.GetField("status").str;
            info._joinNum = prizeInfoObject.GetField("joinNum").str;
            string myPrizeStatus = prizeInfoObject.GetField("myPrizeStatus").str;
            int status = int.Parse(myPrizeStatus);
            // The cast does not check range: "2" gives CAN_GET_PRIZE, while "7" gives an unnamed
            // PrizeStatus of 7.
            info._prizeStatus = (CompetitionPrizeInfo.PrizeStatus)status;
            info._myPlace = prizeInfoObject.GetField("myPlace").str;
            info._myScore = prizeInfoObject.GetField("myScore").str;
            if (prizeInfoObject.GetField("level") != null)
            {
                info._level = prizeInfoObject.GetField("level").str;
            }
            if (prizeInfoObject.GetField("levelname") != null)
            {
                info._levelName = prizeInfoObject.GetField("levelname").str;
            }
            info._startTime = prizeInfoObject.GetField("startTime").str;
            info._endTime = prizeInfoObject.GetField("endTime").str;

            list.Add(info);
            return info;
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
        return null;
    }
}
