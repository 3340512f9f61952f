/*
 * Names the two address families, IPv4 and IPv6; IPv4 is zero and the default.
 */
namespace Server {
	public enum ADDRESSFAM {
		IPv4,
		IPv6
	}
}
