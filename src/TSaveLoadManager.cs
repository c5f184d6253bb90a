/*
 * Saves and loads the game's state through a user-data file layer. Every member is static and
 * backed by one lazily created instance. Callers register objects into the current state, then
 * start SaveGame or LoadGame. Each of these mounts the file, and the mount callback then writes
 * the current state or reads into a separate loaded state. The outcome is reported only through
 * OnSaveCompleted or OnLoadCompleted, after which the file is unmounted and the busy flag cleared.
 * Save and load share one busy flag, so only one of either can run at a time.
 */
using System;
using Ralleno.Framework20;
using UnityEngine;
using UnityEngine.SceneManagement;
using Profile = Ralleno.Framework20.Profiles.Profile;
using File = Ralleno.Framework20.UserData.File;
using FileDefinition = Ralleno.Framework20.UserData.FileDefinition;
using Result = Ralleno.Framework20.UserData.Result;

/// <summary>
/// The SaveLoadManager is responsible for managing a saving and loading the game.
/// 
/// It does this by implementing two different behaviors, saving and loading.  These
/// are two essentially separate behaviors as you need to make sure that only one 
/// is processing at a time.  The saving/loading processes are also asynchronous, so you
/// need to tell it to do those processes, return to the main event processing loop and get
/// notified event handlers when the processes are complete.
/// </summary>
public class TSaveLoadManager
{
    /// <summary>
    /// Raised with true only when the read succeeded and the file held the game key. It is raised
    /// with false when the manager is busy, or when the mount, the read or the key lookup fails.
    /// </summary>
    public static event Action<bool> OnLoadCompleted;
    /// <summary>
    /// Raised with false when a save is refused because an operation is running, or when the mount
    /// fails; otherwise it carries the write result.
    /// </summary>
    public static event Action<bool> OnSaveCompleted;

    /// <summary>
    /// The state that Register and Unregister feed and that SaveGame serialises; it is kept apart
    /// from LoadedGameState.
    /// </summary>
    public static TGameState CurrentGameState
    {
        get
        {
            // Each static entry point creates the instance on first use; the constructor stores
            // itself in me, so the new object becomes the singleton.
            if (me == null)
            {
                me = new TSaveLoadManager();
            }

            return me.currentGameState;
        }
    }

    /// <summary>
    /// A successful load writes into this state, not into CurrentGameState.
    /// </summary>
    public static TGameState LoadedGameState
    {
        get
        {
            if (me == null)
            {
                me = new TSaveLoadManager();
            }

            return me.loadedGameState;
        }
    }

    public static bool HasLoadedGameState()
    {
        if (me == null)
        {
            me = new TSaveLoadManager();
        }

        return me.loadedGameState.HasLoadedData();
    }

    public static void ClearLoadedGameState()
    {
        if (me == null)
        {
            me = new TSaveLoadManager();
        }

        // Replaces the loaded state with a fresh TGameState, discarding whatever the last load put
        // there.
        me.loadedGameState = new TGameState();
    }

    /// <summary>
    /// Each construction overwrites me, so constructing another instance directly replaces the
    /// singleton together with both of its states.
    /// </summary>
    public TSaveLoadManager()
    {
        me = this;
    }

    /// <summary>
    /// Returns defaultValue when T is not an enum or when Enum.Parse throws. For example, an
    /// unrecognised name yields defaultValue instead of an exception.
    /// </summary>
    public static T GetEnum<T>(String enumValueName, T defaultValue = default(T))
    {
        if (typeof(T).IsEnum)
        {
            try
            {
                T importType = (T)System.Enum.Parse(typeof(T), enumValueName);
                return importType;
            }
            catch
            {
            }
        }

        return defaultValue;
    }

    public static void Register<T>(T item)
    {
        if (me == null)
        {
            me = new TSaveLoadManager();
        }

        // Registration only goes into the current state; the loaded state is not affected.
        if (me.currentGameState != null)
        {
            me.currentGameState.Register(item);
        }
        else
        {
            Debug.LogError("Trying to register item when current game state is null");
        }
    }

    public static void Unregister<T>(T item)
    {
        if (me == null)
        {
            me = new TSaveLoadManager();
        }

        if (me.currentGameState != null)
        {
            me.currentGameState.Unregister(item);
        }
        else
        {
            Debug.LogError("Trying to unregister item when current game state is null");
        }
    }

