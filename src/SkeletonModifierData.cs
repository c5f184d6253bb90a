using System;
using System.Runtime.Serialization;

/// <summary>
/// Save file player skeleton modifier data.
/// </summary>
[Serializable, DataContract]
public struct SkeletonModifierData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    [DataMember]
    public Int32 version;
    /// <summary>
    /// Skeleton modifier position. X axis value.
    /// </summary>
    [DataMember]
    public Single posX;
    /// <summary>
    /// Skeleton modifier position. Y axis value.
    /// </summary>
    [DataMember]
    public Single posY;
    /// <summary>
    /// Skeleton modifier position. Z axis value.
    /// </summary>
    [DataMember]
    public Single posZ;
    /// <summary>
    /// Skeleton modifier rotation. X axis quaternion value.
    /// </summary>
    [DataMember]
    public Single qtX;
    /// <summary>
    /// Skeleton modifier rotation. Y axis quaternion value.
    /// </summary>
    [DataMember]
    public Single qtY;
    /// <summary>
    /// Skeleton modifier rotation. Z axis quaternion value.
    /// </summary>
    [DataMember]
    public Single qtZ;
    /// <summary>
    /// Skeleton modifier rotation. W axis quaternion value.
    /// </summary>
    [DataMember]
    public Single qtW;
    /// <summary>
    /// Skeleton modifier value.
    /// </summary>
    [DataMember]
    public Single value;
    /// <summary>
    /// Modofier transform position. X axis value.
    /// </summary>
    [DataMember]
    public Single positionX;
    /// <summary>
    /// Modofier transform position. Y axis value.
    /// </summary>
    [DataMember]
    public Single positionY;
    /// <summary>
    /// Modofier transform position. Z axis value.
    /// </summary>
    [DataMember]
    public Single positionZ;
    /// <summary>
    /// Value true if the modofier has changed its transform properties; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean changed;
    /// <summary>
    /// Value true when an external tool is moving the modifier back to the neutral position; otherwise, false when moving inside the vehicle.
    /// </summary>
    [DataMember]
    public Boolean movingIntoNeutral;
    /// <summary>
    /// Value true if the AI controll is active; otherwise, false.
    /// </summary>
    [DataMember]
    public Boolean aiControl;
    /// <summary>
    /// Artificial Intelligence driver skeleton modifier value.
    /// </summary>
    [DataMember]
    public Single aiValue;
    /// <summary>
    /// The UI select button press state.
    /// </summary>
    [DataMember]
    public Boolean uiPressed;
    /// <summary>
    /// The state of the UI select button being held.
    /// </summary>
    [DataMember]
    public Boolean uiDown;
}
