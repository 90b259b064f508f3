/*
 * Wraps a Java plugin object. init obtains it once from the plugin's static instance method and
 * then calls its init with a callback object name and fixed values. purchase forwards four strings
 * to that object and does nothing until init has obtained it.
 */
using System;
using UnityEngine;

public class UnicomVACPlugin {

    protected static AndroidJavaObject _pluginObject;

    public static void init() {
        if ( _pluginObject == null )
        {
            using( AndroidJavaClass jSDK = new AndroidJavaClass("com.albelix.unityvac.UnityVACPlugin") )
            {
                _pluginObject = jSDK.CallStatic<AndroidJavaObject>( "instance", new System.Object[]{} );
            }
        }
        if( _pluginObject != null ) {
            // The first argument matches the name that UnicomVACPluginMsgManager gives its
            // GameObject in Awake; this call runs on every init, not only the first.
            _pluginObject.Call("init", new System.Object[]{ "UnicomVACPluginMsgManager", 0, "Example Company", "000-00000000", "无双" });
        }
    }

    public static void purchase(string productIdentifier, string title, string money, string consumeCode) {
        if( _pluginObject != null ) {
            _pluginObject.Call("purchase", new System.Object[]{ productIdentifier, title, money, consumeCode });
        }
    }
}
