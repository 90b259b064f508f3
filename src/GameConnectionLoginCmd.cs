/// <summary>
/// Enters the game with the account's bypass id, after the sign-in.
/// </summary>
public class GameConnectionLoginCmd : GameConnectionCmd
{
	public int _bypassId;
}
