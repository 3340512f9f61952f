/*
 * Question modes with GirlQuestions fixed at 0, then UserQuestion 1 and FirstDialogQuestion 2.
 */
using UnityEngine;

namespace UI {
	public enum AnswerMode {
		GirlQuestions = 0,
		UserQuestion,
		FirstDialogQuestion,
	}
}
