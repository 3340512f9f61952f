namespace Spine {
	/** The interface for all constraints. */
	public interface IConstraint : IUpdatable {
		/// <summary>
		/// Read-only here; implementers supply the value and inherit Update from IUpdatable.
		/// </summary>
		int Order { get; }
	}
}
