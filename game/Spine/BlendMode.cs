namespace Spine {
	/// <summary>Determines how images are blended with existing pixels when drawn.</summary>
	public enum BlendMode {
		/// <summary>
		/// Normal is the first member, so a default-initialized BlendMode is Normal.
		/// </summary>
		Normal,
		Additive,
		Multiply,
		Screen
	}
}
