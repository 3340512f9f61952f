using UnityEngine;

namespace Spine.Unity {
	/// <summary>Interface for MonoBehaviour components that hold a Skeleton and SkeletonDataAsset.</summary>
	public interface ISkeletonComponent {
		/// <summary>
		/// Both members are read-only and cannot be reassigned through this interface.
		/// </summary>
		SkeletonDataAsset SkeletonDataAsset { get; }
		Skeleton Skeleton { get; }
	}
}
