/*
 * Static facade that keeps no state of its own. Every member forwards to UltraSonicAndroid to
 * subscribe handlers, send a code, or start and stop reception.
 */
using System;
using UnityEngine;

public class UltraSonic : MonoBehaviour
{
    /// <summary>
    /// Handlers added here are invoked on the receive thread, not on Unity's main thread.
    /// </summary>
    public static void addReceivedEvent(Action<ulong, int, int> action) 
    {
        UltraSonicAndroid.receivedEvent += action;
    }

    public static void removeReceivedEvent(Action<ulong, int, int> action) 
    {
        UltraSonicAndroid.receivedEvent -= action;
    }

    public static bool isSending {
        get { return UltraSonicAndroid.isSending; }
    }

    public static bool send(UInt64 code)
    {
        return UltraSonicAndroid.send(code);
    }

    public static bool isReceiving {
        get { return UltraSonicAndroid.isReceiving; }
    }

    public static void startReceive()
    {
        UltraSonicAndroid.startReceive();
    }

    public static void stopReceive()
    {
        UltraSonicAndroid.stopReceive();
    }
}
