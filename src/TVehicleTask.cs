/// <summary>
/// Tracks one service job on a vehicle: refuelling, maintenance or an upgrade, plus waiting and
/// flight-task states that only report info. Start is ignored while a job is active; otherwise it
/// sets a duration from vehicle state, random ranges and speed modifiers. Update adds elapsed game
/// time while the assigned engineer's level meets the job's requirement. Once that time exceeds the
/// duration, TaskDone applies the effect to the vehicle and clears the job. LoadData restores the
/// fields, LinkData then resolves the flight task by guid, and GetSaveData writes all of it back.
/// </summary>
public class TVehicleTask {
    public bool m_bActive = false;
    public EVehicleTask m_eTask = EVehicleTask.None;

    public float m_fTime = 0f;     // Time for task progress.
    public float m_fDuration = 0f; // Duration for task progress.
    public System.DateTime m_xLastUpdate;

    public TFlightTask m_xFlightTask = null;

    public string m_sUpgradeName = string.Empty;
    public bool m_bRequirementsValid = true;
    public string m_sRequirementsInfo = string.Empty;

    public string GetInfoString(bool bShort = false) {
        if (!m_bActive) return string.Empty;

        switch (m_eTask) {
            case EVehicleTask.Maintenance:
                return "Maintenance";
            case EVehicleTask.Upgrade:
                return bShort ? "Upgrade " + m_sUpgradeName : "Upgrade";
            case EVehicleTask.Refuel:
                return "Refueling";
            case EVehicleTask.Wait:
                return "Waiting";
            case EVehicleTask.FlightTask:
                return m_xFlightTask.GetInfoString(bShort);
        }
        return string.Empty;
    }

    // Information for the user about requirements to perform the task.
    public string GetRequirementsString() {
        if (!m_bActive) return string.Empty;

        return m_sRequirementsInfo;
    }

    public void Start(TVehicle xVehicle, EVehicleTask eTask, string sUpgradeName = "") {
        if (m_bActive) return;

        m_bActive = true;
        m_eTask = eTask;
        m_fTime = 0;
        m_fDuration = 0;
        // Progress is measured in game time from this moment.
        m_xLastUpdate = MainGame.me.Game.Time;

        m_bRequirementsValid = true;
        m_sUpgradeName = sUpgradeName;

        // speed-up:
        // - (a) engineer-level
        // - (b) service level
        // - (c) gas-station level
        float speedA = 1;
        // Each speed factor multiplies the duration, so a value below 1 shortens the job.
        float speedB = Service.GetUpgradeModifier(xVehicle.m_xParkingSpace);
        float speedC = GasStation.GetUpgradeModifier(xVehicle.m_xParkingSpace);

        // speed-up increasing with level, up to 50% at level 5

        if (xVehicle.m_xPersonnelService != null) speedA = eMath.Blend(xVehicle.m_xPersonnelService.m_xEngineer.m_iLevel, 0, 5, 1, 0.5f);

        // Wait and FlightTask get no duration here, so Update finishes them on the first step with
        // positive elapsed time while a personnel service is assigned.
        switch (m_eTask) {
            case EVehicleTask.Refuel:
                m_sRequirementsInfo = LocalizationManager.L("EngineerX", "1");
                // Refuel takes 30 to 44 seconds plus 2 per missing fuel unit scaled by speedA, all
                // scaled by speedC; e.g. 10 missing units at speed 1 give 50 to 64 seconds.
                m_fDuration = (UnityEngine.Random.Range(30, 45) + ((xVehicle.m_xVehicle.FuelCapacity - xVehicle.m_fFuel) * 2.0f * speedA)) * speedC;
                break;
            case EVehicleTask.Maintenance:
                m_sRequirementsInfo = LocalizationManager.L("EngineerX", xVehicle.m_xVehicle.Requirements.MaintenanceEngineer.ToString());
                // The value is in minutes until the final × 60; a fully worn vehicle
                // (m_fMaintenance 0) adds 2880 × 0.5 to 1.6, e.g. (30 + 2880) × 60 = 174600
                // seconds at speed 1.
                m_fDuration = (UnityEngine.Random.Range(30, 45) + ((1.0f - xVehicle.m_fMaintenance) * 48.0f * 60.0f * UnityEngine.Random.Range(0.5f, 1.6f))) * speedA * speedB * 60.0f;
                break;
            case EVehicleTask.Upgrade:
                TVehicleUpgrade xUpgrade = xVehicle.FindUpgrade(sUpgradeName);
                if (xUpgrade != null) {
                    // m_fUpgradeTime counts in hours, scaled by a random 0.5 to 2; e.g. 2 hours at
                    // factor 1 give 7200 seconds, and an unknown upgrade name leaves the duration
                    // at 0.
                    m_fDuration = (xUpgrade.m_fUpgradeTime * UnityEngine.Random.Range(0.5f, 2f)) * speedA * speedB * 3600.0f;
                    m_sRequirementsInfo = LocalizationManager.L("EngineerX", xUpgrade.m_xUpgrade.Levels[xUpgrade.m_iLevel].EngineerLevel.ToString());
                }
                break;
        }
    }