    public static bool SaveGame(Profile profile, FileDefinition fileDefinition)
    {
        if (me == null)
        {
            me = new TSaveLoadManager();
        }

        return me._SaveGame(profile, fileDefinition);
    }
    /// <summary>
    /// If a save or load is already running, it raises OnSaveCompleted(false) at once and returns
    /// false without touching the running operation. Otherwise it only starts the mount and returns
    /// true, and the outcome arrives later through the event.
    /// </summary>
    private bool _SaveGame(Profile profile, FileDefinition fileDefinition)
    {
        if (operationInProgress)
        {
            if (OnSaveCompleted != null)
            {
                OnSaveCompleted(false);
            }

            return false;
        }
        // Set before any asynchronous step, so a second call made before the callbacks finish is
        // rejected.
        operationInProgress = true;

        // Type registration with the user-data layer happens once per instance, on its first save
        // or load.
        if (!userDataRegistered)
        {
            userDataRegistered = true;

            TGameState.RegisterUserDataTypes();
        }

        // Subscribed before Mount, so a mount that completes during the call is still seen.
        UserData.OnFileMounted += UserData_OnFileMounted_Save;

        // Kept so the mount callback can recognise its own file by name, and cleared again once
        // the operation ends.
        gameFileDefinition = fileDefinition;

        // Any file left mounted by an earlier operation is unmounted before the new mount.
        if (gameFile != null)
        {
            gameFile.Unmount();
            gameFile = null;
        }

        UserData.Mount(profile, null, gameFileDefinition);

        return true;
    }
    /// <summary>
    /// Mount notifications for other file names are ignored and leave this handler subscribed. The
    /// first matching notification unsubscribes it, whether the mount succeeded or failed.
    /// </summary>
    private void UserData_OnFileMounted_Save(File file, Result result)
    {
        if (file.filename == gameFileDefinition.fileName)
        {
            UserData.OnFileMounted -= UserData_OnFileMounted_Save;

            if (result.IsSuccess())
            {
                gameFile = file;
                gameFile.OnWriteCompleted += UserDataFile_OnWriteCompleted;

                // Serialises the current state's save data under the game key before writing; the
                // write result arrives in UserDataFile_OnWriteCompleted.
                gameFile.Set(GAME_KEY, currentGameState.GetSaveData(), UserData.WriteMode.Serialize);

                gameFile.Write();
            }
            else
            {
                if (OnSaveCompleted != null)
                {
                    OnSaveCompleted(false);
                }
                // On a failed mount the busy flag is cleared here, since no write callback will
                // follow.
                operationInProgress = false;
            }
        }
    }
    /// <summary>
    /// The event fires before cleanup, so operationInProgress is still true inside OnSaveCompleted
    /// handlers, and a save or load started from one of them is refused.
    /// </summary>
    private void UserDataFile_OnWriteCompleted(File file, Result result)
    {
        gameFile.OnWriteCompleted -= UserDataFile_OnWriteCompleted;

        if (OnSaveCompleted != null)
        {
            OnSaveCompleted(result.IsSuccess());
        }

        // Unmounts and drops the file and its definition, then clears the busy flag so the next
        // operation can start.
        gameFile.Unmount();
        gameFile = null;
        gameFileDefinition = null;
        operationInProgress = false;
    }

