/*
 * The two request methods, get and post; get is the default.
 */
namespace Server {
	public enum RequestType {
		get,
		post
	}
}
