/*
 * Keeps a persistent singleton that tracks level, day, money, per-day flight and task counts, and
 * which task types the player has completed in person. It unlocks achievements as those values
 * cross thresholds. Load binds a profile and file, reads the per-task-type flags from the file,
 * then loads achievements and raises OnInitialized once they report back. Game code calls the
 * static setters and event methods during play. CompleteTask also queues each new flag into the
 * file, and Save writes the file when saving is allowed.
 */
using UnityEngine;
using Ralleno.Framework20;
using static Ralleno.Framework20.UserData;
using static Ralleno.Framework20.Profiles;
using System;
using System.Globalization;

public class Statistics : MonoBehaviour
{
    /// <summary>
    /// Each task type gets its own key; for example, ETaskType Other becomes
    /// StatisticVehicleUsedOther. InvariantCulture keeps the key format the same across locales.
    /// </summary>
    private const string STATISTIC_VEHICLE_USED_KEY_FORMAT = "StatisticVehicleUsed{0}";
    

    [SerializeField, HideInInspector]
    private int level = 0;

    [SerializeField, HideInInspector]
    private int day = 0;

    [SerializeField, HideInInspector]
    private double money = 0;

    [SerializeField, HideInInspector]
    private int dayFlightCount = 0;
    [SerializeField, HideInInspector]
    private int dayFlightCompleteCount = 0;
    [SerializeField, HideInInspector]
    private int dayTaskCount = 0;
    [SerializeField, HideInInspector]
    private int dayPlayerTasksCompleted = 0;
    [SerializeField, HideInInspector]
    private int dayAITasksCompleted = 0;

    [SerializeField, HideInInspector]
    private System.Collections.Generic.List<string> achievementDataNames = new System.Collections.Generic.List<string>();

    [SerializeField, HideInInspector]
    private System.Collections.Generic.List<AchievementData> achievementData = new System.Collections.Generic.List<AchievementData>();

    /// <summary>
    /// Parallel to vehicleUsed: the flag at index i belongs to the name at index i. vehicleUsed may
    /// be shorter, and missing entries count as false.
    /// </summary>
    [SerializeField, HideInInspector]
    private System.Collections.Generic.List<string> vehicleUsedNames = new System.Collections.Generic.List<string>();

    [SerializeField, HideInInspector]
    private System.Collections.Generic.List<bool> vehicleUsed = new System.Collections.Generic.List<bool>();

    private Profile profile;
    private File file;

    /// <summary>
    /// Static backing delegate for OnInitialized, so subscribers can attach before any instance
    /// exists.
    /// </summary>
    private static Action<Profile, bool> OnInitializedEvent;
    public static event Action<Profile, bool> OnInitialized
    {
        add
        {
            OnInitializedEvent += value;
        }
        remove
        {
            OnInitializedEvent -= value;
        }
    }

    /// <summary>
    /// When false, Save does nothing, but CompleteTask still queues values into the file.
    /// </summary>
    private bool canSave = true;
    private static Statistics instance = null;
    public static Statistics Instance
    {
        get
        {
            // Resolves the instance lazily: an existing Statistics in the scene, otherwise a new
            // GameObject named Statistics.
            if (instance == null)
            {
                instance = FindObjectOfType<Statistics>();
                if (instance == null)
                {
                    GameObject go = new GameObject("Statistics");
                    instance = go.AddComponent<Statistics>();
                }
            }

            return instance;
        }
    }

    public static void Load(Profile profile, File file)
    {
        Instance.profile = profile;
        Instance.file = file;
        Instance.LoadStatistics();
        
        // The handler is attached before the achievement load starts so a result raised during the
        // call is not missed. It detaches itself on the first callback.
        Achievements.OnAchievementsLoaded += AchievementManager_OnAchievementsLoaded;
        Achievements.SetAchievementsFile(profile, file);
        Achievements.LoadAchievements(profile, Instance.achievementData);
    }

    public static void SetCanSave(bool canSave)
    {
        Instance.canSave = canSave;
    }

