/*
 * Sets up the gameplay scene and, in cheat builds only, handles debug hotkeys. Start initialises
 * input and stores the instance in the static field me. If the game was entered from the menu, it
 * switches the menu camera off; otherwise it loads the global scene parts itself. Update returns
 * at once outside cheat builds. In cheat builds it checks F3 for screenshots and then runs
 * DebugInput, whose Left Alt combinations change game state directly through the game's static
 * manager instances.
 */
using Ralleno.Build;

public class Main : UnityEngine.MonoBehaviour {
    /// <summary>
    /// Static handle to the scene instance; it is assigned in Start, so it is null until Start has
    /// run.
    /// </summary>
    public static Main me; // Main script access.

    // Main cameras.
    public UnityEngine.Camera GameCamera;
    public FormAdministration Administration;

    /// <summary>
    /// Switched on and made the active camera by the Alt+N debug key, after any driven vehicle is
    /// stopped.
    /// </summary>
    public CameraSpot FreeCamera;

    public UnityEngine.GameObject ParkingSpotMarker;

    /// <summary>
    /// HUD and Forms are toggled together by F2, and each is checked for null, so either may be
    /// left unassigned.
    /// </summary>
    public UnityEngine.Transform HUD;
    public UnityEngine.Transform Forms;

    /// <summary>
    /// Started by the Alt+S debug key.
    /// </summary>
    public SkyBridge testSkyBridge;

    // Start is called before the first frame update
    void Start() {
        TInput.Start();

        // Store reference.
        me = this;

        // A live menu instance means the scene was entered through the menu, so only its camera is
        // switched off and the global scene is not loaded a second time.
        if(MainGameMenu.me != null)
        {
            MainGameMenu.me.DeactivateMenuCamera();
        }
        else // we started the game directly (not via menu)
        {
            // load global scene parts
            MainGameMenu.LoadGlobalScene();
        }
    }

    // Update is called once per frame
    void Update() {
        // Outside cheat builds, screenshots and every debug key below are skipped.
        if (!Utilities.isCheatBuild) {
            return;
        }

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F3)) {
            // Uses the first index from 0 to 999 without an existing file; e.g. with shots 0 and 1
            // on disk the new one gets index 2, and if all 1000 exist nothing is captured.
            for (int i = 0; i < 1000; i++) {
                string sPath = "AirportSimulator." + i + ".png";
                if (!System.IO.File.Exists(sPath)) {
                    // The second argument is the supersize factor, so the image is saved at twice
                    // the screen resolution.
                    UnityEngine.ScreenCapture.CaptureScreenshot(sPath, 2);
                    break;
                }
            }
        }

        DebugInput();
    }

    void DebugInput() {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F4)) {
            DebugInfo.Toggle();
        }

        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F2)) {
            if (HUD != null) HUD.gameObject.SetActive(!HUD.gameObject.activeSelf);
            if (Forms != null) Forms.gameObject.SetActive(!Forms.gameObject.activeSelf);
        }

        // Every shortcut below needs Left Alt held while the letter key goes down in this frame.
        if (UnityEngine.Input.GetKey(UnityEngine.KeyCode.LeftAlt))
        {
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.O)) {
                // The grant scales with the player's level, e.g. 500 × 4 = 2000 XP at level 4.
                MainGame.me.Game.AddXP(500 * MainGame.me.Game.Level);
                FormManager.me.formWarning.Show(string.Empty, LocalizationManager.L("Test XP added."), EWarningType.Info);

                // Each staff member gains half of the XP value that GetLevelXP returns for their
                // current level.
                foreach (var persona in PersonnelManager.me.m_axPersonnel) {
                    persona.AddXP(TPersonnel.GetLevelXP(persona.m_iLevel) / 2);
                }

            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.P)) {
                MainGame.me.Game.Earn(500000);
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.N)) {
                if (Vehicle.m_xActiveVehicle != null) {
                    Vehicle.m_xActiveVehicle.StopVehicle();
                }
                FreeCamera.gameObject.SetActive(true);
                MainGame.me.ActivateCamera(FreeCamera);
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.T)) {
                if (Vehicle.m_xActiveVehicle != null) {
                    // Vehicles without an AI component are left untouched; the others are stopped
                    // and sent to a fixed world position with default road navigation settings.
                    AIVehicle xAI = Vehicle.m_xActiveVehicle.m_xAIVehicle;
                    if (xAI != null) {
                        Vehicle.m_xActiveVehicle.StopVehicle();
                        xAI.NavigateTo(new UnityEngine.Vector3(260.8f, 0, 237), new TRoadNavigationSettings());
                    }
                }
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.A)) {
                if (Vehicle.m_xActiveVehicle != null) {
                    Vehicle.m_xActiveVehicle.CargoShowAll(ETaskCargoType.Main);
                }
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Z)) {
                if (Vehicle.m_xActiveVehicle != null) {
                    Vehicle.m_xActiveVehicle.CargoHideAll(ETaskCargoType.Main);
                }
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Y)) {
                FlightManager.me.CreateFlight(EPlaneSize.Medium, EFlightType.Passengers);
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.X)) {
                if (Vehicle.m_xActiveVehicle != null) {
                    // Teleports the driven vehicle to the marker of its flight task's active area,
                    // but only when it has a flight task.
                    if (Vehicle.m_xActiveVehicle.m_xGameVehicle.m_xTask.m_xFlightTask != null) {
                        ActionArea xArea = Vehicle.m_xActiveVehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveArea();
                        Vehicle.m_xActiveVehicle.SetPosition(xArea.m_xMarker.transform, new UnityEngine.Vector3(0, 0, 0));
                    }
                }
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.C)) {


                // Walks every flight, each of its flight tasks and their subtasks, touching only
                // subtasks that are performing and whose area is time-based.
                foreach (var flight in FlightManager.me.m_axFlight) {
                    foreach (var flightTask in flight.m_axTask) {
                        foreach (var task in flightTask.m_axTask) {
                            if (task.m_eStatus != ETaskStatus.PerformingTask) continue;
                            if (task.m_xArea.m_xSourceArea.WorkType != EAreaWorkType.TimeBased) continue;
                            // Setting time to duration finishes every running time-based task on
                            // its next step.
                            task.m_fTaskTime = task.m_fTaskDuration;
                        }
                    }
                }
            }

            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.S)) {
                testSkyBridge.StartSkyBridge();
            }
        }
    }
}
