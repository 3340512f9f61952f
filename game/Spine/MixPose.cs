namespace Spine {
	/** Determines how bones and attachments are mixed with values in the setup pose. */
	public enum MixPose {
		/// <summary>
		/// Setup is zero and so the default; members take values 0 to 2.
		/// </summary>
		Setup,

		Current,

		CurrentLayered
	}
}
