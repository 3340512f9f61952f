/*
 * Holds the game's dialog content as a Unity asset: replica lines, per-girl questions with their
 * answers, and dialog stages linked by next-stage ids. Each of the three Parse methods rebuilds
 * one section from server static-data dictionaries and replaces whatever that section held before.
 * The Get methods then search the sections by numeric id or by localization key. They flatten the
 * groups and return the first match, or null when a section is missing. The static Data property
 * loads the asset from Resources on first use and caches it for every later caller.
 */
using Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dialog
{
    /// <summary>
    /// Root of the stage section. Stages tied to a girl are grouped by girl id, and stages with no
    /// girl id sit in one flat shared list.
    /// </summary>
    [Serializable]
    public class DialogDataStagesMain
    {
        [SerializeField, JsonProperty]
        public List<DialogDataStageGroup> GirlsDialogStages;

        [SerializeField, JsonProperty]
        public List<DialogStageInfo> OtherDialogStages;
    }

    [Serializable]
    public class DialogDataStageGroup
    {
        /// <summary>
        /// Set from the key of the girls dictionary passed to ParseDialogStages.
        /// </summary>
        public int GirlId;
        [SerializeField, JsonProperty]
        public List<DialogStageInfo> DialogStages;
    }

    /// <summary>
    /// One dialog step. Each entry in Childrens is a stage id that GetDialogStage(int?) can
    /// resolve, and the parsers here add at most one. Parameters holds the server parameter string
    /// split on ';'.
    /// </summary>
    [Serializable]
    public class DialogStageInfo
    {
        public string LocalizationKey;
        public int Id;
        [SerializeField, JsonProperty]
        public List<int?> Childrens;
        public StageType Type;
        [SerializeField, JsonProperty]
        public List<string> Parameters;
    }

    [Serializable]
    public class DialogDataQuestionGroup
    {
        /// <summary>
        /// Set from the key of the girls dictionary passed to ParseQuestions.
        /// </summary>
        public int GirlId;
        [SerializeField, JsonProperty]
        public List<QuestionInfo> Questions;
    }

    [Serializable]
    public class AnswerInfo
    {
        public string AnswerKey;
        /// <summary>
        /// Copied from the answer's next_stage_id, so it holds a stage id, not a question id.
        /// </summary>
        public int NextDialogId;
    }

    [Serializable]
    public class QuestionInfo
    {
        public int Id;
        public string LocalizationKey;
        [SerializeField, JsonProperty]
        public List<AnswerInfo> AnswersKeys;
        /// <summary>
        /// Index into AnswersKeys of the correct answer, as placed after the shuffle in
        /// ParseQuestions.
        /// </summary>
        public int CorrectAnswer;
    }

    [Serializable]
    public class DialogDataReplicGroup
    {
        /// <summary>
        /// ParseReplicas puts at most REPLICS_GROUP_LIMIT entries in each group.
        /// </summary>
        [SerializeField, JsonProperty]
        public List<ReplicInfo> Replics;
    }

    [Serializable]
    public class ReplicInfo
    {
        public string LocalizationKey;
        public int Id;
        public ReplicType Type;
    }

    [CreateAssetMenu]
    public class DialogDatabase : ScriptableObject
    {
        private const string FILE_NAME = "DialogDatabase";
        private const string SETTINGS_FILE_NAME = "dialogs.ini";
        private const int REPLICS_GROUP_LIMIT = 200;

        [SerializeField, JsonProperty]
        public List<DialogDataReplicGroup> ReplicGroups;

        [SerializeField, JsonProperty]
        public List<DialogDataQuestionGroup> QuestionGroups;

        [SerializeField, JsonProperty]
        public DialogDataStagesMain DialogStagesMain;

        /// <summary>
        /// Walks every group in list order and returns the first replica with this id, so with
        /// duplicate ids the earlier group wins. It returns null when nothing matches or when no
        /// replicas were parsed.
        /// </summary>
        public ReplicInfo GetReplic(int id)
        {
            if (ReplicGroups == null)
            {
                return null;
            }

            return ReplicGroups.SelectMany(group => group.Replics).FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Same flattened search by LocalizationKey. Unlike GetDialogStage(string), this method
        /// does not reject a null or empty key before searching.
        /// </summary>
        public ReplicInfo GetReplic(string key)
        {
            if (ReplicGroups == null)
            {
                return null;
            }

            return ReplicGroups.SelectMany(group => group.Replics).FirstOrDefault(x => x.LocalizationKey == key);
        }

        public DialogStageInfo GetDialogStage(int? id)
        {
            if (id == null)
            {
                return null;
            }

            if (DialogStagesMain == null)
            {
                return null;
            }

            // Shared stages are checked before the per-girl groups, so a shared stage hides a girl
            // stage with the same id. The comparison with the int? id is lifted, and id is known
            // to be non-null here.
            foreach (var d in DialogStagesMain.OtherDialogStages)
            {
                if (d.Id == id)
                {
                    return d;
                }
            }

            // Girl groups are searched in the order ParseDialogStages added them, which follows
            // the enumeration order of the girls dictionary.
            return DialogStagesMain.GirlsDialogStages.SelectMany(stages => stages.DialogStages).FirstOrDefault(stage => stage.Id == id);
        }

        public DialogStageInfo GetDialogStage(string key)
        {
            // A null or empty key returns null at once instead of matching a stage whose key is
            // empty.
            if (String.IsNullOrEmpty(key))
            {
                return null;
            }

            if (DialogStagesMain == null)
            {
                return null;
            }

            // As with ids, shared stages win over girl stages with the same key.
            foreach (var d in DialogStagesMain.OtherDialogStages)
            {
                if (d.LocalizationKey == key)
                {
                    return d;
                }
            }

            return DialogStagesMain.GirlsDialogStages.SelectMany(stages => stages.DialogStages).FirstOrDefault(stage => stage.LocalizationKey == key);
        }

        public QuestionInfo GetQuestion(int id)
        {
            if (QuestionGroups == null)
            {
                return null;
            }

            // Only the first match across all girls is returned, so a repeated question id
            // resolves to the girl group that comes first.
            return QuestionGroups.SelectMany(group => group.Questions).FirstOrDefault(question => question.Id == id);
        }

        public QuestionInfo GetQuestion(string key)
        {
            if (QuestionGroups == null)
            {
                return null;
            }

            return QuestionGroups.SelectMany(group => group.Questions).FirstOrDefault(question => question.LocalizationKey == key);
        }


        public void ParseReplicas(Dictionary<int, Server.ServerStaticDataResponseReplica> replicas)
        {
            // Rebuilds the section from scratch. Earlier groups are dropped, and one group is
            // added even when the dictionary is empty.
            ReplicGroups = new List<DialogDataReplicGroup>();

            var group = new DialogDataReplicGroup()
            {
                Replics = new List<ReplicInfo>()
            };

            // Order inside groups follows dictionary enumeration order, which is not sorted by
            // key, so a replica's group index has no fixed meaning.
            int currentCount = 0;
            ReplicGroups.Add(group);
            foreach (var replica in replicas)
            {
                // currentCount counts replicas in the current group. With 450 replicas, the 201st
                // pushes it to 201, so it resets to 1 and a second group starts. The 401st does
                // the same, which gives groups of 200, 200 and 50.
                currentCount++;
                if (currentCount > REPLICS_GROUP_LIMIT)
                {
                    currentCount = 1;
                    group = new DialogDataReplicGroup()
                    {
                        Replics = new List<ReplicInfo>()
                    };
                    ReplicGroups.Add(group);
                }

                // The type number is cast straight to ReplicType, and the cast does not check that
                // the number is a defined enum value.
                group.Replics.Add(new ReplicInfo()
                {
                    Id = replica.Value.id,
                    LocalizationKey = replica.Value.value,
                    Type = (ReplicType)replica.Value.type
                });
            }
        }

        public void ParseQuestions(Dictionary<int, Server.ServerStaticDataResponseGirl> girls, Dictionary<int, Server.ServerStaticDataResponseQuestion> questions, Dictionary<int, Server.ServerStaticDataResponseAnswer> answers)
        {
            // Earlier questions are discarded on every call.
            QuestionGroups = new List<DialogDataQuestionGroup>();
            // One group is added per girl even when she has no questions, which leaves an empty
            // Questions list. Questions whose girl_id matches no key in girls end up in no group.
            // The filter below rescans the whole questions dictionary once for each girl.
            foreach (var girl in girls)
            {
                var group = new DialogDataQuestionGroup();
                group.GirlId = girl.Key;
                group.Questions = new List<QuestionInfo>();
                foreach (var q in questions.Where(x => x.Value.girl_id == girl.Key))
                {
                    var question = new QuestionInfo();
                    question.Id = q.Value.id;
                    question.LocalizationKey = q.Value.title;
                    question.AnswersKeys = new List<AnswerInfo>();
                    // Answers are shuffled by sorting on a fresh Guid, so their order changes on
                    // every parse. Because of this, CorrectAnswer is taken from the list position
                    // at insert time and not from the server data.
                    foreach (var a in answers.Where(x => x.Value.question_id == q.Value.id).OrderBy(x => Guid.NewGuid()))
                    {
                        AnswerInfo answer = new AnswerInfo();
                        answer.AnswerKey = a.Value.answer;
                        answer.NextDialogId = a.Value.next_stage_id;
                        if (a.Value.is_correct)
                        {
                            // The index is read before the Add, so it equals the position the
                            // answer is about to get. With several correct answers, the last one
                            // wins. With none, the field keeps its default of 0.
                            question.CorrectAnswer = question.AnswersKeys.Count;
                        }
                        question.AnswersKeys.Add(answer);
                    }
                    group.Questions.Add(question);
                }
                QuestionGroups.Add(group);
            }
        }

        public void ParseDialogStages(Dictionary<int, Server.ServerStaticDataResponseGirl> girls, Dictionary<int, Server.ServerStaticDataResponseDialogStage> stages)
        {
            // All three stage lists are replaced, so stages from an earlier parse are gone after
            // this call.
            DialogStagesMain = new DialogDataStagesMain();
            DialogStagesMain.GirlsDialogStages = new List<DialogDataStageGroup>();
            DialogStagesMain.OtherDialogStages = new List<DialogStageInfo>();

            // Stages with a null girl_id become shared stages. The girl loop below takes only
            // stages whose girl_id equals a key in girls, so a stage with any other girl id is
            // kept nowhere.
            foreach (var s in stages.Where(x => x.Value.girl_id == null))
            {
                var otherStage = new DialogStageInfo();
                otherStage.Id = s.Value.id;
                otherStage.LocalizationKey = s.Value.old_id;
                // Parameters are split on ';' with empty parts kept, so "a;;b" gives three
                // entries. A null or empty parameter gives an empty list, never null.
                otherStage.Parameters = !string.IsNullOrEmpty(s.Value.parameter) ? s.Value.parameter.Split(';').ToList() : new List<string>();
                otherStage.Type = (StageType)s.Value.type;
                otherStage.Childrens = new List<int?>();
                // For these stages a null next id leaves Childrens empty. NextStage treats an
                // empty list as the end of the dialog.
                if (s.Value.next_stage_id != null)
                {
                    otherStage.Childrens.Add(s.Value.next_stage_id);
                }
                DialogStagesMain.OtherDialogStages.Add(otherStage);
            }

            // As in ParseQuestions, each girl gets a group even when she has no stages.
            foreach (var girl in girls)
            {
                var group = new DialogDataStageGroup();
                group.GirlId = girl.Key;
                group.DialogStages = new List<DialogStageInfo>();
                foreach (var s in stages.Where(x => x.Value.girl_id == girl.Key))
                {
                    if (s.Value is null)
                    {
                        continue;
                    }
                    var stage = new DialogStageInfo();

                    stage.Id = s.Value.id;
                    stage.LocalizationKey = s.Value.old_id;

                    // Same parameter rule as for shared stages: empty parts are kept, and an empty
                    // string gives an empty list.
                    if (!string.IsNullOrEmpty(s.Value.parameter))
                    {
                        stage.Parameters = s.Value.parameter.Split(';').ToList();
                    }
                    else
                    {
                        stage.Parameters = new List<string>();
                    }

                    stage.Type = (StageType)s.Value.type;
                    // As for the shared stages, a null next id leaves Childrens empty, so
                    // NextStage ends the dialog there.
                    stage.Childrens = new List<int?>();
                    if (s.Value.next_stage_id != null)
                    {
                        stage.Childrens.Add(s.Value.next_stage_id);
                    }
                    group.DialogStages.Add(stage);
                }
                DialogStagesMain.GirlsDialogStages.Add(group);
            }
        }


        /// <summary>
        /// Cached instance returned by Data. It is shared by every caller once loaded.
        /// </summary>
        private static DialogDatabase data;
        public static DialogDatabase Data
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed asset as null, so the
                // asset is loaded again. Resources.Load returns null when no asset named FILE_NAME
                // exists in a Resources folder, and in that case each access tries to load it
                // again.
                if (data == null)
                {
                    data = Resources.Load<DialogDatabase>(FILE_NAME);
                }

                return data;
            }
            // Only this class can replace the cached instance.
            private set
            {
                data = value;
            }
        }
    }
}
