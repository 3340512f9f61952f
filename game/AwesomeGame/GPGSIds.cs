/*
 * Holds one achievement ID as a compile-time string constant.
 */
namespace AwesomeGame {
	public static class GPGSIds {
		public const string achievement_test_achievement = "ACHIEVEMENT_ID_PLACEHOLDER" ;
	}
}
