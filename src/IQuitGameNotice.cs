/// <summary>
/// Notification contract with one parameterless method, onPrepareApplicationQuit, that returns
/// nothing.
/// </summary>
public interface IQuitGameNotice
{
    void onPrepareApplicationQuit();
}
