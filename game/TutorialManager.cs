/*
 * Runs tutorials one at a time from a database asset loaded from Resources, showing each stage by
 * instantiating its step prefab and reporting progress through events. Init must run first, as it
 * builds the map by type and the waiting queue. StartTutorial skips a complete type, queues a
 * request while another tutorial runs, or starts it and, after its delay, opens the stage with
 * Order 0. NextTutorialStage walks stages by consecutive Order. EndTutorial reports to the server,
 * then starts the next queued tutorial or else the ended one's NextTutorial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using DG.Tweening;
using Server;
using Tutorial;
using UnityEngine;
using Object = UnityEngine.Object;

public class TutorialManager : Singleton<TutorialManager> {
    #region Params

    /// <summary>
    /// Set when a tutorial starts and cleared in EndTutorial; while it is set, StartTutorial queues
    /// requests instead of running them.
    /// </summary>
    public bool IsTutorialActive;

    private Tutorial.TutorialDatabase tutorialDatabase;

    /// <summary>
    /// Built from the database by LoadTutorials; a duplicate type in the database makes
    /// Dictionary.Add throw there.
    /// </summary>
    private Dictionary<TutorialType, Tutorial.Tutorial> tutorials;

    /// <summary>
    /// Served first-in first-out by EndTutorial and by the skip path of StartTutorial.
    /// </summary>
    private Queue<Tutorial.Tutorial> tutorialQueue;

    private Tutorial.Tutorial currentTutorial;
    private TutorialStage currentTutorialStage;

    #endregion

    #region CallBacks

    public event Action<TutorialStage> OnTutorialStageStarted;
    public event Action<TutorialStage> OnTutorialStageEnded;
    public event Action<Tutorial.Tutorial> OnTutorialStarted;
    public event Action<Tutorial.Tutorial> OnTutorialEnded;
    public event Action<Tutorial.Tutorial> OnTutorialPrepare;
    public event Action OnTutorialFullComplete;

    #endregion

    /// <summary>
    /// Returns None until a tutorial starts; EndTutorial does not clear currentTutorial, so the
    /// last tutorial's type remains until another starts.
    /// </summary>
    public TutorialType CurrentTutorial {
        get { return currentTutorial == null ? TutorialType.None : currentTutorial.Type; }
    }

    #region public

    public void Init() {
        tutorialDatabase = Resources.Load<Tutorial.TutorialDatabase>("TutorialDatabase");
        LoadTutorials();
        tutorialQueue = new Queue<Tutorial.Tutorial>();
        IsTutorialActive = false;
    }

    public void StartTutorial(TutorialType type) {
        // The ten SelectTag types are ignored: they neither run nor queue.
        if(type == TutorialType.SelectTag) return;
        if(type == TutorialType.SelectTag1) return;
        if(type == TutorialType.SelectTag2) return;
        if(type == TutorialType.SelectTag3) return;
        if(type == TutorialType.SelectTag4) return;
        if(type == TutorialType.SelectTag5) return;
        if(type == TutorialType.SelectTag6) return;
        if(type == TutorialType.SelectTag7) return;
        if(type == TutorialType.SelectTag8) return;
        if(type == TutorialType.SelectTag9) return;
        // An already complete tutorial is skipped by moving on to the queued tutorial, or else to
        // the current tutorial's NextTutorial, unless that is the one being skipped.
        if(IsTutorialComplete(type)) {
            if (tutorialQueue.Count > 0) {
                var nextTutorial = tutorialQueue.Dequeue();
                StartTutorial(nextTutorial.Type);
            }
            else {
                if(currentTutorial == null) return;
                if (currentTutorial.NextTutorial != TutorialType.None && currentTutorial.NextTutorial != type) {
                    StartTutorial(currentTutorial.NextTutorial);
                }
            }
            return;
        }
        // A type missing from the database neither runs nor waits in the queue.
        if (GetTutorial(type) == null) return;
        if (IsTutorialActive) {
            tutorialQueue.Enqueue(GetTutorial(type));
            return;
        }
        // Subscribed at most once, however many tutorials start, so full completion reports
        // Finish once.
        OnTutorialFullComplete -= SendTutorialFullComplete;
        OnTutorialFullComplete += SendTutorialFullComplete;
        // The type is marked complete when it starts, not when it ends, so a later request for it
        // takes the skip path. If it was the last incomplete type, full completion fires here.
        CompleteTutorialStep((int) type, true);
        IsTutorialActive = true;
        currentTutorial = GetTutorial(type);
        if (currentTutorial != null) {
            // The lambda reads the field currentTutorial when the delay ends. OnTutorialStarted
            // fires after the first stage opens, and it fires even when no stage has Order 0.
            DOVirtual.DelayedCall(currentTutorial.NextTutorialDelay, () => {
                var startStage = currentTutorial.Stages.FirstOrDefault(x => x.Order == 0);
                if (startStage != null) {
                    StartTutorialStage(startStage);
                }

                if (OnTutorialStarted != null)
                    OnTutorialStarted(currentTutorial);
            });
        }
    }
    
    public void NextTutorialStage() {
        if (currentTutorial != null && currentTutorialStage != null) {
            if (OnTutorialStageEnded != null)
                OnTutorialStageEnded(currentTutorialStage);

            // Orders must be consecutive, because a gap ends the tutorial. Example: with stages 0,
            // 1 and 3, leaving stage 1 looks for Order 2, finds none and calls EndTutorial, so
            // stage 3 never shows.
            var nextStageOrder = currentTutorialStage.Order + 1;
            var stage = currentTutorial.Stages.FirstOrDefault(x => x.Order == nextStageOrder);
            if (stage != null) {
                StartTutorialStage(stage);
            }
            else {
                EndTutorial();
            }
        }
        else {
            EndTutorial();
        }
    }

    public bool IsTutorialComplete(TutorialType type) {
        return tutorials.ContainsKey(type) && tutorials[type].IsComplete;
    }

    /// <summary>
    /// Takes the type as its integer value. An unknown type changes nothing but still runs the
    /// full-completion check, which passes only when every loaded tutorial is complete; an empty
    /// map also passes.
    /// </summary>
    public void CompleteTutorialStep(int tutorialStep, bool complete) {
        var type = (TutorialType) tutorialStep;
        if (tutorials.ContainsKey(type)) {
            tutorials[type].IsComplete = complete;
        }

        bool full = true;
        foreach (var item in tutorials) {
            full &= item.Value.IsComplete;
        }

        if (full) {
            if (OnTutorialFullComplete != null)
                OnTutorialFullComplete();
        }
    }

    #endregion

    #region private

    /// <summary>
    /// Removes itself before sending, so Finish is reported once per subscription.
    /// </summary>
    private void SendTutorialFullComplete() {
        OnTutorialFullComplete -= SendTutorialFullComplete;
        DevToDev.Analytics.Tutorial(DevToDev.TutorialState.Finish);
    }

    private void StartTutorialStage(TutorialStage stage) {
        currentTutorialStage = stage;

        var uiTutorial = Object.Instantiate(stage.stepPrefab, transform, false);
        uiTutorial.Init(stage);
        if (OnTutorialStageStarted != null)
            OnTutorialStageStarted(stage);
    }

    private void EndTutorial() {
        IsTutorialActive = false;
        // The server hears of each tutorial only when it ends, with a null callback.
        NewServerManager.Instance.CompleteTutorialStep((int)currentTutorial.Type, null);

        if (OnTutorialEnded != null)
            OnTutorialEnded(currentTutorial);

        if (tutorialQueue.Count > 0) {
            var nextTutorial = tutorialQueue.Dequeue();
            StartTutorial(nextTutorial.Type);
        }
        else {
            if (currentTutorial.NextTutorial != TutorialType.None) {
                StartTutorial(currentTutorial.NextTutorial);
            }
        }
    }

    private Tutorial.Tutorial GetTutorial(TutorialType id) {
        if (tutorials.ContainsKey(id)) {
            return tutorials[id];
        }

        Debug.LogErrorFormat("Tutorial with Type {0} does not found in tutorial's list!", id);
        return null;
    }

    private void LoadTutorials() {
        if (tutorialDatabase.Tutorials == null)
            return;

        tutorials = new Dictionary<TutorialType, Tutorial.Tutorial>();
        foreach (var tutor in tutorialDatabase.Tutorials) {
            // Completion starts false for every entry on each load, whatever the asset held.
            tutor.IsComplete = false;
            tutorials.Add(tutor.Type, tutor);
        }
    }

    #endregion
}
