/// <summary>
/// Global-namespace class holding one achievement ID string constant.
/// </summary>
public static class GPGSIds {
	public const string achievement_test = "ACHIEVEMENT_ID_PLACEHOLDER" ;
}
