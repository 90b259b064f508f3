/// <summary>
/// Lists popup behaviour kinds; their values 1, 2 and 64 are distinct bits.
/// </summary>
public enum PopupType {
	MANUAL_CANCEL = 1,
	AUTO_DISMISS = 2,
	CAN_BE_REPLACE = 64
}
