using UnityEngine;

namespace Spine.Unity {
	/// <summary>Interface for MonoBehaviour components that reference skeletons.</summary>
	public interface IHasSkeletonComponent {
		/// <summary>
		/// Returns the interface, so callers reach Skeleton and data asset without the concrete
		/// component.
		/// </summary>
		ISkeletonComponent SkeletonComponent { get; }
	}
}
