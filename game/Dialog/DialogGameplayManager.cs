/*
 * Runs dialog playback as a singleton. Init loads the DialogDatabase asset from Resources once and
 * indexes its questions, replicas and dialog stages by Id, and the lookup methods call Init
 * themselves if it has not yet run. Starting a dialog by key or id, or through any
 * StartDialogStage overload, makes that stage current and raises OnDialogStageStarted. NextStage
 * then follows the current stage's first child until a stage has none, and at that point it raises
 * OnDialogEnded. The int and string StartDialogStage overloads resolve stages through
 * DialogDatabase.Data rather than through these dictionaries.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;

namespace Dialog
{
    public class DialogGameplayManager : Singleton<DialogGameplayManager>
    {
        private DialogDatabase dialogDatabase;
        private Dictionary<int, QuestionInfo> questions;
        private Dictionary<int, ReplicInfo> replics;
        private Dictionary<int, DialogStageInfo> dialogStages;
        /// <summary>
        /// This is the stage last passed to OnDialogStageStarted. NextStage reads its children, and
        /// EndCurrentDialog clears it.
        /// </summary>
        private DialogStageInfo currentDialogStage;

        /// <summary>
        /// Keeps the asset to one load and one indexing pass; it is set only after all three
        /// loaders have finished.
        /// </summary>
        private bool inited = false;

        public event Action<DialogStageInfo> OnDialogStageStarted;
        public event Action OnDialogStarted;
        public event Action OnDialogEnded;
        public event Action<ReplicInfo> OnReplicaStarted;

        public void Init()
        {
            if (inited == false)
            {
                // If the asset or one of its group lists is missing, the matching loader skips its
                // work and that dictionary stays null.
                dialogDatabase = Resources.Load<DialogDatabase>("DialogDatabase");
                LoadQuestions();
                LoadReplics();
                LoadDialogStages();
                inited = true;
            }
        }

        public void ShowDialogScreen()
        {
            UIManager.Instance.HideAllWindows();
            UIManager.Instance.ShowWindow<UIDialogController>();
        }

        public void ShowRandomReplic(ReplicType type)
        {
            // Reads the selection held in Maindata, so a girl must be selected before this is
            // called.
            var repls = MainInterface.Instance.PlayerData.MainData.SelectedGirl.Replics.Where(x => x.Type == type).ToList();
            if (repls != null && repls.Count > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so with 3 matches the
                // index is 0, 1 or 2, each equally likely. With no matches, no event is raised.
                int index = UnityEngine.Random.Range(0, repls.Count);
                OnReplicaStarted?.Invoke(repls[index]);
            }
        }

        public void StartDialog(string key)
        {
            // Scans every indexed stage in turn. When no key matches, FirstOrDefault on a
            // dictionary gives a default pair whose Value is null, and the check below relies on
            // that. The dictionary is read directly here, so Init must already have run.
            var stage = dialogStages.FirstOrDefault(x => x.Value.LocalizationKey == key);
            if (stage.Value != null)
            {
                int id = stage.Value.Id;
                StartDialogStage(id);
            }
            else
                Debug.LogErrorFormat("Can't find LocalizationKey {0} in dialog stages list", key);
        }

        public void StartDialog(int id)
        {
            StartDialogStage(id);
        }

        public void NextStage()
        {
            // Expects a stage to have been started, since it reads currentDialogStage directly.
            // Only the first child is followed. A stage with no children raises OnDialogEnded but
            // leaves currentDialogStage set, unlike EndCurrentDialog.
            if (currentDialogStage.Childrens == null || currentDialogStage.Childrens.Count == 0)
            {
                OnDialogEnded?.Invoke();
                return;
            }
            StartDialogStage(currentDialogStage.Childrens[0]);
        }

        public void StartDialogStage(string dialogStageTitle)
        {
            // A null or empty title, or a title the database cannot resolve, leaves the current
            // stage unchanged and raises nothing.
            if (string.IsNullOrEmpty(dialogStageTitle))
            {
                return;
            }
            DialogStageInfo s = DialogDatabase.Data.GetDialogStage(dialogStageTitle);
            if (s != null)
            {
                currentDialogStage = s;
                OnDialogStageStarted?.Invoke(s);
            }
        }

        public void StartDialogStage(int? dialogStageId)
        {
            // A null id, or an id the database cannot resolve, returns quietly: the current stage
            // stays as it is and no event is raised.
            if (dialogStageId == null)
            {
                return;
            }
            DialogStageInfo s = DialogDatabase.Data.GetDialogStage(dialogStageId);
            if (s == null)
            {
                return;
            }
            currentDialogStage = s;
            OnDialogStageStarted?.Invoke(s);
        }

        /// <summary>
        /// Uses the given stage as it is, with no lookup and no null check.
        /// </summary>
        public void StartDialogStage(DialogStageInfo info)
        {
            currentDialogStage = info;
            OnDialogStageStarted?.Invoke(info);
        }

        public void EndCurrentDialog()
        {
            // Listeners are told before the current stage is cleared.
            OnDialogEnded?.Invoke();
            currentDialogStage = null;
        }

        private DialogStageInfo GetDialogStage(int id)
        {
            // Calling Init lazily lets these lookups work even if nothing called Init beforehand.
            if (inited == false)
            {
                Init();
            }
            if (dialogStages.ContainsKey(id))
            {
                return dialogStages[id];
            }
            Debug.LogErrorFormat("Dialog stage with id {0} does not find in dialog stages list!", id);
            return null;
        }

        public ReplicInfo GetReplic(int id)
        {
            if (inited == false)
            {
                Init();
            }
            // Unlike the stage and question lookups, a missing replica returns null without
            // logging anything.
            ReplicInfo data = null;
            if (replics.ContainsKey(id))
            {
                data = replics[id];
            }
            return data;
        }

        public QuestionInfo GetQuestionData(int id)
        {
            if (inited == false)
            {
                Init();
            }
            if (questions.ContainsKey(id))
            {
                return questions[id];
            }
            Debug.LogErrorFormat("Question data does not find for id {0}", id);
            return null;
        }

        private void LoadQuestions()
        {
            if (dialogDatabase != null && dialogDatabase.QuestionGroups != null)
            {
                // For a duplicate Id the first entry seen is kept and a warning is logged;
                // replicas and stages follow the same rule.
                questions = new Dictionary<int, QuestionInfo>();
                foreach (var group in dialogDatabase.QuestionGroups)
                {
                    foreach (var q in group.Questions)
                    {
                        if (!questions.ContainsKey(q.Id))
                        {
                            questions.Add(q.Id, q);
                        }
                        else
                        {
                            Debug.LogWarningFormat("Question with id {0} already added to dictionary", q.Id);
                        }
                    }
                }
            }
        }

        private void LoadReplics()
        {
            if (dialogDatabase != null && dialogDatabase.ReplicGroups != null)
            {
                replics = new Dictionary<int, ReplicInfo>();
                foreach (var group in dialogDatabase.ReplicGroups)
                {
                    foreach (var d in group.Replics)
                    {
                        if (!replics.ContainsKey(d.Id))
                        {
                            replics.Add(d.Id, d);
                        }
                        else
                        {
                            Debug.LogWarningFormat("Replica with id {0} already added to dictionary", d.Id);
                        }
                    }
                }
            }
        }

        private void LoadDialogStages()
        {
            if (dialogDatabase != null && dialogDatabase.DialogStagesMain != null)
            {
                // Other stages are indexed before girl stages, so when an Id appears in both lists
                // the entry from OtherDialogStages is kept.
                dialogStages = new Dictionary<int, DialogStageInfo>();

                if (dialogDatabase.DialogStagesMain.OtherDialogStages != null)
                {
                    foreach (var d in dialogDatabase.DialogStagesMain.OtherDialogStages)
                    {
                        if (!dialogStages.ContainsKey(d.Id))
                        {
                            dialogStages.Add(d.Id, d);
                        }
                        else
                        {
                            Debug.LogWarningFormat("Dialog stage with id {0} already added to dictionary", d.Id);
                        }
                    }
                }

                if (dialogDatabase.DialogStagesMain.GirlsDialogStages != null)
                {
                    foreach (var group in dialogDatabase.DialogStagesMain.GirlsDialogStages)
                    {
                        foreach (var stage in group.DialogStages)
                        {
                            if (!dialogStages.ContainsKey(stage.Id))
                            {
                                dialogStages.Add(stage.Id, stage);
                            }
                            else
                            {
                                Debug.LogWarningFormat("Dialog stage with id {0} already added to dictionary", stage.Id);
                            }
                        }
                    }
                }
            }
        }
    }
}
