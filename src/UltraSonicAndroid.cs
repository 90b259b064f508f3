/*
 * Sends and receives numeric codes as audio through the native Ultrasonic library, splitting the
 * work between background threads and one scene component whose Update runs on the main thread.
 * For a send, the native encoder is primed with the code; a background thread pulls the encoded
 * wave into wave32f, and Update then copies it into a clip and plays it once. For receiving, the
 * first microphone records into a looping 10-second clip. A background thread repeatedly asks
 * Update to copy that clip into micData, cuts 1024-sample windows from the ring and feeds them to
 * the native decoder, sliding by 235 samples while the decoder asks to continue. Threads and
 * Update coordinate only through static flags and buffers, and decoded values reach receivedEvent
 * on the receive thread.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UltraSonicAndroid : MonoBehaviour
{
    /// <summary>
    /// These are compared against the byte and int results of the native calls: 0 means failure and
    /// 1 means success.
    /// </summary>
    public static readonly int False = 0, True = 1;

    /// <summary>
    /// Each member is a code width in bits mapped to a length value. send uses Code18Bit.
    /// </summary>
    public enum CodeLen
    {
        Code4Bit = 7,
        Code6Bit = 11,
        Code10Bit = 18,
        Code12Bit = 21,
        Code18Bit = 28,
        Code20Bit = 32,
        Code25Bit = 40,
        Code35Bit = 55
    }

    /// <summary>
    /// Takes the 1024-sample receiveBuffer window; its int result is read as SonicDecodeResult: 0
    /// give up, 1 continue, 2 success.
    /// </summary>
    [DllImport("Ultrasonic", EntryPoint="SonicDecode")]
    public static extern int SonicDecode([In,Out] short[] AudioBuffer);  //参数可以为list，倪，但list自己不能是结构体成员

    /// <summary>
    /// Called only after SonicDecode reports success. doReceive reads the value from DecodeData[0]
    /// and the length from len, and treats a True (1) return as success.
    /// </summary>
    [DllImport("Ultrasonic", EntryPoint="BitmapDecode")]
    public static extern byte BitmapDecode([In,Out] ulong[] DecodeData, ref byte len);

    /// <summary>
    /// send treats a False (0) return as refusal and starts no thread in that case.
    /// </summary>
    [DllImport("Ultrasonic", EntryPoint="SendSonicCode")]
    public static extern byte SendSonicCode(UInt64 code, Int32 code_len);

    /// <summary>
    /// After each call, doSend copies from whatever pbuf points to and uses the return value as the
    /// chunk length; a result of zero or less adds nothing to the wave.
    /// </summary>
    [DllImport("Ultrasonic", EntryPoint="GetCodeWave")]
    public static extern UInt16 GetCodeWave(ref System.IntPtr pbuf, UInt16 len);

    /// <summary>
    /// Cached scene component whose Update serves both the send and the microphone handshakes;
    /// createUltraSonic fills it in lazily.
    /// </summary>
    private static UltraSonicAndroid _ultraSonic = null;
    public static AudioClip codedata;

    private static bool _isSending = false;
    private static Thread _sendThread = null;
    /// <summary>
    /// Samples requested per GetCodeWave call; 37 calls of 1411 give 52207, the size of wave32f and
    /// of the send clip.
    /// </summary>
    private static readonly UInt16 readLength = 1411;
    private static IntPtr sendBuffer;
    private static float[] wave32f;
    private static bool canPlaySound = false;

    public static event Action<UInt64, int, int> receivedEvent;
    private static bool _isReceiving = false;
    /// <summary>
    /// When true, the next window is 1024 fresh samples; when false, the previous window slides
    /// forward by 235.
    /// </summary>
    private static bool doGetNew = true;
    private static short[] receiveBuffer = new short[1024];
    /// <summary>
    /// Base pause in milliseconds: doReceive sleeps twice this (200) after a delivered value and
    /// three times this (300) after a failed BitmapDecode.
    /// </summary>
    private static int waitToContinueDelay = 100;





    void Start()
    {
    }

    /// <summary>
    /// Hands work over to the main thread. Background threads set flags, and SetData, PlayOneShot
    /// and the microphone reads happen here.
    /// </summary>
    void Update()
    {
        if(canPlaySound)
        {
            canPlaySound = false;
            Debug.Log("update canPlaySound :" + canPlaySound);
            // wave32f holds the 52207 samples written by doSend, the same length as the clip
            // created in createUltraSonic.
            codedata.SetData(wave32f, 0);
            this.audio.PlayOneShot (codedata);
            _isSending = false;
        }

        if(canMicGetData)
        {
            canMicGetData = false;
            // Copies the whole looping microphone clip into micData, then records how far the
            // microphone has written so doReceive knows which samples are new.
            micSound.GetData(micData, 0);
            micPosition = Microphone.GetPosition(micName);
            // This is set last, after micData and micPosition are updated, because the receive
            // thread starts reading as soon as it sees the flag.
            isMicGotData = true;
        }
    }

    //需要发送的数据是16bit的，需要转换为32bit的，转换方法如下,暂时就只有正常发送需要转，语音识别都是32bit数据
    public static float pcm16uiTo32f(UInt16 us)
    {
        // Maps 0..65535 onto -1..1, clamped to at most 1. For example, 32767 becomes 0.
        float retF = us/32767f - 1;
        // 65535 gives about 1.00006, which this clamp brings back to 1; the smallest input, 0,
        // gives exactly -1.
        if(retF > 1)
            retF = 1;
        if(retF < -1)
            retF = -1;
        return retF;
    }

    //需要在麦上获得的数据一般是32f，需要转换为16i传递,转换方法如下
    public static Int16 pcm32fTo16i(float f)
    {
        // Expects samples in -1..1; the cast truncates toward zero, so 0.5 gives 16383.
        return (Int16)(f * 32767f);
    }

    ///--------------------------发送过程--------------------

    public static bool isDecoding
    {
        // Always reports false; no decode state is tracked here.
        get { return false; }
    }
    
    public static bool isSending
    {
        get { return _isSending; }
    }

    /// <summary>
    /// The getter builds a new background thread when none is cached. The setter only accepts null,
    /// which clears the cache so the next send gets a fresh thread.
    /// </summary>
    private static Thread sendThread {
        get { 
            if( _sendThread == null )
            {
                _sendThread = new Thread(doSend);
                _sendThread.IsBackground = true;
            }
            return _sendThread;
        }
        set {
            if(value == null)
                _sendThread = null;
        }
    }

    private static void doSend()
    {
        int pos = 0;
        int chunkLength = 0;
        int[] chunk = new int[readLength];
        // 52207 floats, enough for 37 full chunks of 1411 samples.
        wave32f = new float[52207];
        for (int i = 0; i < 37; i++)
        {
            chunkLength = GetCodeWave(ref sendBuffer, readLength);
            if (chunkLength > 0)
            {
                // Marshal.Copy always copies readLength values, but only the first chunkLength of
                // them are kept.
                Marshal.Copy(sendBuffer, chunk, 0, readLength);
                // BlockCopy counts bytes, so offsets and lengths are multiplied by 4, and each
                // 32-bit value is copied with its bit pattern unchanged rather than converted to a
                // float.
                Buffer.BlockCopy(chunk, 0, wave32f, pos * 4, chunkLength * 4);
                pos += chunkLength;
            }
        }
        // Filling the clip and playback are left to Update on the main thread.
        canPlaySound = true;
        // sendThread is cleared before _isSending, so once isSending reads false the getter is
        // already ready to build a new thread.
        sendThread = null;
        _isSending = false;
    }

    public static bool send(UInt64 code)
    {
        // Any active reception ends first, even if the send is then refused.
        if(UltraSonicAndroid.isReceiving)
            UltraSonicAndroid.stopReceive();

        if(isSending)
            return false;

        // The native encoder is primed with the code at length 28 (Code18Bit) before doSend pulls
        // the wave.
        if(SendSonicCode (code, (int)CodeLen.Code18Bit) == False)
            return false;

        // Cleared so Update does not play a leftover wave before doSend finishes filling wave32f.
        canPlaySound = false;
        _isSending = true;
        // Ensures a component exists whose Update will play the wave.
        createUltraSonic();

        // A started Thread cannot be started again, so this relies on the getter returning a fresh
        // thread.
        sendThread.Start ();
        return true;
    }

    ///--------------------------接收过程--------------------

    public static bool isReceiving
    {
        get { return _isReceiving; }
    }

    private static Thread _receiveThread = null;

    private static Thread receiveThread {
        get { 
            if( _receiveThread == null )
            {
                _receiveThread = new Thread(doReceive);
                _receiveThread.IsBackground = true;
            }
            return _receiveThread;
        }
        set {
            if(value == null)
                _receiveThread = null;
        }
    }

    /// <summary>
    /// Samples still owed to the end of receiveBuffer after a window was cut short at the end of
    /// the ring; they are read from index 0 on a later pass.
    /// </summary>
    private static int leftdatalen = 0;
    private static int index = 0;
    private static void doReceive()
    {
        while(true)
        {
            if(!isReceiving)
            {
                break;
            }
            
            // Snapshots the write position before asking for fresh data, so an unchanged position
            // after the handshake means the microphone wrote nothing new.
            oldmicPosition = micPosition;
            // Requests data from the main thread: Update sees this flag, copies the clip into
            // micData and refreshes micPosition.
            canMicGetData = true;
            isMicGotData = false;
            // Busy-waits until Update has copied the microphone data, or until stopReceive. Nothing
            // here sleeps or times out.
            while(true)
            {
                if(isMicGotData || !isReceiving)
                    break;
            }
            
            // With no new samples, the thread requests again instead of decoding.
            if(oldmicPosition == micPosition)
            {
                continue;//凡是非110感应时间的判断次数太多了，就还是继续吧，不然后续也一直是错的抹掉
            }
            // Decodes windows from the current snapshot until unread samples run out, the decoder
            // gives up or a code is found; micPosition does not change inside this loop.
            while (true) 
            {
                if(!isReceiving)
                {
                    break;
                }
                
                // Completes a window cut short at the end of the ring. The gap is always the last
                // leftdatalen slots, whether it came from a 1024-sample fill or a 235-sample
                // slide, and micReadPosition was reset to 0 at the wrap.
                if (leftdatalen > 0)
                {
                    for (int i = 0; i < leftdatalen; i++)
                    {
                        receiveBuffer[1024 - leftdatalen + i] = pcm32fTo16i(micData[micReadPosition]);
                        micReadPosition++;
                    }
                    leftdatalen = 0;
                }
                else if (doGetNew)
                {
                    // micData is a ring of 441000 samples (10 s at 44100 Hz). A window is taken in
                    // one piece if 1024 unread samples lie between the read and write positions,
                    // or, when the writer has already wrapped, if the window still fits before
                    // index 441000.
                    if (((micReadPosition + 1024) <= micPosition) || ((micReadPosition > micPosition) && ((micReadPosition + 1024) < 441000)))
                    {
                        for (int i = 0; i < 1024; i++)
                        {
                            receiveBuffer[i] = pcm32fTo16i(micData[micReadPosition]);
                            micReadPosition++;
                        }
                    }
                    else if (micReadPosition > micPosition)
                    {
                        // The window straddles the end of the ring. For example, micReadPosition
                        // 440500 leaves 500 samples to the end, so leftdatalen is 524: slots
                        // 0..499 come from the tail, then 524 samples from index 0 fill slots
                        // 500..1023 if the writer has passed them.
                        leftdatalen = 1024 - (441000 - micReadPosition);
                        for (int i = 0; i < (1024 - leftdatalen); i++)
                        {
                            receiveBuffer[i] = pcm32fTo16i(micData[micReadPosition]);
                            micReadPosition++;
                        }
                        micReadPosition = 0;
                        if (leftdatalen <= micPosition)
                        {
                            for (int i = 0; i < leftdatalen; i++)
                            {
                                receiveBuffer[1024 - leftdatalen + i] = pcm32fTo16i(micData[micReadPosition]);
                                micReadPosition++;
                            }
                            leftdatalen = 0;
                        }
                        else
                        {
                            // Not enough wrapped data yet; the outer loop refreshes the snapshot
                            // and the leftdatalen branch completes the window.
                            break;
                        }
                    }
                    else
                    {
                        // Fewer than 1024 unread samples are available, so the thread waits for
                        // the next snapshot.
                        break;
                    }
                }
                else
                {
                    // The decoder asked to continue, so the newest 789 samples are kept and 235
                    // new ones are appended, making consecutive windows overlap.
                    for (int i = 0; i < 789; i++)
                    {
                        receiveBuffer[i] = receiveBuffer[i + 235];
                    }
                    if (((micReadPosition + 235) <= micPosition) || ((micReadPosition > micPosition) && ((micReadPosition + 235) < 441000)))
                    {
                        for (int i = 789; i < 1024; i++)
                        {
                            receiveBuffer[i] = pcm32fTo16i(micData[micReadPosition]);
                            micReadPosition++;
                        }
                        leftdatalen = 0;
                    }
                    else if (micReadPosition > micPosition)
                    {
                        // Same wrap handling for 235 samples. For example, micReadPosition 440900
                        // leaves 100 to the end and leftdatalen is 135: slots 789..888 take the
                        // tail and slots 889..1023 take the start of the ring.
                        leftdatalen = 235 - (441000 - micReadPosition);
                        for (int i = 0; i < (235 - leftdatalen); i++)
                        {
                            receiveBuffer[789 + i] = pcm32fTo16i(micData[micReadPosition]);
                            micReadPosition++;
                        }
                        micReadPosition = 0;
                        if (leftdatalen <= micPosition)
                        {
                            for (int i = 0; i < leftdatalen; i++)
                            {
                                receiveBuffer[1024 - leftdatalen + i] = pcm32fTo16i(micData[micReadPosition]);
                                micReadPosition++;
                            }
                            leftdatalen = 0;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                sonicDecodeResult = (SonicDecodeResult)SonicDecode(receiveBuffer);
                if (sonicDecodeResult == SonicDecodeResult.Giveup)
                {
                    // On give up, the thread pauses 60 ms, then jumps the read position to the
                    // snapshot's write position, which drops the backlog before new data is
                    // collected.
                    doGetNew = true;
                    
                    Thread.Sleep(60);
                    
                    micReadPosition = micPosition;
                    break;//放弃2，换一组数据
                }
                else if (sonicDecodeResult == SonicDecodeResult.Continue)
                {
                    // The next pass slides the current window instead of taking a fresh one.
                    doGetNew = false;
                }
                else if (sonicDecodeResult == SonicDecodeResult.Success)
                {
                    doGetNew = true;
                    byte len = 0;
                    // BitmapDecode fills decodeData[0] and len; only a True result raises
                    // receivedEvent.
                    int ret = BitmapDecode(decodeData, ref len);
                    if(ret == True)
                    {
                        // receivedEvent runs here on the receive thread, and its third argument is
                        // always 0.
                        if(receivedEvent != null)
                            receivedEvent(decodeData[0], len, 0);

                        Debug.Log ("decode sucess");
                        Thread.Sleep(waitToContinueDelay*2);
                    }
                    else
                    {
                        Debug.Log ("decode failed");
                        Thread.Sleep(waitToContinueDelay*3);
                    }

                    // Skips anything recorded during the pause so decoding resumes on fresh
                    // samples.
                    micReadPosition = micPosition;
                    break;//解码失败2，更换一组数据
                }

            }
        }
        
        // Clearing the cached thread lets the next startReceive build a new one.
        receiveThread = null;
    }


    private static string micName;
    private static AudioClip micSound;
    private static float[] micData;
    private static bool canMicGetData = false;
    private static bool isMicGotData = false;
    /// <summary>
    /// micPosition is the write position copied by Update, oldmicPosition is the previous one, and
    /// micReadPosition is the read cursor within the ring.
    /// </summary>
    private static int micPosition = 0, oldmicPosition = 0, micReadPosition = 0;
    public enum SonicDecodeResult
    {
        Giveup = 0,
        Continue = 1,
        Success = 2,
    }
    private static SonicDecodeResult sonicDecodeResult;
    private static ulong[] decodeData;
    
    public static void startReceive()
    {
        if (isReceiving)
        {
            return;
        }
        if (Microphone.devices.Length <= 0)
        {
            return;
        }
        // A stopped reception may still be ending on its thread, which cannot be started again.
        _receiveThread?.Join();
        micName = Microphone.devices[0];
        // Loops a 10-second recording at 44100 Hz; for a mono device that is 441000 samples, the
        // ring size doReceive hard-codes.
        micSound = Microphone.Start(micName, true, 10, 44100);
        if (micSound == null)
        {
            return;
        }
        micData = new float[micSound.samples * micSound.channels];
        doGetNew = true;
        // Reading restarts at index 0 with no half-filled window pending.
        micReadPosition = leftdatalen = 0;
        _isReceiving = true;
        canMicGetData = false;
        isMicGotData = false;
        // One slot is enough because only decodeData[0] is read after BitmapDecode.
        decodeData = new ulong[1];
        // A component must exist so Update can serve the microphone handshake.
        createUltraSonic();
        receiveThread.Start ();
    }
    
    /// <summary>
    /// Ends the microphone here, on the caller's main thread; the receive thread ends on its own.
    /// </summary>
    public static void stopReceive()
    {
        _isReceiving = false;
        Microphone.End(micName);
    }

    /// <summary>
    /// Reuses an existing component in the scene, if any. Either way the component gets the
    /// 52207-sample mono send clip.
    /// </summary>
    private static void createUltraSonic() {
        // Returns early once a component is cached, so codedata is created only on the first call
        // and later sends reuse it.
        if( _ultraSonic != null )
            return;
        _ultraSonic = FindObjectOfType( typeof(UltraSonicAndroid) ) as UltraSonicAndroid;
        if( _ultraSonic == null )
        {
            GameObject go = new GameObject("UltraSonicAndroid");
            _ultraSonic = go.AddComponent<UltraSonicAndroid>();
        }
        // 52207 samples of one channel at 44100 Hz is about 1.18 s of sound, neither 3D nor
        // streamed.
        codedata = AudioClip.Create("SendSound", 52207, 1, 44100, false, false);
        // RequireComponent guarantees an AudioSource on a newly added component's object; that is
        // what audio returns here and what Update plays through.
        _ultraSonic.audio.clip = codedata;
    }
}
