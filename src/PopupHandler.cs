/// <summary>
/// Returning true closes the popup, false keeps it open.
/// </summary>
public interface PopupHandler {

	/// <summary>
	/// 按钮按下事件处理
	/// </summary>
	/// <param name="popupId">弹出框ID</param>
	/// <param name="buttonClicked">具体哪个按钮</param>
	/// <returns>是否关闭弹出框</returns>
	bool onPopupButtonPressed(string popupId, PopupButtonType buttonClicked);
}
