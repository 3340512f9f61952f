using UnityEngine;

namespace Spine.Unity {
	/// <summary>Interface for MonoBehaviour components that reference SkeletonRenderer.</summary>
	public interface IHasSkeletonRenderer {
		/// <summary>
		/// Returns the concrete SkeletonRenderer class rather than an interface.
		/// </summary>
		SkeletonRenderer SkeletonRenderer { get; }
	}
}