    public static void SetLevel(int level, bool allowAchievement = true)
    {
        Instance.level = level;

        if (allowAchievement)
        {
            // Thresholds are checked independently, so level 12 unlocks both Level5 and Level10 in
            // one call. With allowAchievement false, the value is only stored.
            if (level >= 5)
            {
                AchievementUtils.Unlock(Achievement.Level5, Instance.profile);
            }
            if (level >= 10)
            {
                AchievementUtils.Unlock(Achievement.Level10, Instance.profile);
            }
        }
    }

    public static void SetDay(int day, bool allowAchievement = true)
    {
        Instance.day = day;

        if (allowAchievement)
        {
            if (day >= 1)
            {
                AchievementUtils.Unlock(Achievement.FirstDay, Instance.profile);
            }
        }
    }

    public static void SetMoney(double money, bool allowAchievement = true)
    {
        Instance.money = money;

        if (allowAchievement)
        {
            // For example, 300000 unlocks MoneyEarned only; 500000 or more also unlocks
            // MoneyEarnedMax.
            if (money >= 200000)
            {
                AchievementUtils.Unlock(Achievement.MoneyEarned, Instance.profile);
            }
            if (money >= 500000)
            {
                AchievementUtils.Unlock(Achievement.MoneyEarnedMax, Instance.profile);
            }
        }
    }

    public static void SetDayFlightCount(int dayFlightCount, int dayTaskCount)
    {
        Instance.dayFlightCount = dayFlightCount;
        // Starts a new day: stores the day's totals and zeroes every completion counter that the
        // day-based achievements compare against.
        Instance.dayFlightCompleteCount = 0;
        Instance.dayTaskCount = dayTaskCount;
        Instance.dayPlayerTasksCompleted = 0;
        Instance.dayAITasksCompleted = 0;
    }

    public static void CompleteTask(ETaskType taskType, bool usedAI, bool rentedVehicle)
    {
        if (usedAI == false)
        {
            // Only tasks done by the player count toward the Driver achievement. The flag is
            // stored in memory and also queued into the file under the task type key.
            Instance.SetVehicleUsed(taskType.ToString(), true);

            if (Instance.file != null)
            {
                Instance.file.Set(string.Format(CultureInfo.InvariantCulture, STATISTIC_VEHICLE_USED_KEY_FORMAT, taskType.ToString()), true, WriteMode.Queued);
            }

            Instance.dayPlayerTasksCompleted++;
        }

        if (usedAI == true)
        {
            Instance.dayAITasksCompleted++;
            AchievementUtils.Unlock(Achievement.HiredWorker, Instance.profile);
        }

        // Every completed task unlocks either RentedVehicle or BoughtVehicle, whether or not AI
        // did it.
        if (rentedVehicle == true)
        {
            AchievementUtils.Unlock(Achievement.RentedVehicle, Instance.profile);
        }
        else
        {
            AchievementUtils.Unlock(Achievement.BoughtVehicle, Instance.profile);
        }

        Array values = Enum.GetValues(typeof(ETaskType));
        int vehiclesUsed = 0;
        int totalVehicles = 0;
        foreach (var value in values)
        {
            ETaskType taskTypeValue = (ETaskType)value;
            string taskTypeString = taskTypeValue.ToString();

            // Other and SkyBridge are left out of the total, so Driver needs every remaining task
            // type to have been done by the player at least once.
            if (taskTypeValue == ETaskType.Other || taskTypeValue == ETaskType.SkyBridge)
            {
                continue;
            }

            totalVehicles++;

            if (Instance.GetVehicleUsed(taskTypeString))
            {
                vehiclesUsed++;
            }
        }

        if (vehiclesUsed == totalVehicles)
        {
            AchievementUtils.Unlock(Achievement.Driver, Instance.profile);
        }

        // A day with zero tasks can unlock neither achievement. The checks use equality, so they
        // fire when a counter reaches the day's total; for example, with dayTaskCount 4 the fourth
        // player completion unlocks Micromanager.
        if (Instance.dayTaskCount > 0)
        {
            if (Instance.dayTaskCount == Instance.dayPlayerTasksCompleted)
            {
                AchievementUtils.Unlock(Achievement.Micromanager, Instance.profile);
            }
            if (Instance.dayTaskCount == Instance.dayAITasksCompleted)
            {
                AchievementUtils.Unlock(Achievement.HandsOff, Instance.profile);
            }
        }
	}

