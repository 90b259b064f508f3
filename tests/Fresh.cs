using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine with its own data folder, the default settings and no
/// player loaded; it can start the game and tap what the screen shows.</summary>
public abstract class Fresh : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected Fresh()
    {
        EngineLoop.Reset();
        EngineLoop.rethrow = true;
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        PlayerPrefs.Reload();
        GameConfig.load();
        Inventory.mainInstance = null;
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", null);
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
    }

    /// <summary>The game as the host starts it, run for a first frame.</summary>
    protected static void StartGame()
    {
        new GameObject("GameStart").AddComponent<GameStart>();
        EngineLoop.Frame();
    }

    /// <summary>From a new start to the login screen.</summary>
    protected static void StartToLogin()
    {
        StartGame();
        EngineLoop.Run(7);
        Tap("btnStart");
    }

    protected static GUIDraw Drawn(string text) => GUI.lastFrame.FirstOrDefault(d => d.text == text);
    protected static bool Shows(string text) => GUI.lastFrame.Any(d => d.text != null && d.text.Contains(text));

    /// <summary>Taps the middle of what the last frame drew with that text (or at that index), then
    /// runs the frame that sees it and the next one.</summary>
    protected static void Tap(string text, int index = 0)
    {
        Rect r = GUI.lastFrame.Where(d => d.text == text).ElementAt(index).rect;
        GUI.Tap(r.x + r.width / 2, r.y + r.height / 2);
        EngineLoop.Frame();
        EngineLoop.Frame();
    }

    /// <summary>Types the nickname into the login screen's field and taps the register button.</summary>
    protected static void Register(string nickname)
    {
        GUIDraw field = GUI.lastFrame.First(d => d.kind == "textfield");
        GUI.Tap(field.rect.x + 1, field.rect.y + 1);
        EngineLoop.Frame();
        GUI.Type(nickname);
        EngineLoop.Run(0.1f);
        Tap("btnRegisterNickname");
    }

    /// <summary>From a new start through the offline registration to the camp, its "login" popup gone;
    /// tutorDone: the save has finished the tutorial, so no lesson freezes the camp.</summary>
    protected static void StartToCamp(string nickname = "Hero", bool tutorDone = false)
    {
        StartToLogin();
        if (tutorDone) Array.Fill(Inventory.mainInstance.tutorFlags, true);
        Register(nickname);
        EngineLoop.Run(2.5f);
    }

    /// <summary>A new run of the program: a fresh engine, the saved files read again, no player loaded.</summary>
    protected static void NewRun()
    {
        EngineLoop.Reset();
        PlayerPrefs.Reload();
        Inventory.mainInstance = null;
    }

    /// <summary>Runs frames until the ultrasonic receive thread has ended: it clears itself last.</summary>
    protected static void ReceptionEnded() => Assert.True(RunUntil(() =>
        typeof(UltraSonicAndroid).GetField("_receiveThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null) == null));

    /// <summary>Runs frames, giving the game's threads a little real time, until done() or the timeout.</summary>
    protected static bool RunUntil(Func<bool> done, float seconds = 10)
    {
        for (float t = 0; t < seconds && !done(); t += EngineLoop.FrameTime)
        {
            EngineLoop.Frame();
            System.Threading.Thread.Sleep(2);
        }
        return done();
    }

    /// <summary>The codec's wave of a code with that length value.</summary>
    protected static float[] CodeWave(ulong code, int len)
    {
        Assert.Equal(1, UltraSonicAndroid.SendSonicCode(code, len));
        System.Collections.Generic.List<float> wave = new System.Collections.Generic.List<float>();
        IntPtr chunk = IntPtr.Zero;
        for (int n; (n = UltraSonicAndroid.GetCodeWave(ref chunk, 1411)) > 0;)
        {
            float[] samples = new float[n];
            System.Runtime.InteropServices.Marshal.Copy(chunk, samples, 0, n);
            wave.AddRange(samples);
        }
        return wave.ToArray();
    }
}
