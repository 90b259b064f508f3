/*
 * Bridges to a Java SMS plugin object with the same pattern as the other plugins: init obtains the
 * instance once and registers UnityCMPluginMsgManager as the callback object name, and sendSms
 * forwards a consume code and an order id. The two remaining methods make no Java calls: one
 * returns the caller's default and the other returns false.
 */
using System;
using UnityEngine;

public class UnityCMPlugin : MonoBehaviour {

    protected static AndroidJavaObject _pluginObject;

    public static void init() {
        if ( _pluginObject == null )
        {
            using( AndroidJavaClass jSDK = new AndroidJavaClass("com.albelix.unitycmsms.UnityCMSms") )
            {
                _pluginObject = jSDK.CallStatic<AndroidJavaObject>( "instance", new System.Object[]{} );
            }
        }
        if( _pluginObject != null ) {
            _pluginObject.Call("init", new System.Object[]{ "UnityCMPluginMsgManager", 0 });
        }
    }

    /// <summary>
    /// Does nothing until init has obtained the plugin object.
    /// </summary>
    public static void sendSms(string consumeCode, string orderId) {
        if( _pluginObject != null ) {
            _pluginObject.Call("sendSms", new System.Object[]{ consumeCode, orderId });
        }
    }
    public static bool isBackgroundMusicEnable(bool defaultValue){
        return defaultValue;
    }
    public static bool exitGameUI(){
        return false;
    }
}