    public void TaskDone(TVehicle xVehicle) {
        if (!m_bActive) return;

        // Only these three kinds have an effect; the rest are just cleared.
        switch (m_eTask) {
            case EVehicleTask.Maintenance:
                xVehicle.Maintenance();
                break;
            case EVehicleTask.Refuel:
                xVehicle.Refuel();
                break;
            case EVehicleTask.Upgrade:
                xVehicle.ApplyUpgrade(m_sUpgradeName);
                break;
        }

        m_bActive = false;
        m_eTask = EVehicleTask.None;
        m_sUpgradeName = string.Empty;
    }

    public void CancelTask(TVehicle xVehicle) {
        // Unlike TaskDone, this ends the service without applying the job's effect, and it runs
        // even when no job is active.
        xVehicle.ServiceDone();

        m_bActive = false;
        m_eTask = EVehicleTask.None;
        m_sUpgradeName = string.Empty;
    }

    public void Update(TVehicle xVehicle, float fDt) {
        if (!m_bActive) return;

        // Without a personnel service no time accumulates, and m_xLastUpdate is moved forward so
        // the idle span is not credited later.
        if (xVehicle.m_xPersonnelService == null) {
            m_bRequirementsValid = true; // none required -> player handles it
            m_xLastUpdate = MainGame.me.Game.Time;
            return; 
        }

        switch (m_eTask) {
            case EVehicleTask.Refuel:
                m_bRequirementsValid = xVehicle.m_xPersonnelService.m_xEngineer.m_iLevel >= 1;
                break;
            case EVehicleTask.Maintenance:
                m_bRequirementsValid = xVehicle.m_xPersonnelService.m_xEngineer.m_iLevel >= xVehicle.m_xVehicle.Requirements.MaintenanceEngineer;
                break;
            case EVehicleTask.Upgrade:
                // An upgrade that can no longer be found blocks progress.
                m_bRequirementsValid = false;
                TVehicleUpgrade xUpgrade = xVehicle.FindUpgrade(m_sUpgradeName);
                if (xUpgrade != null) {
                    m_bRequirementsValid = xVehicle.m_xPersonnelService.m_xEngineer.m_iLevel >= xUpgrade.m_xUpgrade.Levels[xUpgrade.m_iLevel].EngineerLevel;
                }
                break;
        }

        // requirements not met
        if (m_bRequirementsValid == false) return;

        // m_xLastUpdate is not advanced while requirements fail, so the first step after they are
        // met again credits the whole blocked span at once.
        float fElapsedTime = (float)(MainGame.me.Game.Time - m_xLastUpdate).TotalSeconds;
        m_xLastUpdate = MainGame.me.Game.Time;
        m_fTime += fElapsedTime;
        // TaskDone runs only once the accumulated time passes the duration, and it deactivates the
        // job.
        if (m_fTime > m_fDuration) {
            m_fTime = m_fDuration;
            this.TaskDone(xVehicle);
        }
    }

    public float Progress() {
        if (!m_bActive) return 0f;
        // Durations under 0.1 s report no progress, which also avoids dividing by zero.
        if (m_fDuration < 0.1f) return 0f;

        return UnityEngine.Mathf.Clamp(m_fTime / m_fDuration, 0f, 1f);
    }

    // data
    public void LoadData(VehicleTaskData vehicleTaskData) {
        m_bActive = vehicleTaskData.active;
        // Unknown task names fall back to None.
        m_eTask = TSaveLoadManager.GetEnum<EVehicleTask>(vehicleTaskData.task, EVehicleTask.None);
        m_fTime = vehicleTaskData.time;
        m_fDuration = vehicleTaskData.duration;
        m_xLastUpdate = vehicleTaskData.lastUpdate;
        m_sUpgradeName = vehicleTaskData.upgradeName;
        m_bRequirementsValid = vehicleTaskData.requirementsValid;
        m_sRequirementsInfo = vehicleTaskData.requirementsInfo;
    }

    // Link data or use lookup table to find objects
    public void LinkData(TGameState gameState, VehicleTaskData vehicleTaskData) {
        // Runs as a separate step after loading, so the flight task can be found by the guid that
        // GetSaveData stores.
        m_xFlightTask = gameState.GetItemForGuid<TFlightTask>(vehicleTaskData.flightTaskGuid, null);
    }

    public VehicleTaskData GetSaveData() {
        var vehicleTaskData = new VehicleTaskData();

        vehicleTaskData.version = 0;     // current version
        vehicleTaskData.active = m_bActive;
        vehicleTaskData.task = m_eTask.ToString();
        vehicleTaskData.time = m_fTime;
        vehicleTaskData.duration = m_fDuration;
        vehicleTaskData.lastUpdate = m_xLastUpdate;
        vehicleTaskData.upgradeName = m_sUpgradeName;
        vehicleTaskData.requirementsValid = m_bRequirementsValid;
        vehicleTaskData.requirementsInfo = m_sRequirementsInfo;

        if (m_xFlightTask != null) {
            // Without a flight task, the guid field keeps its default.
            vehicleTaskData.flightTaskGuid = m_xFlightTask.m_xLinkId.m_sId;
        }
        return vehicleTaskData;
    }
}
