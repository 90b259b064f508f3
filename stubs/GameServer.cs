// Stand-in for the game server behind GameConnectionEvent. It enters the player of a bypass id, keeps
// what each player did (finished tutor lessons, started stages) in gameserver.txt in the data folder,
// one line each ("bypassId tutor LESSON", "bypassId stage STAGE backing PLAYER record ID"), and
// answers on the next frame, as replies from the network arrive.
using System;
using System.IO;
using UnityEngine;

public static class GameServer
{
    static int _player;

    static string FilePath => Path.Combine(Application.persistentDataPath, "gameserver.txt");

    public static void login(int bypassId, Action entered)
    {
        _player = bypassId;
        record("login");
        EngineLoop.Post(entered);
    }

    public static void setTutorFlag(string lesson) => record("tutor " + lesson);

    /// <summary>Refused before a login; else a new record id: one more than the lines kept so far.</summary>
    public static void startStage(int stageId, string backingPlayerId, Action<bool, int, long> started)
    {
        bool ok = _player != 0;
        long recordId = 0;
        if (ok)
        {
            recordId = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Length + 1 : 1;
            record("stage " + stageId + " backing " + backingPlayerId + " record " + recordId);
        }
        EngineLoop.Post(() => started(ok, stageId, recordId));
    }

    static void record(string what)
    {
        string line = _player + " " + what;
        Debug.Log("game server: " + line);
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.AppendAllText(FilePath, line + "\n");
    }
}
