/// <summary>
/// A friend's rank in the 360 game center.
/// </summary>
public class GameCenter360FriendRank
{
	public string qid;
	public string nick;
	public string rank;
	public string score;
	public string avatar;
}
