using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Localization;
using Dialog;
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
    /// <summary>
    /// The answer buttons under the dialog bubble. Each Init replaces the buttons; the first tap
    /// answers and the others are ignored until the next Init.
    /// </summary>
    public class UIAnswerGroup : MonoBehaviour {
        [SerializeField]
        private RectTransform answersTransform;

        [SerializeField]
        private Button answerPrefab;

        private readonly List<Button> answers = new List<Button>();

        private Action<int, bool> callback;

        private bool isAnswered;

        /// <summary>
        /// GirlQuestions and FirstDialogQuestion show one button per answer key of the question;
        /// the answer at index CorrectAnswer is the correct one. UserQuestion ignores the question
        /// and offers the selected girl's closed facts; the chosen fact is opened on the server.
        /// The callback gets the next stage id and whether the answer was correct.
        /// </summary>
        public void Init(AnswerMode mode, QuestionInfo question, Action<int, bool> callback) {
            this.callback = callback;
            isAnswered = false;
            Clear();

            switch (mode) {
                case AnswerMode.GirlQuestions:
                case AnswerMode.FirstDialogQuestion:
                    if (question == null || question.AnswersKeys == null) {
                        Debug.LogError("UIAnswerGroup: the question has no answers");
                        return;
                    }

                    for (int i = 0; i < question.AnswersKeys.Count; i++) {
                        AnswerInfo answer = question.AnswersKeys[i];
                        bool isCorrect = i == question.CorrectAnswer;
                        AddAnswer(answer.AnswerKey, () => OnAnswer(answer.NextDialogId, isCorrect));
                    }
                    break;

                case AnswerMode.UserQuestion:
                    GirlStaticData girl = Singleton<MainInterface>.Instance.PlayerData.MainData.SelectedGirl;
                    List<GirlFact> closedFacts = girl != null && girl.Facts != null
                        ? girl.Facts.Where(x => !x.IsOpen).ToList()
                        : new List<GirlFact>();

                    // With every fact open there is nothing to ask, so the dialog moves on.
                    if (closedFacts.Count == 0) {
                        gameObject.SetActive(false);
                        Singleton<DialogGameplayManager>.Instance.NextStage();
                        return;
                    }

                    foreach (GirlFact fact in closedFacts) {
                        GirlFact chosen = fact;
                        AddAnswer(chosen.AnswerToOpenFactKey, () => OnFactChosen(girl, chosen));
                    }
                    break;
            }
        }

        private void AddAnswer(string key, Action onClick) {
            Button answer = Instantiate(answerPrefab, answersTransform != null ? answersTransform : transform, false);
            answer.gameObject.SetActive(true);

            Text label = answer.GetComponent<Text>();
            if (label == null) {
                label = answer.gameObject.AddComponent<Text>();
            }
            label.text = Locale.Get(key);
            answer.name = "answer_" + key;

            answer.onClick.RemoveAllListeners();
            answer.onClick.AddListener(() => onClick());
            answers.Add(answer);
        }

        private void OnAnswer(int nextStageId, bool isCorrect) {
            if (isAnswered) {
                return;
            }
            isAnswered = true;

            if (callback != null) {
                callback(nextStageId, isCorrect);
            }
        }

        /// <summary>
        /// The fact is opened on the server first; its dialog continues once the server has
        /// answered and the profile is reloaded with the fact open.
        /// </summary>
        private void OnFactChosen(GirlStaticData girl, GirlFact fact) {
            if (isAnswered) {
                return;
            }
            isAnswered = true;

            Singleton<NewServerManager>.Instance.OpenGirlFact(girl.Id, fact.id, () => {
                fact.IsOpen = true;
                if (callback != null) {
                    callback(fact.NextDialogId, true);
                }
            });
        }

        private void Clear() {
            foreach (Button answer in answers) {
                if (answer != null) {
                    Destroy(answer.gameObject);
                }
            }
            answers.Clear();
        }
    }
}
