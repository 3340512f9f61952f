namespace Spine {
	/// <summary>
	/// Apply may run for each timeline of a track every frame, and its events list may be null, so
	/// implementations must check it before adding fired events.
	/// </summary>
	public interface Timeline {
		int PropertyId { get; }

		/// <summary>Sets the value and color/alpha for the specified time by mixing with the current or setup pose. The specific
		/// properties and the color/alpha mixing method used will vary based on the type of timeline. Timeline
		/// implementations do not mix based on alpha directly, but rather use the alpha with the pose to mix between the setup
		/// pose and current pose. This method may be called for each timeline in a track (ie. animation) every frame.</summary>
		/// <param name="skeleton"></param>
		/// <param name="lastTime"></param>
		/// <param name="time">The current time, or the target time when <c>entry.MixingFrom != null</c>.</param>
		/// <param name="events">If any events are fired, they are added to this list. Can be null to ignore fired events or if the
		/// timeline does not fire events.</param>
		/// <param name="alpha"></param>
		/// <param name="pose"></param>
		/// <param name="direction"></param>
		void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha, MixPose pose, MixDirection direction);
	}
}
