/*
 * Status values from Idle (the default, 0) through connecting to DataLoaded.
 */
namespace Server {
	public enum ServerManagerStatus {
		Idle,
		Inited,
		Connecting,
		Connected,
		Disconnected,
		LoadingStaticData,
		LoadingDynamicData,
		UpdateProfile,
		DataLoaded,
	}
}
