/*
 * Picks Production or Test; Production is 0 and the default.
 */
namespace Server {
	public enum ServerURL {
		Production,
		Test,
	}
}
