using System;

/// <summary>
/// Save file skybridge moveable gate data.
/// </summary>
[Serializable]
public struct SkyBridgeData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// The source type identifier.
    /// </summary>
    public String sourceGuid;
    /// <summary>
    /// The type skybridge data identifier. It has to match with StateDataManager.GATE_GUID constant value.
    /// </summary>
    public String guid;
    /// <summary>
    /// Value true if the skybridge is set active; otherwise, false.
    /// </summary>
    public Boolean active;
    /// <summary>
    /// Position of the skybridge. X axis value.
    /// </summary>
    public Single posX;
    /// <summary>
    /// Position of the skybridge. Y axis value.
    /// </summary>
    public Single posY;
    /// <summary>
    /// Position of the skybridge. Z axis value.
    /// </summary>
    public Single posZ;
    /// <summary>
    /// Rotation of the skybridege. X axis quaternion value.
    /// </summary>
    public Single qtX;
    /// <summary>
    /// Rotation of the skybridege. Y axis quaternion value.
    /// </summary>
    public Single qtY;
    /// <summary>
    /// Rotation of the skybridge. Z axis quaternion value.
    /// </summary>
    public Single qtZ;
    /// <summary>
    /// Rotation of the skybridge. W axis quaternion value.
    /// </summary>
    public Single qtW;
    /// <summary>
    /// The skybridge top speed modifier.
    /// </summary>
    public Single topSpeed;
    /// <summary>
    /// The skybridge acceleration modifier.
    /// </summary>
    public Single acceleration;
    /// <summary>
    /// The skybridge steering speed modifier.
    /// </summary>
    public Single steeringSpeed;
    /// <summary>
    /// The skybridge control rotation speed modifier.
    /// </summary>
    public Single controlRotationSpeed;
    /// <summary>
    /// Value true if the skybridge movement is active; otherwise, false.
    /// </summary>
    public Boolean skyBridgeActive;
    /// <summary>
    /// The save data of the player game gate
    /// </summary>
    public GameSkyBridgeData gameSkyBridge;
    /// <summary>
    /// The similar type gate identifier.
    /// </summary>
    public String gateGuid;
    /// <summary>
    /// Value true if the skybridge movement is immobilized; otherwise, false.
    /// </summary>
    public Boolean immobilized;
    /// <summary>
    /// Joint 1 position. X axis value.
    /// </summary>
    public Single joint1PosX;
    /// <summary>
    /// Joint 1 position. Y axis value.
    /// </summary>
    public Single joint1PosY;
    /// <summary>
    /// Joint 1 position. Z axis value.
    /// </summary>
    public Single joint1PosZ;
    /// <summary>
    /// Joint 1 rotation. X axis quaternion value.
    /// </summary>
    public Single joint1QtX;
    /// <summary>
    /// Joint 1 rotation. Y axis quaternion value.
    /// </summary>
    public Single joint1QtY;
    /// <summary>
    /// Joint 1 rotation. Z axis quaternion value.
    /// </summary>
    public Single joint1QtZ;
    /// <summary>
    /// Joint 1 rotation. W quaternion value.
    /// </summary>
    public Single joint1QtW;
    /// <summary>
    /// Skybridge mesh position. X axis value.
    /// </summary>
    public Single bridgePosX;
    /// <summary>
    /// Skybridge mesh position. Y axis value.
    /// </summary>
    public Single bridgePosY;
    /// <summary>
    /// Skybridge mesh position. Z axis value.
    /// </summary>
    public Single bridgePosZ;
    /// <summary>
    /// Skybridge mesh rotation. X axis quaternion value.
    /// </summary>
    public Single bridgeQtX;
    /// <summary>
    /// Skybridge mesh rotation. Y axis quaternion value.
    /// </summary>
    public Single bridgeQtY;
    /// <summary>
    /// Skybridge mesh rotation. Z axis quaternion value.
    /// </summary>
    public Single bridgeQtZ;
    /// <summary>
    /// Skybridge mesh rotation. W axis quaternion value.
    /// </summary>
    public Single bridgeQtW;
    /// <summary>
    /// Skybridge mesh drive position. X axis value.
    /// </summary>
    public Single drivePosX;
    /// <summary>
    /// Skybridge mesh drive position. Y axis value.
    /// </summary>
    public Single drivePosY;
    /// <summary>
    /// Skybridge mesh drive position. Z axis value.
    /// </summary>
    public Single drivePosZ;
    /// <summary>
    /// Skybridge mesh drive rotation. X axis quaternion value.
    /// </summary>
    public Single driveQtX;
    /// <summary>
    /// Skybridge mesh drive rotation. Y axis quaternion value.
    /// </summary>
    public Single driveQtY;
    /// <summary>
    /// Skybridge mesh drive rotation. Z axis quaternion value.
    /// </summary>
    public Single driveQtZ;
    /// <summary>
    /// Skybridge mesh drive rotation. W axis quaternion value.
    /// </summary>
    public Single driveQtW;
}
