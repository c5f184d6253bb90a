using System;
using System.Collections.Generic;

/// <summary>
/// Save file level instancing player controllable world object data.
/// </summary>
[Serializable]
public struct VehicleData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// The type of vehicle identifier. The same as the vehicle prefab asset guid.
    /// </summary>
    public String sourceGuid;
    /// <summary>
    /// The real level vehicle world object identifier. It has to match with StateDataManager.PLAYER_GUID constant value.
    /// </summary>
    public String guid;
    /// <summary>
    /// Vehicle world object active state.
    /// </summary>
    public Boolean active;
    /// <summary>
    /// Position of the transform's parent. X axis value.
    /// </summary>
    public Single posX;
    /// <summary>
    /// Position of the transform's parent. Y axis value.
    /// </summary>
    public Single posY;
    /// <summary>
    /// Position of the transform's parent. Z axis value.
    /// </summary>
    public Single posZ;
    /// <summary>
    /// Rotation of the transform's parent. X axis quaternion value.
    /// </summary>
    public Single qtX;
    /// <summary>
    /// Rotation of the transform's parent. Y axis quaternion value.
    /// </summary>
    public Single qtY;
    /// <summary>
    /// Rotation of the transform's parent. Z axis quaternion value.
    /// </summary>
    public Single qtZ;
    /// <summary>
    /// Rotation of the transform's parent. W axis quaternion value.
    /// </summary>
    public Single qtW;
    /// <summary>
    /// Fuel consumption rates data and reliability.
    /// </summary>
    public FuelConsumptionData fuelConsumption;
    /// <summary>
    /// The vehicle current speed in metres per second.
    /// </summary>
    public Single speed;
    /// <summary>
    /// The vehicle current revolution per minutes.
    /// </summary>
    public Single rpm;
    /// <summary>
    /// The ground vehicle gear class.
    /// </summary>
    public Int32 gear;
    /// <summary>
    /// The current fuel usage.
    /// </summary>
    public Single fuelUsage;
    /// <summary>
    /// Value true if the vehicle is reversing; otherwise, false.
    /// </summary>
    public Boolean reverse;
    /// <summary>
    /// The hand brake input value.
    /// </summary>
    public Single handBrake;
    /// <summary>
    /// The position of the vehicles before it was moved.
    /// </summary>
    public Single prevPosX;
    /// <summary>
    /// The position of the vehicles before it was moved.
    /// </summary>
    public Single prevPosY;
    /// <summary>
    /// The position of the vehicles before it was moved.
    /// </summary>
    public Single prevPosZ;
    /// <summary>
    /// The player game vehicle type object save data.
    /// </summary>
    public GameVehicleData gameVehicleData;
    /// <summary>
    /// The vehicle activation enable state. True if has been activated by assigning a task or by the dispatcher. Not depending the active variable.
    /// </summary>
    public Boolean vehicleActive;
    /// <summary>
    /// The cargo task data.
    /// </summary>
    public List<TaskCargoData> taskCargo;
    /// <summary>
    /// The Artificial Intelligence vehicle save data.
    /// </summary>
    public AIVehicleData aiVehicle;
    /// <summary>
    /// Value true if the vehicle is Artificial Intelligence controlled driver or pilot mode is enabled; otherwise, false when driver or manual pilot is active.
    /// </summary>
    public Boolean ai;
    /// <summary>
    /// Vehicle top speed modifier or factor.
    /// </summary>
    public Single speedFactor;
    /// <summary>
    /// Vehicle fuel consumption modifier or factor.
    /// </summary>
    public Single fuelConsumptionFactor;
    /// <summary>
    /// Vehicle force brake.
    /// </summary>
    public Single brakeFactor;
    /// <summary>
    /// Vehicle broken times probability affecting the times it can move without immoblization.
    /// </summary>
    public Single reliabilityModifier;
    /// <summary>
    /// The broken movement immobilized telling state.
    /// </summary>
    public Boolean immobilized;
    /// <summary>
    /// Indentify when action point is showing on screen or not.
    /// </summary>
    public Boolean actionPointShowing;
    /// <summary>
    /// Player movement skeleton modifier vehicle switching information.
    /// </summary>
    public List<VehicleSwitchData> vehicleSwitch;
    /// <summary>
    /// Skeleton modifier character's visual variation informaton.
    /// </summary>
    public VehicleCharacterData vehicleCharacter;
}
