/*
 * Three rotate choices; Tangent is 0 and the default.
 */
namespace Spine {
	public enum RotateMode {
		Tangent,
		Chain,
		ChainScale
	}
}
