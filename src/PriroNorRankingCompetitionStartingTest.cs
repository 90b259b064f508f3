/*
 * Implements the same RankingBase and handler interface as PriroNorRanking without calling any
 * plugin. The status methods return fixed values, and each request method passes a hard-coded
 * reply straight to its own On*Result handler. Each handler logs the raw param, parses it, logs
 * each entry and raises the matching RankingBase notice. Because the call is synchronous, the
 * notice fires before the request method returns, and with no try/catch here any parse exception
 * reaches whoever called the request method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PriroNorRankingCompetitionStartingTest : RankingBase, IPriroNorRankingPluginHandler
{
    /// <summary>
    /// Cleared and refilled by each result handler, then passed to the notices as the same
    /// instance.
    /// </summary>
    List<RankInfo> _myRankInfoList;
    List<RankInfo> _globalRankInfoList;
    List<CompetitionPrizeInfo> _prizeInfoList;

    void Awake()
    {
        _myRankInfoList = new List<RankInfo>();
        _globalRankInfoList = new List<RankInfo>();
        _prizeInfoList = new List<CompetitionPrizeInfo>();
    }

    /// <summary>
    /// Nothing to set up, since no request here depends on a channel id or an init result.
    /// </summary>
    public override void init() {
    }

    /// <summary>
    /// These fixed answers make the component report enabled, online, competition running and
    /// challenge available at all times.
    /// </summary>
    public override bool isEnabled() {
        return true;
    }

    public override bool isNoNetwork() {
        return false;
    }

    public override bool isCompetitionStarting() {
        return true;
    }

    public override bool getChallengeStatus() {
        return true;
    }

    public override void uploadScore(int score, string antiCheating, string nickname) {
        // The reply splits into five elements with the last one empty ("200","1","123","1",""),
        // which passes the Length == 5 check and reports Success.
        OnUploadScoreResult("[200,1,123,1,]");
    }

    public override void getMyRank() {
        // Yields three entries: userInfo with place 274074 first, then top places 1 and 2. The
        // extra "rankNum" field is not read.
        OnGetCompetitionMyRankResult("{\"userInfo\":{\"place\":274074,\"uid\":5274,\"score\":4363225,\"nickname\":\"100000001\",\"level\":0,\"levelname\":\"\"},\"rankNum\":100,\"top\":[{\"place\":1,\"score\":9999999,\"uid\":6127,\"nickname\":\"100000002\",\"level\":0,\"levelname\":\"\"},{\"place\":2,\"score\":9888888,\"uid\":5137,\"nickname\":\"100000002\",\"level\":0,\"levelname\":\"\"}]}");
    }

    public override void getGobalRank() {
        // The top array repeats the place-1 entry three times, and readRankInfo keeps each copy,
        // so the list ends with five entries.
        OnGetCompetitionGlobalRankResult("{\"userInfo\":{\"place\":274074,\"uid\":5274,\"score\":4363225,\"nickname\":\"100000001\",\"level\":0,\"levelname\":\"\"},\"top\":[{\"place\":1,\"score\":9999999,\"uid\":6127,\"nickname\":\"100000002\",\"level\":0,\"levelname\":\"\"},{\"place\":1,\"score\":9999999,\"uid\":6127,\"nickname\":\"100000002\",\"level\":0,\"levelname\":\"\"},{\"place\":1,\"score\":9999999,\"uid\":6127,\"nickname\":\"100000002\",\"level\":0,\"levelname\":\"\"},{\"place\":2,\"score\":9888888,\"uid\":5137,\"nickname\":\"100000002\",\"level\":0,\"levelname\":\"\"}]}");
    }

    public override void getPrizeList() {
        // Two entries share id 3 and have myPrizeStatus 4 and 2, which map to GOT_RPIZE and
        // CAN_GET_PRIZE.
        OnGetPrizeInfoListResult("{\"list\":[{\"id\":3,\"name\":\"name1\",\"status\":4,\"joinNum\":0,\"myPrizeStatus\":4,\"myPlace\":0,\"myScore\":0,\"startTime\":1397009417,\"endTime\":1397628617},{\"id\":3,\"name\":\"name2\",\"status\":4,\"joinNum\":0,\"myPrizeStatus\":2,\"myPlace\":0,\"myScore\":0,\"startTime\":1397009417,\"endTime\":1397628617}]}");
    }

    public override void applyforPrize(int competitionId, string phone) {
        // Ignores both arguments and always reports result 0.
        OnApplyforPrizeResult("0");
    }

    public void OnInitFail(string param)
    {
        Debug.Log("OnInitFail " + param);
    }

    /// <summary>
    /// Only logs; the fixed status answers above are not affected by any init callback.
    /// </summary>
    public void OnInitResult(string param)
    {
        Debug.Log("OnInitResult ");
    }

    public void OnUploadScoreFail(string param)
    {
        Debug.Log("OnUploadScoreFail " + param);
        // Passes the raw failure text through as the notice message.
        noticeUploadScoreResult(false, param);
    }

    public void OnUploadScoreResult(string param)
    {
        Debug.Log("OnUploadScoreResult " + param);
        // An empty reply "[]" becomes a single empty element here and falls to the else branch.
        string[] resultArray = param.Replace("[", string.Empty).Replace("]", string.Empty).Split(',');
        Debug.Log(resultArray.Length);
        // Unlike PriroNorRanking, any other element count or code, 201 included, reports UnknowError.
        // The fifth element is not parsed; a non-numeric one among the first four throws, since
        // nothing here catches.
        if(resultArray.Length == 5)
        {
            int result = int.Parse(resultArray[0]);
            int user_rank = int.Parse(resultArray[1]);
            int levelID = int.Parse(resultArray[2]);
            int teamId = int.Parse(resultArray[3]);
            string myAnswer = resultArray[4];
            switch (result)
            {
                case 200:
                    Debug.Log("OnUploadScoreResult: Success");
                    noticeUploadScoreResult(true, "Success");
                    break;
                case 202:
                    Debug.Log("OnUploadScoreResult: CompetitionEnded");
                    noticeUploadScoreResult(false, "CompetitionEnded");
                    break;
                default:
                    Debug.Log("OnUploadScoreResult: UnknowError");
                    noticeUploadScoreResult(false, "UnknowError");
                    break;
            }
        }
        else
        {
            noticeUploadScoreResult(false, "UnknowError");
        }
    }

    public void OnGetCompetitionMyRankFail(string param)
    {
        Debug.Log("OnGetCompetitionMyRankFail " + param);
    }

    public void OnGetCompetitionMyRankResult(string param)
    {
        Debug.Log("OnGetCompetitionMyRankResult " + param);
        JSONObject baseJson = new JSONObject(param);
        JSONObject userInfoJson = baseJson.GetField("userInfo");
        JSONObject topJson = baseJson.GetField("top");

        _myRankInfoList.Clear();
        // Parsing goes through PriroNorRanking's static readers, so entries come out the same as from
        // the live service.
        PriroNorRanking.readRankInfo(_myRankInfoList, userInfoJson);
        // userInfo is added first, then top entries in order; a null userInfo adds nothing.
        if (topJson != null)
        {
            for (int i = 0; i < topJson.list.Count; i++)
            {
                PriroNorRanking.readRankInfo(_myRankInfoList, topJson[i]);
            }
        }
        foreach (RankInfo info in _myRankInfoList)
        {
            // info has the static type RankInfo, so the base four-field ToString is logged even
            // for PriroNorRankInfo entries.
            Debug.Log(info.ToString());
        }
        noticeGetMyRankListResult(_myRankInfoList);
    }

    public void OnGetCompetitionGlobalRankFail(string param)
    {
        Debug.Log("OnGetCompetitionGlobalRankFail " + param);
    }

    /// <summary>
    /// Same flow as the own-rank handler, but on the global list and the global notice.
    /// </summary>
    public void OnGetCompetitionGlobalRankResult(string param)
    {
        Debug.Log("OnGetCompetitionGlobalRankResult " + param);
        JSONObject baseJson = new JSONObject(param);
        JSONObject userInfoJson = baseJson.GetField("userInfo");
        JSONObject topJson = baseJson.GetField("top");

        _globalRankInfoList.Clear();
        PriroNorRanking.readRankInfo(_globalRankInfoList, userInfoJson);
        if (topJson != null)
        {
            for (int i = 0; i < topJson.list.Count; i++)
            {
                PriroNorRanking.readRankInfo(_globalRankInfoList, topJson[i]);
            }
        }
        foreach (RankInfo info in _globalRankInfoList)
        {
            Debug.Log(info.ToString());
        }
        noticeGetGlobalRankListResult(_globalRankInfoList);
    }

    public void OnGetPrizeInfoListFail(string param)
    {
        Debug.Log("OnGetPrizeInfoListFail " + param);
    }

    public void OnGetPrizeInfoListResult(string param)
    {
        Debug.Log("OnGetPrizeInfoListResult " + param);
        JSONObject baseJson = new JSONObject(param);
        JSONObject listJson = baseJson.GetField("list");

        // A missing "list" still clears the list and raises the notice with no entries.
        _prizeInfoList.Clear();
        if (listJson != null)
        {
            for (int i = 0; i < listJson.list.Count; i++)
            {
                PriroNorRanking.readPrizeInfo(_prizeInfoList, listJson[i]);
            }
        }
        foreach (CompetitionPrizeInfo info in _prizeInfoList)
        {
            // The loop variable is typed CompetitionPrizeInfo, so this logs id, name, place, score
            // and status name without the level, time or join fields.
            Debug.Log(info.ToString());
        }
        noticeGetPrizeListResult(_prizeInfoList);
    }

    public void OnApplyforPrizeFail(string param)
    {
        Debug.Log("OnApplyforPrizeFail " + param);
        // Failure maps to -1, the same code PriroNorRanking reports.
        noticeApplyPrizeResult(-1);
    }

    public void OnApplyforPrizeResult(string param)
    {
        Debug.Log("OnApplyforPrizeResult " + param);
        // A non-numeric reply throws from int.Parse before any notice is raised.
        int result = int.Parse(param);
        noticeApplyPrizeResult(result);
    }

    public void OnGetRuleByCompetitionIdFail(string param)
    {
        Debug.Log("OnGetRuleByCompetitionIdFail " + param);
    }

    public void OnGetRuleByCompetitionIdResult(string param)
    {
        Debug.Log("OnGetRuleByCompetitionIdResult " + param);
        JSONObject baseJson = new JSONObject(param);
        string strRule = baseJson.GetField("ruleintro").str;
        string strPrize = baseJson.GetField("prizeintro").str;
    }
}
