namespace UI {
	/// <summary>
	/// Which confirm button a popup call stands for; callers pass it as the popup's weight, so a
	/// popup opened from another one (Custom2) sits above it (Custom1).
	/// </summary>
	public enum ConfirmPopupButtonType {
		Custom1 = 1,
		Custom2 = 2
	}
}
