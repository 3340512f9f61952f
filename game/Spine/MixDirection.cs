namespace Spine {
	/** Indicates the direction the a timeline is being applied, e.g. an entry is fading in or out */
	public enum MixDirection {
		/// <summary>
		/// In is zero, so a default-initialized direction means fading in.
		/// </summary>
		In,
		Out
	}
}
