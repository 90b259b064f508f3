/*
 * Holds the settings for one popup. Create fills every field from its arguments and derives only
 * the dismiss time, which depends on the popup type.
 */
using UnityEngine;

public class PopupInfo
{
	public PopupHandler    _handler;
	public string          _popupId;
	public string          _tips;
	public PopupType       _popupType;
    public PopupButtonType _btnType1;
	public PopupButtonType _btnType2;
	/// <summary>
	/// Create keeps the given time only when popupType ANDed with AUTO_DISMISS is positive;
	/// otherwise it stores -1.
	/// </summary>
	public float           _dismissTime;
	public int			   _imgIndex;
	public bool			   _displayBtnClose = false;
	
    public static PopupInfo Create(
	    PopupHandler handler, 
		string       popupId, 
		string       tips, 
		PopupType    popupType = PopupType.MANUAL_CANCEL, 
		PopupButtonType btn1 = PopupButtonType.NONE, 
		PopupButtonType btn2 = PopupButtonType.NONE, 
		float        dismissTime = 2.0f,
		int			 imgIndex = -1, 
		bool 		 displayBtnClose = false
	)
	{ 
		return new PopupInfo()
		{
			_handler           = handler,
			_popupId           = popupId,
			_tips              = tips,
			_popupType         = popupType,
			_btnType1   	   = btn1,
			_btnType2          = btn2,
			_dismissTime       = ((int)popupType & (int)PopupType.AUTO_DISMISS) > 0?dismissTime:-1.0f,
			_imgIndex		   = imgIndex,
			_displayBtnClose   = displayBtnClose
		};	
	}
}
