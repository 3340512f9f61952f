using UnityEngine;

namespace Spine.Unity {
	/// <summary>Interface for MonoBehaviour components that reference skeleton data assets.</summary>
	public interface IHasSkeletonDataAsset {
		/// <summary>
		/// Read-only; callers cannot assign a different asset through this interface.
		/// </summary>
		SkeletonDataAsset SkeletonDataAsset { get; }
	}
}
