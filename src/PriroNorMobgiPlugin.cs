/*
 * Forwards Unity calls to an Android Java plugin object that is held in one static field shared by
 * every method. init must run first: it gets the object from the Java class's static "instance"
 * method, caches it, and passes the key and handler name on to it. Until then, every other method
 * does nothing.
 */
using System;
using UnityEngine;

public class PriroNorMobgiPlugin
{
	protected static AndroidJavaObject _pluginObject = null;

	public static void init(string appKey, string msgHandler)
	{
		// Repeat calls reuse the cached object but still call the Java init again below.
		if (_pluginObject == null)
		{
			// The class wrapper is disposed once the instance has been fetched, and the returned
			// object stays cached.
			using (AndroidJavaClass cls = new AndroidJavaClass("com.albelix.unityledoumobgi.UnityPriroNorMobgiPlugin"))
			{
				_pluginObject = cls.CallStatic<AndroidJavaObject>("instance");
			}
		}
		// Guards against "instance" having returned null, so a failed lookup makes this and every
		// later call a no-op.
		if (_pluginObject != null) {
			_pluginObject.Call("init", appKey, msgHandler, 0);
		}
	}

	public static void onApplicationPause(bool isPause)
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("onApplicationPause", isPause);
		}
	}

	public static void onApplicationDestroy()
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("onDestroy");
		}
	}
	
	/** 激活推广广告 */
	public static void activatePromotionAd(String blockId)
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("activatePromotionAd", blockId);
		}
	}
	
	/** 显示 缓存的有奖推广广告 */
	public static void showCachedPromotionAd(String blockId)
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("showCachedPromotionAd", blockId);
		}
	}
	
	/** 显示包裹广告 */
	public static void showQuiltAdView(String blockId)
	{
		if (_pluginObject != null) 
		{
			_pluginObject.Call("showQuiltAdView", blockId);
		}
	}
}
