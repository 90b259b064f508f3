/*
 * Covers the sound code path: send writes a wave to the speaker file, and reception reads a wave
 * through the microphone and reports each decoded code with its length through the received event.
 * Receive wraps one reception, using a quieter copy of a wave after a stretch of silence, and
 * returns the first code and length heard. Other tests cover the 52207-sample limit on a codec
 * wave, how stop and send end a reception, and how a reception restarted right away still hears
 * the next code.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Sound codes: the codec stand-in, the speaker and microphone, UltraSonic's send and receive.</summary>
public class UltraSonicTests : Fresh
{
    // What a reception makes of a wave heard quieter, after some silence.
    (ulong, int) Receive(float[] wave, int offset)
    {
        string path = Path.Combine(dataDir, "mic.wav");
        // offset zero samples come first, and then the wave is scaled to 0.3 of its amplitude.
        WavFile.Write(path, new float[offset].Concat(wave.Select(f => f * 0.3f)).ToArray());
        Microphone.Hear(path);
        (ulong, int)? got = null;
        Action<ulong, int, int> heard = (code, len, version) => got = (code, len);
        UltraSonic.addReceivedEvent(heard);
        UltraSonic.startReceive();
        RunUntil(() => got != null);
        UltraSonic.removeReceivedEvent(heard);
        UltraSonic.stopReceive();
        ReceptionEnded();
        // If no code was reported, the result is (0, 0).
        return got ?? default;
    }

    static float[] Speaker() => WavFile.Read(WavFile.speakerPath);

    [Fact]
    public void SendPlaysOneCodeAtATimeOnTheSpeaker()
    {
        Assert.False(UltraSonic.send(1UL << 18)); // send uses length 28: 18 bits
        Assert.True(UltraSonic.send(12345));
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath)));
        // 12345 plays as a 52207-sample wave whose peak goes above 0.5.
        Assert.Equal(52207, Speaker().Length);
        Assert.True(Speaker().Max() > 0.5f);
        File.Delete(WavFile.speakerPath);
        Assert.True(UltraSonic.send(5));
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath)));
    }

    [Fact]
    public void ASendThroughTheComponentAlreadyInTheScenePlays()
    {
        UltraSonicAndroid.codedata = null; // as at a program's start
        new GameObject("UltraSonic").AddComponent<UltraSonicAndroid>();
        Assert.True(UltraSonic.send(12345));
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath)));
    }

    [Fact]
    public void ReceptionHearsWhatTheSpeakerPlayed()
    {
        Assert.True(UltraSonic.send(0x2ABCD));
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath)));
        // The played wave is heard after 12345 samples of silence and still decodes to the sent
        // code with length 28.
        Assert.Equal((0x2ABCDUL, 28), Receive(Speaker(), 12345));
    }

    [Theory]
    [InlineData(4095UL, 21)]
    [InlineData(0x1234567UL, 40)]
    public void CodecWaveDecodesToItsCodeAndLength(ulong code, int len)
    {
        Assert.Equal(0, UltraSonicAndroid.SendSonicCode(code, 19));
        float[] wave = CodeWave(code, len);
        // A codec wave is never longer than the speaker's 52207 samples.
        Assert.InRange(wave.Length, 1, 52207);
        // The silence before the wave depends on the code: 4095 gets 4095 samples, and 0x1234567
        // (19088743) gets 19088743 mod 30011 = 1747.
        Assert.Equal((code, len), Receive(wave, (int)(code % 30011)));
    }

    [Fact]
    public void StopAndSendEndTheReception()
    {
        UltraSonic.startReceive();
        // The null device name stands for the default microphone.
        Assert.True(UltraSonic.isReceiving && Microphone.IsRecording(null));
        EngineLoop.Run(0.5f);
        UltraSonic.stopReceive();
        Assert.False(Microphone.IsRecording(null));
        ReceptionEnded();
        Assert.False(UltraSonic.isReceiving);

        UltraSonic.startReceive();
        EngineLoop.Run(0.5f);
        Assert.True(UltraSonic.send(7));
        // Sending during a reception ends the reception before the sound plays.
        Assert.False(UltraSonic.isReceiving);
        ReceptionEnded();
        Assert.True(RunUntil(() => File.Exists(WavFile.speakerPath)));
    }

    [Fact]
    public void AReceptionStartedAgainRightAfterACodeHearsTheNext()
    {
        ulong[] codes = { 4094, 4095 };
        // Both waves are written before the loop, so each reception finds its file ready.
        foreach (ulong code in codes) WavFile.Write(Path.Combine(dataDir, code + ".wav"), CodeWave(code, 21));
        ulong heard = 0;
        Action<ulong, int, int> hear = (code, len, version) => heard = code;
        UltraSonic.addReceivedEvent(hear);
        foreach (ulong code in codes)
        {
            UltraSonic.stopReceive(); // the second time, the receive thread still rests after the first code
            Microphone.Hear(Path.Combine(dataDir, code + ".wav"));
            UltraSonic.startReceive();
            Assert.True(RunUntil(() => heard == code));
        }
        UltraSonic.removeReceivedEvent(hear);
        UltraSonic.stopReceive();
        ReceptionEnded();
    }
}