    public static bool LoadGame(Profile profile, FileDefinition fileDefinition)
    {
        if (me == null)
        {
            me = new TSaveLoadManager();
        }

        return me._LoadGame(profile, fileDefinition);
    }
    /// <summary>
    /// Mirrors _SaveGame step for step; it differs only in the mount handler it subscribes and the
    /// event it raises.
    /// </summary>
    private bool _LoadGame(Profile profile, FileDefinition fileDefinition)
    {
        if (operationInProgress)
        {
            if (OnLoadCompleted != null)
            {
                OnLoadCompleted(false);
            }

            return false;
        }
        operationInProgress = true;

        if (!userDataRegistered)
        {
            userDataRegistered = true;

            TGameState.RegisterUserDataTypes();
        }

        UserData.OnFileMounted += UserData_OnFileMounted_Load;

        gameFileDefinition = fileDefinition;

        if (gameFile != null)
        {
            gameFile.Unmount();
            gameFile = null;
        }

        UserData.Mount(profile, null, gameFileDefinition);

        return true;
    }
    private void UserData_OnFileMounted_Load(File file, Result result)
    {
        if (file.filename == gameFileDefinition.fileName)
        {
            UserData.OnFileMounted -= UserData_OnFileMounted_Load;

            if (result.IsSuccess())
            {
                gameFile = file;
                gameFile.OnReadCompleted += UserDataFile_OnReadCompleted;

                // The read outcome arrives in UserDataFile_OnReadCompleted.
                gameFile.Read();
            }
            else
            {
                if (OnLoadCompleted != null)
                {
                    OnLoadCompleted(false);
                }
                operationInProgress = false;
            }
        }
    }
    /// <summary>
    /// Reports success only when the read worked and the file contains the game key. That data goes
    /// into loadedGameState, and the current state is left untouched.
    /// </summary>
    private void UserDataFile_OnReadCompleted(File file, Result result)
    {
        gameFile.OnReadCompleted -= UserDataFile_OnReadCompleted;

        if (result.IsSuccess())
        {
            if (gameFile.Contains(GAME_KEY))
            {
                GameStateData data = gameFile.Get<GameStateData>(GAME_KEY, default(GameStateData));

                loadedGameState.LoadData(data);

                if (OnLoadCompleted != null)
                {
                    OnLoadCompleted(true);
                }
            }
            else
            {
                if (OnLoadCompleted != null)
                {
                    OnLoadCompleted(false);
                }
            }
        }
        else
        {
            if (OnLoadCompleted != null)
            {
                OnLoadCompleted(false);
            }
        }

        // Cleanup runs on every path, after the event has been raised, just as in the save path.
        gameFile.Unmount();
        gameFile = null;
        gameFileDefinition = null;
        operationInProgress = false;
    }

    /// <summary>
    /// Singleton instance used by every static member.
    /// </summary>
    static TSaveLoadManager me;

    TGameState currentGameState = new TGameState();
    TGameState loadedGameState = new TGameState();

    /// <summary>
    /// Key under which the state is stored; both file definitions below also use it as their file
    /// name.
    /// </summary>
    private const string GAME_KEY = "Game";

    /// <summary>
    /// Definition for the regular save file: the file-not-found, no-space and progress-dialogue
    /// flags are on, softWriteFail is off, and it carries encryption parameters and a console save
    /// icon.
    /// </summary>
    public static readonly FileDefinition GAME_FILE_DEFINITION = new FileDefinition(
        fileName: GAME_KEY,
        showFileNotFound: true,
        showNoHardwareSpace: true,
        showProgressDialogue: true,
        softWriteFail: false,
        encryptionDefinition:
            new FileDefinition.EncryptionDefinition(
                iv: System.Text.Encoding.ASCII.GetBytes("spipfaqk1poxymdf"),
                key: System.Text.Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"),
                salt: System.Text.Encoding.ASCII.GetBytes("ENCRYPTION_SALT_PLACEHOLDER")),
                                  ps4Definition: new FileDefinition.PS4Definition(
            saveIcon: "Media/StreamingAssets/SaveIcon.png",
            saveIconSize: 1572864));

    /// <summary>
    /// Same file name, flags and encryption as GAME_FILE_DEFINITION. Only the console definition
    /// differs, passing positional arguments that add a further string and a final flag.
    /// </summary>
    public static readonly FileDefinition VIRTUAL_GAME_FILE_DEFINITION = new FileDefinition(
        fileName: GAME_KEY,
        showFileNotFound: true,
        showNoHardwareSpace: true,
        showProgressDialogue: true,
        softWriteFail: false,
        encryptionDefinition:
            new FileDefinition.EncryptionDefinition(
                iv: System.Text.Encoding.ASCII.GetBytes("spipfaqk1poxymdf"),
                key: System.Text.Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER"),
                salt: System.Text.Encoding.ASCII.GetBytes("ENCRYPTION_SALT_PLACEHOLDER")),
        ps4Definition: new FileDefinition.PS4Definition(
            null, null, null, null, null, null,
            "Media/StreamingAssets/SaveIcon.png",
            1572864,
            "Game%%",
            true));

    /// <summary>
    /// File mounted for the running operation, or null when none is in progress.
    /// </summary>
    File gameFile;
    FileDefinition gameFileDefinition;

    bool userDataRegistered;
    /// <summary>
    /// Shared by save and load, so a running operation of either kind blocks both.
    /// </summary>
    bool operationInProgress;
}
