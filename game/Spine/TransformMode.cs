/*
 * A flags enum in which OnlyTranslation, 7, holds every other bit, and NoScaleOrReflection, 6,
 * contains NoScale, 2.
 */
using System;

namespace Spine {
	[Flags]
	public enum TransformMode {
		Normal = 0,
		OnlyTranslation = 1 + 2 + 4,
		NoRotationOrReflection = 1,
		NoScale = 2,
		NoScaleOrReflection = 4 + 2
	}
}
