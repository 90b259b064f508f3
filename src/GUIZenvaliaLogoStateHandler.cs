/*
 * Runs the startup logo screen. enterState either starts a coroutine that steps _logoIndex through
 * logo textures on fixed delays and then sets the finished flag, or, with logos disabled, marks
 * the screen finished at once with index 0 drawn full screen. Every "zenvaliaLogo" component is
 * drawn with an alpha read from a curve at the time Update accumulates, and the progress bar width
 * follows the value set by setLoadingProgress. IsFinishedDisplayLogo exposes the finished flag.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIZenvaliaLogoStateHandler : GUIStateHandler
{
	private GUIMain.GUIComponentGroup zenvaliaLogoGroup;
	private GUIMain.GUIComponent loadingProgressBar;
	
	bool _logoDisplayFinished;
	int _logoIndex;
	Color _colorAlpha;
	AnimationCurve _animCurve;
	private float _time;
	private float loadingProgress;

	public override string getName ()
	{
		return "zenvaliaLogo";
	}

	public override void init ()
	{
		// Alpha holds at 1 for one second, fades to 0 at 1.5 and returns to 1 at 2. This cycle
		// repeats three times and ends at 0 at 6 seconds.
		_animCurve = new AnimationCurve(
			new Keyframe(0f, 1f),
			new Keyframe(1f, 1f),
			new Keyframe(1.5f, 0f),
			new Keyframe(2f, 1f),
			new Keyframe(2.5f, 1f),
			new Keyframe(3f, 0f),
			new Keyframe(3.5f, 1f),
			new Keyframe(4f, 1f),
			new Keyframe(4.5f, 0f),
			new Keyframe(5f, 1f),
			new Keyframe(5.5f, 1f),
			new Keyframe(6f, 0f)
		);	
		zenvaliaLogoGroup = GUIMain.Instance.getGUIComponentGroup(getName());
		if(null != zenvaliaLogoGroup)
		{
			loadingProgressBar = GUIMain.Instance.getGUIComponent(zenvaliaLogoGroup, "loadingProgressFg");
		}
	}

	public override void enterState (EnterStateParam enterStateParam)
	{
		if(GameConfig.EnableLogoDisplay)
		{
			_logoIndex = 1;
			StartCoroutine(waitLogoDisplay());
		}
		else
		{
			GUIMain.Instance._dummyTexture = GUIStartPageEventHandler.Instance._blackTexture;
			_logoIndex = 0;
			_logoDisplayFinished = true;
		}
	}
	
	public void setLoadingProgressFlag( bool loadingFlag ) 
	{
		if( null != loadingProgressBar )
		{
			loadingProgressBar._visible = loadingFlag;
		}
	}
	
	public void setLoadingProgress( int curValue, int maxValue)
	{
		// Stored as a fraction and later multiplied by the bar's width; for example, 0.5 on a 400
		// px bar draws 200 px.
		loadingProgress = GuiProgressBar.safeDiv(curValue, maxValue);
	}

	public override bool onDummyDrawComponent (GUIMain.GUIComponentGroup componentGroup, int listItemIndex, GUIMain.GUIComponent component)
	{
		String componentGroupName = componentGroup._groupName;
		String componentName = component._name;
		
		Rect rect = component._rect;

		if(componentGroupName == "top") {
			if(componentName == "copyrightText") {
				if(GameConfig.CopyRightMode)
				{
					return true;
				}
				GUI.DrawTexture(rect, component._texture2DList[0]);
				return true;
			}
		}
		else if(componentGroupName == "zenvaliaLogo")
		{
			Color originalColor = GUI.color;
			_colorAlpha = originalColor;
			// Past 6 seconds the curve is not read and everything in the group stays invisible.
			if(_time < 6)
			{
				_colorAlpha.a = _animCurve.Evaluate(_time);
			}
			else
			{
				_colorAlpha.a = 0f;
			}
			
			GUI.color = _colorAlpha;
			if( componentName == "loadingProgressFg" ) 
			{
				rect.width = loadingProgress * rect.width;
				GUI.DrawTexture(rect, component._texture2DList[0]);
			}
			else if(componentName == "loginBg" && _logoIndex < component._texture2DList.Length)
			{
				if(_logoIndex == 0)
				{
					// Closes the current group and resets the matrix so index 0 covers the whole
					// screen. It then restores the matrix and reopens the group so the caller's
					// later EndGroup stays balanced.
					GUI.EndGroup();
					Matrix4x4 backupMatrix = GUI.matrix;
					GUI.matrix = Matrix4x4.identity;
					Rect screenRect = rect;
					screenRect.x = screenRect.y = 0;
					screenRect.width = Screen.width;
					screenRect.height = Screen.height;
					GUI.DrawTexture(screenRect, component._texture2DList[0]);
					GUI.matrix = backupMatrix;
					GUI.BeginGroup(rect);
				}
				else
				{
					if(_logoIndex==1)
					{
						// Index 1 is centred at its native texture size, while higher indices are
						// stretched to the rect.
						rect.x += (rect.width-component._texture2DList[_logoIndex].width)/2.0f;
						rect.y += (rect.height-component._texture2DList[_logoIndex].height)/2.0f;
						rect.width = component._texture2DList[_logoIndex].width;
						rect.height = component._texture2DList[_logoIndex].height;
					}
					GUI.DrawTexture(rect, component._texture2DList[_logoIndex]);
				}
			}
			GUI.color = originalColor;
			return true;
		}

		return false;
	}
	
	private IEnumerator waitLogoDisplay()
	{
		_logoDisplayFinished = false;
		// _logoIndex starts at 1. After an optional 1.5 s wait, it either steps to 2 and then to 3
		// with 1.5 s after each step, or steps to 2 and waits 3 s.
		if(GameConfig.ENABLE_360_LOGO)
		{
			yield return new WaitForSeconds (1.5f);
		}
		
		if(GameConfig.EnableAlvoRoOpeningPage)
		{
			_logoIndex ++;
			yield return new WaitForSeconds (1.5f);
			_logoIndex ++;
			yield return new WaitForSeconds (1.5f);
		}
		else
		{
			_logoIndex ++;
			yield return new WaitForSeconds (3f);
		}
		
		_logoDisplayFinished = true;
	}
	
	public bool IsFinishedDisplayLogo
	{
		get
		{return _logoDisplayFinished;}
	}
	
	private void Update()
	{
		// Grows on each frame this component updates, and nothing shown here resets it.
		_time += Time.deltaTime;
	}

}
