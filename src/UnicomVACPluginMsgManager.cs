/*
 * Receives purchase outcome messages, sent by method name, on one persistent GameObject and
 * re-raises each as a static event carrying the same string. Awake keeps the first instance across
 * scene loads, destroys later duplicates and renames the kept object to its type name so messages
 * addressed by that name reach it.
 */
using UnityEngine;

public class UnicomVACPluginMsgManager : MonoBehaviour
{
    public delegate void ParamPurchaseOKDelegate(string param);
    public delegate void ParamPurchaseFailDelegate(string param);
    public delegate void ParamPurchaseCancelDelegate(string param);
    
    public static event ParamPurchaseOKDelegate purchaseOKEvent;
    public static event ParamPurchaseFailDelegate purchaseFailEvent;
    public static event ParamPurchaseCancelDelegate purchaseCancelEvent;
    
    private static UnicomVACPluginMsgManager instance = null;
    
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            // A duplicate destroys its whole GameObject and returns before renaming, so only the
            // kept instance carries the type name.
            GameObject.Destroy(this.gameObject);
            return;
        }
        gameObject.name = this.GetType().ToString();
    }
    
    private void OnDestroy()
    {
        if (instance == this)
        {
            // Only the kept instance clears the slot, so destroying a duplicate leaves the
            // registered instance in place.
            instance = null;
        }
    }
    
    /// <summary>
    /// These private handlers are reached only as Unity messages; when nothing is subscribed, the
    /// message is dropped.
    /// </summary>
    private void OnPurchaseOK(string param)
    {
        if (purchaseOKEvent != null) {
            purchaseOKEvent (param);
        }
    }

    private void OnPurchaseFail(string param)
    {
        if (purchaseFailEvent != null) {
            purchaseFailEvent (param);
        }
    }
    
    private void OnPurchaseCancel(string param)
    {
        if (purchaseCancelEvent != null) {
            purchaseCancelEvent (param);
        }
    }
}
