/*
 * Serializable enums for editor window choice and target build platform.
 */
using System;
namespace DTDEditor{
	[Serializable]
	public enum DTDEditorWindow{
		Choise,
		Analytics,
		Notifications
	}

	[Serializable]
	public enum DTDPlatform{
		Android,
		iOS,
		MacOS,
		Windows,
		WebGL,
		WinStore
	}
}
