/*
 * Holds the scene's tutorials as a lazily found singleton and routes static calls to them. Typed
 * lookups go through a cache keyed by exact runtime type, and task-type tutorials go through a
 * second map built on first use. Each frame, the first tutorial that wants a hint drives the
 * shared hint form. A global active flag gates starting and querying, and LoadData and LinkData
 * match save entries back to tutorials by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour {

    [SerializeField]
    private Tutorial[] tutorials;

    private static TutorialManager instance = null;
    private Dictionary<Type, Tutorial> tutorialMap = new Dictionary<Type, Tutorial>();
    private Dictionary<ETaskType, TaskTypeTutorial> taskTypeTutorialMap = new Dictionary<ETaskType, TaskTypeTutorial>();

    private bool tutorialsActive = true;

    /// <summary>
    /// Falls back to FindObjectOfType when Awake has not run yet or the instance was destroyed. It
    /// can return null.
    /// </summary>
    public static TutorialManager Instance {
        get {
            if(instance == null) {
                instance = FindObjectOfType<TutorialManager>();
            }
            return instance;
        }
    }

    public static bool TutorialsActive { 
        get {
            if(Instance != null) {
                return Instance.tutorialsActive;
            }
            return false;
        }
    }

    public static void SetTutorialsActive(bool active) {
        if(Instance != null) {
            Instance.tutorialsActive = active;
        }
    }

    /// <summary>
    /// Requires a TutorialManager in the scene, because Instance is used directly. Does nothing
    /// while tutorials are disabled or when no tutorial of exactly type T exists.
    /// </summary>
    public static void StartTutorial<T>() where T : Tutorial {

        if(!Instance.tutorialsActive)
            return;

        Tutorial tutorial = Instance.InternalGetTutorial<T>();
        if(tutorial != null) {
            tutorial.StartTutorial();
        }

    }

    public static bool IsTutorialActive<T>() where T : Tutorial {

        if(!Instance.tutorialsActive)
            return false;

        T tutorial = Instance.InternalGetTutorial<T>();
        if(tutorial != null) {
            return tutorial.IsActive();
        }
        return false;

    }

    public static bool IsAnyTutorialActive() {

        if(!Instance.tutorialsActive)
            return false;

        for(int i = 0; i < Instance.tutorials.Length; i++) {
            if(Instance.tutorials[i].IsActive())
                return true;
        }
        return false;

    }

    /// <summary>
    /// Unlike the other queries, this one ignores the global active flag.
    /// </summary>
    public static bool TutorialComplete<T>() where T : Tutorial {

        T tutorial = Instance.InternalGetTutorial<T>();
        if(tutorial != null) {
            return tutorial.Complete();
        }
        return false;

    }

    public static T GetTutorial<T>() where T : Tutorial {
        return Instance.InternalGetTutorial<T>();
    }

    public static TaskTypeTutorial GetTaskTypeTutorial(ETaskType taskType) {

        // The map is built on the first call. If no TaskTypeTutorial exists, it stays empty and
        // the scan repeats on every call. When two tutorials share a TaskType, the first in array
        // order is kept.
        if(Instance.taskTypeTutorialMap.Count == 0 && Instance.tutorials != null) {
            for(int i = 0; i < Instance.tutorials.Length; i++) {
                // This is an exact type match, so subclasses of TaskTypeTutorial are left out.
                if(Instance.tutorials[i].GetType() == typeof(TaskTypeTutorial)) {
                    TaskTypeTutorial taskTypeTutorial = (TaskTypeTutorial)Instance.tutorials[i];
                    if(!Instance.taskTypeTutorialMap.ContainsKey(taskTypeTutorial.TaskType)) {
                        Instance.taskTypeTutorialMap.Add(taskTypeTutorial.TaskType, taskTypeTutorial);
                    }
                }
            }
        }

        if(Instance.taskTypeTutorialMap.ContainsKey(taskType)) {
            return Instance.taskTypeTutorialMap[taskType];
        }

        return null;

    }

    /// <summary>
    /// The first instance to wake becomes the singleton. Later ones destroy their GameObject and
    /// skip save registration.
    /// </summary>
    void Awake() {

        if(instance == null)
            instance = this;
        else if(instance != this) {
            Destroy(gameObject);
            return;
        }

        TSaveLoadManager.Register(this);

    }

    void OnDestroy() {
        if(instance == this)
            instance = null;
    }

    void Update() {

        bool tutorialHint = false;
        // Array order sets priority: the first tutorial whose ShowHint is true fills the hint form
        // and the rest are skipped. If none wants a hint, the form is hidden.
        if(TutorialsActive) {
            for(int i = 0; i < tutorials.Length; i++) {
                if(tutorials[i].ShowHint()) {
                    tutorialHint = true;
                    if(!FormManager.me.formTutorialHint.gameObject.activeSelf) {
                        FormManager.me.formTutorialHint.gameObject.SetActive(true);
                    }
                    tutorials[i].UpdateHint(FormManager.me.formTutorialHint);
                    break;
                }
            }
        }

        if(!tutorialHint && FormManager.me.formTutorialHint.gameObject.activeSelf) {
            FormManager.me.formTutorialHint.gameObject.SetActive(false);
        }

    }

    private T InternalGetTutorial<T>() where T : Tutorial {

        // Only tutorials that are found get cached. A miss is not cached, so the array is scanned
        // again on the next request for T.
        if(tutorialMap.ContainsKey(typeof(T))) {
            return (T)tutorialMap[typeof(T)];
        } else if(tutorials != null) {
            for(int i = 0; i < tutorials.Length; i++) {
                // GetType equality requires the exact type, so a tutorial derived from T is not
                // returned.
                if(tutorials[i].GetType() == typeof(T)) {
                    Tutorial tutorial = tutorials[i];
                    tutorialMap.Add(typeof(T), tutorial);
                    return (T)tutorial;
                }
            }
        }

        return null;

    }

    /// <summary>
    /// Saved entries are matched to tutorials by comparing guid with GetId().m_sId. Entries with no
    /// match are ignored, and tutorials with no entry keep their current state.
    /// </summary>
    public void LoadData(TutorialManagerData tutorialManagerData) {
        tutorialsActive = tutorialManagerData.tutorialsActive;
        if(tutorialManagerData.tutorials != null && tutorials != null) {
            for(int i = 0; i < tutorialManagerData.tutorials.Count; i++) {
                Tutorial tutorial = null;
                for(int j = 0; j < tutorials.Length; j++) {
                    if(tutorials[j].GetId().m_sId == tutorialManagerData.tutorials[i].guid) {
                        tutorial = tutorials[j];
                        break;
                    }
                }
                if(tutorial != null) {
                    tutorial.LoadData(tutorialManagerData.tutorials[i]);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same id matching as LoadData and passes gameState to each matched tutorial's
    /// LinkData.
    /// </summary>
    public void LinkData(TGameState gameState, TutorialManagerData tutorialManagerData) {
        if(tutorialManagerData.tutorials != null && tutorials != null) {
            for(int i = 0; i < tutorialManagerData.tutorials.Count; i++) {
                Tutorial tutorial = null;
                for(int j = 0; j < tutorials.Length; j++) {
                    if(tutorials[j].GetId().m_sId == tutorialManagerData.tutorials[i].guid) {
                        tutorial = tutorials[j];
                        break;
                    }
                }
                if(tutorial != null) {
                    tutorial.LinkData(gameState, tutorialManagerData.tutorials[i]);
                }
            }
        }
    }

    /// <summary>
    /// Writes one entry per tutorial in array order. The list stays unset when the tutorials array
    /// is null.
    /// </summary>
    public TutorialManagerData GetSaveData() {

        TutorialManagerData tutorialManagerData = new TutorialManagerData();

        tutorialManagerData.tutorialsActive = tutorialsActive;

        if(tutorials != null) {
            tutorialManagerData.tutorials = new List<TutorialData>();
            for(int i = 0; i < tutorials.Length; i++) {
                tutorialManagerData.tutorials.Add(tutorials[i].GetSaveData());
            }
        }

        return tutorialManagerData;

    }

}
