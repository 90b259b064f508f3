/// <summary>
/// Callback contract with one method, OnInit, that receives a single string parameter.
/// </summary>
public interface IPriroNorMobgiPluginHandler {
    void OnInit(string param);
}