    public static void CompleteFlight()
    {
        Instance.dayFlightCompleteCount++;

        // MaxFlights needs the day to have at least 12 flights and all of them completed: 12 of 12
        // qualifies, 11 of 11 does not.
        if (Instance.dayFlightCount == Instance.dayFlightCompleteCount)
        {
            if (Instance.dayFlightCount >= 12)
            {
                AchievementUtils.Unlock(Achievement.MaxFlights, Instance.profile);
            }
        }
    }

    public static void UpgradePersonnel(TPersonnel personnel)
    {
        // The player's own personnel record never counts, and all three skill levels must be at
        // least 5.
        if (personnel != PersonnelManager.me.m_xPlayer && personnel.m_xDriver.m_iLevel >= 5 && personnel.m_xTruckDriver.m_iLevel >= 5 && personnel.m_xEngineer.m_iLevel >= 5)
        {
            AchievementUtils.Unlock(Achievement.PersonnelUpgrade, Instance.profile);
        }
    }

    public static void UpgradeVehicle(TVehicle vehicle)
    {
        if (vehicle.m_bOwned && !vehicle.m_bRented && vehicle.m_axUpgrade.Count > 0)
        {
            bool anyUpgradeAvailable = false;
            // The loop stops at the first upgrade below its max level. The achievement needs every
            // upgrade of an owned, non-rented vehicle at its maximum.
            for (int upgradeIndex = 0; upgradeIndex < vehicle.m_axUpgrade.Count; ++upgradeIndex)
            {
                TVehicleUpgrade upgrade = vehicle.m_axUpgrade[upgradeIndex];
                if (upgrade.m_iLevel < upgrade.m_iMaxLevel)
                {
                    anyUpgradeAvailable = true;
                    break;
                }
            }

            if (anyUpgradeAvailable == false)
            {
                AchievementUtils.Unlock(Achievement.VehicleUpgrade, Instance.profile);
            }
        }
    }

    public static void Save()
    {
        if (Instance.canSave && Instance.file != null)
        {
            Instance.file.Write();
        }
    }

    protected void Awake()
    {
        // The first instance wins and survives scene loads; any later one destroys its whole
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    private void LoadStatistics()
    {
        // Without a file, nothing is read and the lists keep their serialized contents. Each task
        // type, including Other and SkyBridge, is read with false as the fallback value.
        if (file != null)
        {
            Array values = Enum.GetValues(typeof(ETaskType));
            foreach (var value in values)
            {
                string taskTypeString = ((ETaskType)value).ToString();

                SetVehicleUsed(taskTypeString, file.Get(string.Format(CultureInfo.InvariantCulture, STATISTIC_VEHICLE_USED_KEY_FORMAT, taskTypeString), false));
            }
        }
    }

    private static void AchievementManager_OnAchievementsLoaded(Profile profile, bool success)
    {
        Achievements.OnAchievementsLoaded -= AchievementManager_OnAchievementsLoaded;

        if (OnInitializedEvent != null)
        {
            OnInitializedEvent(profile, success);
        }
    }

    private bool GetVehicleUsed(string taskType)
    {
        // Unknown names, and names whose index lies past the flag list, read as false.
        int index = vehicleUsedNames.FindIndex(match => match == taskType);
        if (index >= 0 && index < vehicleUsed.Count)
        {
            return vehicleUsed[index];
        }

        return false;
    }

    private void SetVehicleUsed(string taskType, bool used)
    {
        // For example, with names [A, B] and flags [true], setting B to true pads the flags to
        // [true, false] and then writes [true, true]. A new name is appended and padded the same
        // way, so the two lists stay aligned.
        int index = vehicleUsedNames.FindIndex(match => match == taskType);
        if (index >= 0)
        {
            if (index < vehicleUsed.Count)
            {
                vehicleUsed[index] = used;
            }
            else
            {
                while (index >= vehicleUsed.Count)
                {
                    vehicleUsed.Add(false);
                }
                vehicleUsed[index] = used;
            }
        }
        else
        {
            vehicleUsedNames.Add(taskType);
            index = vehicleUsedNames.Count - 1;

            while (index >= vehicleUsed.Count)
            {
                vehicleUsed.Add(false);
            }
            vehicleUsed[index] = used;
        }
    }
}
