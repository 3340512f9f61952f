/*
 * Result codes where Ok is 0, so a default ServerErrorCode reads as Ok.
 */
namespace Server {
	public enum ServerErrorCode {
		Ok = 0,
		Error = 1,
	}
}
