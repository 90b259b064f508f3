/// <summary>
/// Plain data holders for one leaderboard row and one competition prize entry, with every field
/// kept as a string except the prize id and status.
/// </summary>
public class RankInfo
{
    public string _place;
    public string _uid;
    public string _score;
    public string _nickname;

    public string ToString()
    {
        return string.Format("{0},{1},{2},{3}",
            _place, _uid, _score, _nickname);
    }
}

public class CompetitionPrizeInfo
{
    /// <summary>
    /// The values match the integers that readPrizeInfo casts from myPrizeStatus.
    /// </summary>
    public enum PrizeStatus
    {
        NOT_JOIN = 0,
        NO_PRIZE = 1,
        CAN_GET_PRIZE = 2,
        APPLYING_PRIZE = 3,
        GOT_RPIZE = 4,
    }
    public int _id;
    public string _name;
    public string _myPlace;
    public string _myScore;
    public PrizeStatus _prizeStatus;
    public string ToString()
    {
        return string.Format("{0},{1},{2},{3},{4}",
            _id, _name,
            _myPlace, _myScore, _prizeStatus);
    }
}
