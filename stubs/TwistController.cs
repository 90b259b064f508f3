// Stand-in for the toy twist gesture recognizer (TwistController): while it runs, a twist given by the
// host (Twist) raises onTwistEvent with the toy's match id and the rotation in radians.
using UnityEngine;

public class TwistController : MonoBehaviour
{
    public delegate void TwistEventDelegate(int matchIdentifier, float rotation);
    public event TwistEventDelegate onTwistEvent;
    bool _running;

    public void run() => _running = true;
    public void stop() => _running = false;
    public bool isRunning() => _running;

    /// <summary>A twist of the toy on the touch screen; heard only while the recognizer runs.</summary>
    public void Twist(int matchIdentifier, float degrees)
    {
        if (_running) onTwistEvent?.Invoke(matchIdentifier, degrees * Mathf.PI / 180f);
    }
}
