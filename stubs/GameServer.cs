// Stand-in for the game server behind GameConnectionEvent. It enters the player of a bypass id (handing
// back the lessons that player finished), keeps what each player did (finished tutor lessons, started
// stages) in gameserver.txt in the data folder, one line each ("bypassId tutor LESSON", "bypassId stage
// STAGE backing PLAYER record ID"), and answers on the next frame, as replies from the network arrive.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class GameServer
{
    static int _player;

    static string FilePath => Path.Combine(Application.persistentDataPath, "gameserver.txt");

    /// <summary>Enters the player; the answer hands back the lessons recorded for that player.</summary>
    public static void login(int bypassId, Action<string[]> entered)
    {
        _player = bypassId;
        string[] lessons = File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split(' '))
            .Where(w => w.Length == 3 && w[0] == bypassId.ToString() && w[1] == "tutor").Select(w => w[2]).ToArray() : new string[0];
        record("login");
        EngineLoop.Post(() => entered(lessons));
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
