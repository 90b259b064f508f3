using System.Collections.Generic;
using UnityEngine;


public class GUIRankingPrizeListStateHandler : GUIStateHandler {

	public GUIRankingPrizeListStateHandler() {
	}

	public override void init() {
		this._rankingPrizeListScrollGroup = GUIMain.Instance.getGUIComponentGroup("rankingPrizeListScroll");
		this._rankingGetPrizeGroup = GUIMain.Instance.getGUIComponentGroup("rankingGetPrize");

		GUIMain.GUIComponentGroup rankingPrizeListGroup = GUIMain.Instance.getGUIComponentGroup("rankingPrizeList");
		this._btnClose = GUIMain.Instance.getGUIComponent(rankingPrizeListGroup, "btnClose");
	}

	public override string getName() {
		return "RankingPrizeList";
	}

	public override void enterState(EnterStateParam param) {
		// Both events are subscribed before getPrizeList is requested, so the result is handled if
		// it arrives; leaveState removes exactly these two handlers, so a result that comes after
		// leaving does not reach this handler.
		RankingBase.onGetPrizeListEvent += this.onGetPrizeListResult;
		RankingBase.onApplyPrizeEvent += this.onApplyPrizeResult;

	   // Each entry into the state starts the prize list scrolled back to its initial position.
	   GUIMain.Instance.resetScrollPos(this._rankingPrizeListScrollGroup);
		RankingManager.Instance.Ranking.getPrizeList();
	}

	public override void leaveState() {
		RankingBase.onGetPrizeListEvent -= this.onGetPrizeListResult;
		RankingBase.onApplyPrizeEvent -= this.onApplyPrizeResult;
	}

	public override bool onButtonPressed(GUIMain.GUIComponentGroup componentGroup, int listItemIndex,
		GUIMain.GUIComponent component)
	{
		string groupName = componentGroup._groupName;
		string componentName = component._name;

		if (groupName == "rankingPrizeList")
		{
			if (componentName == "btnClose")
			{
				GUIMainStateHandler guiMainStateHandler = GUIStateHandler.attachComponentTo<GUIMainStateHandler>(this.gameObject);
			   GUIMainEventHandler.Instance.updateState(guiMainStateHandler, null);
				return true;
			}
		}
		else if (groupName == "rankingGetPrize")
		{
			if (componentName == "btnClose")
			{
				// Closing the claim dialog undoes what applyPrize set: it hides the group, clears
				// EnableGUILayout and turns scrolling and the list's close button back on.
				this._rankingGetPrizeGroup._visible = false;
				GUIMain.Instance.EnableGUILayout = false;
				this.updateButtonState();
				return true;
			}
			else if (componentName == "btnOK")
			{
				// With an empty _phone the press is still consumed by returning true, but the
				// dialog stays open and nothing is sent.
				if (!string.IsNullOrEmpty(this._phone))
				{
					// _prizeInfo is the row chosen in applyPrize; the server answer comes back
					// through onApplyPrizeResult.
					RankingManager.Instance.Ranking.applyforPrize(this._prizeInfo._id, this._phone);
					GUIMain.Instance.EnableGUILayout = false;
					this._rankingGetPrizeGroup._visible = false;
					this.updateButtonState();
				}
				return true;
			}
		}
		
		return false;
	}

	public override bool onDummyDrawComponent(GUIMain.GUIComponentGroup componentGroup, int listItemIndex,
		GUIMain.GUIComponent component)
	{
		string groupName = componentGroup._groupName;
		string componentName = component._name;
		Rect rect = component._rect;

		if (groupName == "rankingPrizeListScroll")
		{
			// Each list row reuses the same component rect shifted by its index, e.g. index 2 with
			// _nextItemDeltaY 80 draws 160 pixels lower.
			rect.x += listItemIndex * componentGroup._listItemDetail._nextItemDeltaX;
			rect.y += listItemIndex * componentGroup._listItemDetail._nextItemDeltaY;

			// Rows with no data yet (list not loaded or shorter than the index) are reported as
			// drawn, so nothing is painted for them.
			if (this._prizeInfoList == null || this._prizeInfoList.Count <= listItemIndex)
			{
				return true;
			}

			CompetitionPrizeInfo prizeInfo = this._prizeInfoList[listItemIndex];
			if (componentName == "numBg")
			{
				int place = int.Parse(prizeInfo._myPlace);
				// Places 1 to 3 use textures 0 to 2; any other place uses texture 3.
				if (place > 0 && place <= 3)
				{
					// top3 numbers
					GUI.DrawTexture(rect, component._texture2DList[place - 1]);
				}
				else
				{
					// other numbers
					rect.width = component._texture2DList[3].width;
					rect.height = component._texture2DList[3].height;
					// The smaller texture is aligned to the bottom-right of the area of texture 0,
					// e.g. 64x64 against 48x48 moves it 16 pixels right and 16 down.
					rect.x += component._texture2DList[0].width - rect.width;
					rect.y += component._texture2DList[0].height - rect.height;
					GUI.DrawTexture(rect, component._texture2DList[3]);
				}
				return true;
			}
			else if (componentName == "num")
			{
				GUI.Label(rect, prizeInfo._myPlace);
				return true;
			}
			else if (componentName == "name")
			{
				Color color = GUI.color;
				GUI.color = Color.black;
				GUI.Label(rect, prizeInfo._name);
				GUI.color = color;
				return true;
			}
			else if (componentName == "score")
			{
				Color color = GUI.color;
				GUI.color = Color.black;
				GUI.Label(rect, prizeInfo._myScore);
				GUI.color = color;
				return true;
			}
			else if (componentName == "btnGain")
			{
				// The gain button is clickable for CAN_GET_PRIZE only while the claim dialog is
				// hidden, and for APPLYING_PRIZE at all times; every other case draws texture 1 as
				// a static image.
				if ((!this._rankingGetPrizeGroup._visible &&
					prizeInfo._prizeStatus == CompetitionPrizeInfo.PrizeStatus.CAN_GET_PRIZE) ||
						prizeInfo._prizeStatus == CompetitionPrizeInfo.PrizeStatus.APPLYING_PRIZE
					)
				{
					GUIStyle buttonStyle = GUIMain.Instance.getGUIStyle();
					buttonStyle.normal.background = component._texture2DList[0];
					buttonStyle.active.background = component._texture2DList[1];
					if(GUI.Button(rect, string.Empty, buttonStyle))
					{
						applyPrize(prizeInfo);
					}
				}
				else
				{
					GUI.DrawTexture(rect, component._texture2DList[1]);
					
				}
				return true;
			}
		}
		else if (groupName == "rankingGetPrize")
		{
			if (componentName == "phone")
			{
				Color color = GUI.color;
				GUI.color = Color.black;
				// GUI.TextField returns the edited text each frame, so it is stored back into
				// _phone; input is capped at 20 characters.
				this._phone = GUI.TextField(rect, this._phone, 20);
				GUI.color = color;
				return true;
			}
		}

		return false;
	}

