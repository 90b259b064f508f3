/// <summary>
/// Callback contract for ranking operations: initialization, score upload, personal and competition
/// rank queries, prize listing, prize claiming and rule lookup. Each operation has a paired Fail
/// and Result method, and every method receives one string parameter and returns nothing.
/// </summary>
public interface IPriroNorRankingPluginHandler {

    //回调初始化游戏动作
    void OnInitFail(string param);
    void OnInitResult(string param);
    //提交积分动作
    void OnUploadScoreFail(string param);
    void OnUploadScoreResult(string param);
    //查询个人排名信息动作
    void OnGetCompetitionMyRankFail(string param);
    void OnGetCompetitionMyRankResult(string param);
    //查询本赛事排名动作
    void OnGetCompetitionGlobalRankFail(string param);
    void OnGetCompetitionGlobalRankResult(string param);
    //获取指定赛事的奖品列表
    void OnGetPrizeInfoListFail(string param);
    void OnGetPrizeInfoListResult(string param);
    //领取奖品
    void OnApplyforPrizeFail(string param);
    void OnApplyforPrizeResult(string param);
    //获取赛事规则
    void OnGetRuleByCompetitionIdFail(string param);
    void OnGetRuleByCompetitionIdResult(string param);

}
