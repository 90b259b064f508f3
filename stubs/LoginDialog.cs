// Stand-in for the sign-in service's dialog (LoginDialog).
public class LoginDialog
{
    static LoginDialog _instance;
    public string username = string.Empty;
    public string password = string.Empty;
    public bool savePassword;

    public static LoginDialog instance() => _instance ??= new LoginDialog();

    public void restoreAccount() { }
    public bool btnLogin() => false;
    public void registerQuick(string nickname) { }
    public bool loginBypass(int bypassId, string nickname, int autoCreate) => false;
    public bool loginZalrovikBypass(int bypassId, string nickname, int autoCreate) => false;
    public bool loginZalrovikMember(string username, string password, string nickname, int autoCreate) => false;
    public bool loginDeviceId(string deviceId, string nickname, int autoCreate) => false;
    public bool login360(string authorCode, string token, string nickname, int autoCreate, string registerKeycode) => false;
}