	private void onGetPrizeListResult(List<CompetitionPrizeInfo> prizeInfoList) {
		this._prizeInfoList = prizeInfoList;
		if (this._prizeInfoList != null)
		{
			// The loop walks backwards so that RemoveAt does not shift entries that have not been
			// checked yet.
			for (int i = this._prizeInfoList.Count - 1; i >= 0; i--)
			{
				CompetitionPrizeInfo prizeInfo = this._prizeInfoList[i];

				// remove place 0, and those who had nothing to be rewarded
				if (prizeInfo._prizeStatus == CompetitionPrizeInfo.PrizeStatus.NOT_JOIN ||
					prizeInfo._prizeStatus == CompetitionPrizeInfo.PrizeStatus.NO_PRIZE)
				{
					this._prizeInfoList.RemoveAt(i);
					continue;
				}
			}

			// The scroll group draws as many rows as _curItemCount, so it is set to the filtered
			// count.
			this._rankingPrizeListScrollGroup._listItemDetail._curItemCount = this._prizeInfoList.Count;
		}
	}

	private void applyPrize(CompetitionPrizeInfo prizeInfo) {
		// textId 0 means no popup. APPLYING_PRIZE and GOT_RPIZE each show a fixed popup and
		// return; only CAN_GET_PRIZE goes on to open the claim dialog.
		int textId = 0;
		if (prizeInfo._prizeStatus == CompetitionPrizeInfo.PrizeStatus.APPLYING_PRIZE)
		{
			textId = 169;
		}
		else if (prizeInfo._prizeStatus == CompetitionPrizeInfo.PrizeStatus.GOT_RPIZE)
		{
			textId = 170;
		}

		if (textId != 0)
		{
			PopupInfo popupInfo = PopupInfo.Create(null, "ApplyPrize",
			   TextResLang.get(GameConfig.TextResGroupEnum.Popup, textId),
			   PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 1f, -1, false);
			GUIPopupStateHandler.Instance.addPopup(popupInfo);
			return;
		}

		if (prizeInfo._prizeStatus != CompetitionPrizeInfo.PrizeStatus.CAN_GET_PRIZE)
		{
			return;
		}

		this._prizeInfo = prizeInfo;
		this._rankingGetPrizeGroup._visible = true;
		GUIMain.Instance.EnableGUILayout = true;
		this.updateButtonState();
	}

	private void onApplyPrizeResult(int result)
	{
		int textId = 0;
		if (result == 0)
		{
			textId = 167;
			// On success the chosen prize becomes APPLYING_PRIZE, so a later press on its button
			// shows the popup instead of the dialog.
			this._prizeInfo._prizeStatus = CompetitionPrizeInfo.PrizeStatus.APPLYING_PRIZE;
		}
		else
		{
			textId = 168;
		}

		PopupInfo popupInfo = PopupInfo.Create(null, "ApplyPrize",
			 TextResLang.get(GameConfig.TextResGroupEnum.Popup, textId),
			 PopupType.MANUAL_CANCEL, PopupButtonType.OK, PopupButtonType.NONE, 1f, -1, false);
		GUIPopupStateHandler.Instance.addPopup(popupInfo);
	}

	private void updateButtonState() {
		// While the claim dialog is visible, list scrolling and the list's close button are
		// disabled.
		bool enableScroll = !this._rankingGetPrizeGroup._visible;

		this._rankingPrizeListScrollGroup._listItemDetail._disableScroll = !enableScroll;
		this._btnClose._disabled = !enableScroll;
	}

	private GUIMain.GUIComponentGroup _rankingPrizeListScrollGroup;
	private GUIMain.GUIComponentGroup _rankingGetPrizeGroup;
	private GUIMain.GUIComponent _btnClose;

	/// <summary>
	/// This holds the filtered server list, or null before a result arrives.
	/// </summary>
	private List<CompetitionPrizeInfo> _prizeInfoList;
	private CompetitionPrizeInfo _prizeInfo;
	/// <summary>
	/// The field starts empty, so OK has no effect until text is entered.
	/// </summary>
	private string _phone = string.Empty;
}
