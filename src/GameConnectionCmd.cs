/// <summary>
/// A command sent to the game server.
/// </summary>
public class GameConnectionCmd
{
}
