/*
 * Dialog enumerations: ReplicType, whose thirteen members are numbered 0 to 12 by declaration
 * order, and StageType, with explicit numbers 0 to 12.
 */
namespace Dialog
{
	/// <summary>
	/// Unnumbered, so adding a member anywhere but the end renumbers every member after it.
	/// </summary>
	public enum ReplicType
    {
        Start,
        End,
        Match,
        SuperMatch,
        Tired,
        Dialog,
        Question,
        UserQuestion,
        WinMatch,
        LostMatch,
        UserDialog,
        Tutorial,
        SuperGemReplics
    }

	// enum of stages type
	public enum StageType {
        ShowGirl            = 0,
        Dialog              = 1,
        GirlQuestion        = 2,
        UserQuestion        = 3,
        BackgroundChange    = 4,
        GirlChange          = 5,
        EndDialog           = 6,
        UserDialog          = 7,
        Game                = 8,
        ToMap               = 9,
        SetGirlAndZone      = 10,
        FirstDialogQuestion = 11,
        StartDialogStage    = 12
    }
}
