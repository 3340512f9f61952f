namespace Spine {
	/** An interface for Skeleton component updates. */
	public interface IUpdatable {
		/// <summary>
		/// Takes no arguments, so implementers must work from their own state.
		/// </summary>
		void Update ();
	}
}
