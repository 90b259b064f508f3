// Stand-in for the sign-in service (LoginDialog, the client of the account server). The accounts are
// kept in accounts.txt in the data folder, one a line: "username password bypassId [nickname]" (blank
// separated; '#' starts a comment; no nickname: the account has no game account yet; password "-": a
// device or 360 account, which has none). Quick registration and new game accounts are written back
// to it. The remembered account is kept in PlayerPrefs. Each call answers on the next frame through
// LoginDialogMsgHandler: OnLoginOK with the bypass id, or OnLoginFail with a code.
using System;
using System.Collections.Generic;
using System.IO;
using com.unity3d.player;
using UnityEngine;

public class LoginDialog
{
    const string SavedUsername = "LoginDialog.username", SavedPassword = "LoginDialog.password";
    static LoginDialog _instance;
    public string username = string.Empty;
    public string password = string.Empty;
    public bool savePassword;

    public static LoginDialog instance() => _instance ??= new LoginDialog();

    static string FilePath => Path.Combine(Application.persistentDataPath, "accounts.txt");

    /// <summary>The remembered account (its password only if it was saved), when there is one.</summary>
    public void restoreAccount()
    {
        if (!PlayerPrefs.HasKey(SavedUsername)) return;
        username = PlayerPrefs.GetString(SavedUsername);
        password = PlayerPrefs.GetString(SavedPassword);
    }

    void remember(string user, string pass)
    {
        PlayerPrefs.SetString(SavedUsername, user);
        PlayerPrefs.SetString(SavedPassword, pass);
    }

    public bool btnLogin() => loginZalrovikMember(username, password, "-", 0);

    public bool loginZalrovikMember(string username, string password, string nickname, int autoCreate)
    {
        List<string> lines = read();
        int i = find(lines, 0, username);
        if (i < 0) return answer("OnLoginFail", "ACCOUNT_NOT_EXIST");
        string pass = fields(lines[i])[1];
        if (pass == "-" || pass != password) return answer("OnLoginFail", "username or password invalid");
        remember(username, savePassword ? password : string.Empty);
        return enter(lines, i, nickname, autoCreate);
    }

    public bool loginBypass(int bypassId, string nickname, int autoCreate)
    {
        List<string> lines = read();
        int i = find(lines, 2, bypassId.ToString());
        if (i < 0) return answer("OnLoginFail", "ACCOUNT_NOT_EXIST");
        return enter(lines, i, nickname, autoCreate);
    }

    public bool loginZalrovikBypass(int bypassId, string nickname, int autoCreate) => loginBypass(bypassId, nickname, autoCreate);

    public bool loginDeviceId(string deviceId, string nickname, int autoCreate) => loginPlatform("device:" + deviceId, string.Empty, nickname, autoCreate);

    /// <summary>The 360 user is the token; with none, the author code stands for it.</summary>
    public bool login360(string authorCode, string token, string nickname, int autoCreate, string registerKeycode)
    {
        string user = token.Length > 0 ? token : authorCode;
        if (user.Length == 0) return answer("OnLoginFail", "REQUIRE_360_AUTHOR_CODE");
        return loginPlatform("360:" + user, ";" + user, nickname, autoCreate);
    }

    /// <summary>An account named by the platform (no password), made on the first login that asks.</summary>
    bool loginPlatform(string user, string notExistExtra, string nickname, int autoCreate)
    {
        List<string> lines = read();
        int i = find(lines, 0, user);
        if (i >= 0) return enter(lines, i, nickname, autoCreate);
        if (autoCreate == 0) return answer("OnLoginFail", "ACCOUNT_NOT_EXIST" + notExistExtra);
        if (find(lines, 3, nickname) >= 0) return answer("OnLoginFail", "NICKNAME_EXIST");
        return answer("OnLoginOK", create(lines, user, "-", nickname));
    }

    /// <summary>A new account with a made-up username and password, remembered on this device.</summary>
    public void registerQuick(string nickname)
    {
        List<string> lines = read();
        if (find(lines, 3, nickname) >= 0)
        {
            answer("OnLoginFail", "NICKNAME_EXIST");
            return;
        }
        string pass = new System.Random().Next(100000, 1000000).ToString();
        string user = "guest" + create(lines, null, pass, nickname);
        remember(user, pass);
        answer("OnLoginFail", "REGISTER_OK");
    }

    /// <summary>The game account of the account on line i: its bypass id once it has a nickname, which
    /// autoCreate sets now.</summary>
    bool enter(List<string> lines, int i, string nickname, int autoCreate)
    {
        string[] f = fields(lines[i]);
        if (f.Length < 4)
        {
            if (autoCreate == 0) return answer("OnLoginFail", "GAMEACCOUNT_NOT_EXIST;" + f[2]);
            if (find(lines, 3, nickname) >= 0) return answer("OnLoginFail", "NICKNAME_EXIST");
            lines[i] = string.Join(" ", f[0], f[1], f[2], nickname);
            File.WriteAllLines(FilePath, lines);
        }
        return answer("OnLoginOK", f[2]);
    }

    /// <summary>Adds an account with the next bypass id (a null username: "guest" and that id).</summary>
    static string create(List<string> lines, string user, string pass, string nickname)
    {
        int id = 0;
        foreach (string line in lines)
        {
            string[] f = fields(line);
            if (f.Length >= 3) id = Math.Max(id, int.Parse(f[2]));
        }
        string bypassId = (id + 1).ToString();
        lines.Add(string.Join(" ", user ?? "guest" + bypassId, pass, bypassId, nickname));
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllLines(FilePath, lines);
        return bypassId;
    }

    static List<string> read() => File.Exists(FilePath) ? new List<string>(File.ReadAllLines(FilePath)) : new List<string>();

    static string[] fields(string line) =>
        line.TrimStart().StartsWith("#") ? new string[0] : line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);

    /// <summary>The line of the first account whose field at index equals value; -1 when none.</summary>
    static int find(List<string> lines, int index, string value) =>
        lines.FindIndex(line => { string[] f = fields(line); return f.Length > index && f[index] == value; });

    static bool answer(string method, string param)
    {
        Debug.Log("sign-in service: " + method + " " + param);
        UnityPlayer.UnitySendMessage("LoginDialogMsgHandler", method, param);
        return true;
    }
}
