/*
 * While active, this state listens for twist gestures and unlocks a visual effect for one
 * character when a matching twist is made. enterState subscribes to the scene's TwistController,
 * starts it if needed, and turns the string parameter into a character info id and its match id.
 * leaveState undoes the subscription and stops the controller. onTwistEvent checks each twist
 * against that match id, shows a popup, records the unlock and saves. The close button switches to
 * GUIBuZhengStateHandler.
 */
using UnityEngine;
using GUIStateEnum;
using GUIDefinition;
using static GUIMain;

public class GUIUnlockEffectStateHandler : GUIStateHandler
{
	private TwistController _twistController;
	
	private int _charInfoId;
	private int _matchId;
	
	/// <summary>
	/// Read in triples: a match id followed by two character info ids that map to it. getMatchId
	/// steps by 3, so the length must stay a multiple of 3 or it indexes past the end.
	/// </summary>
	private int[] _unlockArray = new int[]
	{
		1, 1002, 1003,
		2, 1005, 1006,
		3, 1023, 1024,
		4, 1029, 1030,
		5, 1026, 1027,
		6, 1041, 1053,
		7, 1031, 0,
	};
	
	public override void init()
	{
		GameObject twistControllerObj = GameObject.Find("FingerGesturesTwistController");
		_twistController = twistControllerObj.GetComponent<TwistController>();
	}
	
	public override string getName()
	{
		return "UnlockEffect";
	}
	
	public override void enterState(EnterStateParam param)
	{
		// Paired with the removal in leaveState; entering twice without leaving would register the
		// handler twice.
		_twistController.onTwistEvent += onTwistEvent;
		if(!_twistController.isRunning())
		{
			_twistController.run();
		}
		
		// Reset so that entering with a null param leaves _matchId at 0, which onTwistEvent still
		// compares against gesture identifiers.
		_charInfoId = 0;
		_matchId = 0;
		if(param != null)
		{
			// The cast throws if a different EnterStateParam type arrives, and int.Parse throws on
			// non-numeric text.
			EnterStateStringParam stringParam = (EnterStateStringParam)param;
			_charInfoId = int.Parse(stringParam._stringParam);
			_matchId = getMatchId(_charInfoId);
		}
	}
	
	public override void leaveState()
	{
		_twistController.onTwistEvent -= onTwistEvent;
		if(_twistController.isRunning())
		{
			_twistController.stop();
		}
	}
	
	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIComponent component) 
	{
		string compGroupName = componentGroup._groupName;
		string compName = component._name;
		
		if(compGroupName == "unlockEffect")
		{
			if(compName == "btnClose")
			{
				GUIStateHandler state = attachComponentTo<GUIBuZhengStateHandler>(gameObject);
				GUIMainEventHandler.Instance.updateState(state);
				
				return true;
			}
		}
		
		return false;
	}
	
	private int getMatchId(int charInfoId)
	{
		// For 1024 the third triple matches and 3 is returned; an id in no triple gives 0.
		for(int i = 0; i < _unlockArray.Length; i+=3)
		{
			if(charInfoId == _unlockArray[i+1] || 
			charInfoId == _unlockArray[i+2])
			{
				return _unlockArray[i];
			}
		}
		
		return 0;
	}
	
	private void onTwistEvent(int matchIdentifier, float rotation)
	{
		// Converts from radians to degrees; 1.05 rad is about 60.2 degrees and passes the 60
		// degree check, and Abs accepts either direction.
		rotation = rotation * 180 / Mathf.PI;
				
		if(Mathf.Abs(rotation) >= 60 && 
		matchIdentifier == _matchId &&
		!GUIPopupStateHandler.Instance.hasPopup())
		{
			PopupInfo info = PopupInfo.Create(null,
															"twist",
															TextResLang.get(GameConfig.TextResGroupEnum.Popup, 203),
															PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE,
															2f);
			
			GUIPopupStateHandler.Instance.addPopup(info);
			Inventory.mainInstance.addUnlockedEffect(_charInfoId);
			//save via Inventory's side.
			Inventory.mainInstance.saveGame();
		}
	}	
}
