using System;
using System.Collections.Generic;

/// <summary>
/// Save file ground crew aerodrome plane data.
/// </summary>
[Serializable]
public struct PlaneData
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
    /// The type plane data identifier. It has to match with StateDataManager.PLANE_GUID constant value.
    /// </summary>
    public String guid;
    /// <summary>
    /// Value true if the plane is set active; otherwise, false.
    /// </summary>
    public Boolean active;
    /// <summary>
    /// Position of the plane. X axis value.
    /// </summary>
    public Single posX;
    /// <summary>
    /// Position of the plane. Y axis value.
    /// </summary>
    public Single posY;
    /// <summary>
    /// Position of the plane. Z axis value.
    /// </summary>
    public Single posZ;
    /// <summary>
    /// Rotation of the plane. X axis quaternion value.
    /// </summary>
    public Single qtX;
    /// <summary>
    /// Rotation of the plane. Y axis quaternion value.
    /// </summary>
    public Single qtY;
    /// <summary>
    /// Rotation of the plane. Z axis quaternion value.
    /// </summary>
    public Single qtZ;
    /// <summary>
    /// Rotation of the plane. W quaternion value.
    /// </summary>
    public Single qtW;
    /// <summary>
    /// Value true if the plane's animator is available; otherwise, false.
    /// </summary>
    public Boolean animatorAvailable;
    /// <summary>
    /// The plane's animator parameter names.
    /// </summary>
    public List<String> animatorParameterNames;
    /// <summary>
    /// The plane's animator parameter values.
    /// </summary>
    public List<Boolean> animatorParameterValues;
    /// <summary>
    /// The current state of the animator hash.
    /// </summary>
    public Int32 animatorStateNameHash;
    /// <summary>
    /// The normalized time of the animation.
    /// </summary>
    public Single animatorNormalizedTime;
    /// <summary>
    /// The plane's animation start time.
    /// </summary>
    public DateTime animationStartTime;
    /// <summary>
    /// The plane's animation name.
    /// </summary>
    public String planeAnimation;
    /// <summary>
    /// The animation start base position of the plane. X axis value.
    /// </summary>
    public Single animationBasePositionX; 
    /// <summary>
    /// The animation start base position of the plane. Y axis value.
    /// </summary>
    public Single animationBasePositionY;
    /// <summary>
    /// The animation start base position of the plane. Z axis value.
    /// </summary>
    public Single animationBasePositionZ;
    /// <summary>
    /// The animation start base rotation of the plane. X axis quaternion value.
    /// </summary>
    public Single animationBaseRotationX;
    /// <summary>
    /// The animation start base rotation of the plane. Y axis quaternion value.
    /// </summary>
    public Single animationBaseRotationY;
    /// <summary>
    /// The animation start base rotation of the plane. Z axis quaternion value.
    /// </summary>
    public Single animationBaseRotationZ;
    /// <summary>
    /// The animation start base rotation of the plane. W axis quaternion value.
    /// </summary>
    public Single animationBaseRotationW;
    /// <summary>
    /// Value true if the plane's renderers are enabled; otherwise, false.
    /// </summary>
    public Boolean renderersEnabled;
    /// <summary>
    /// The identifier of the attached vehicle.
    /// </summary>
    public String attachedVehicleGuid;
    /// <summary>
    /// The AI vehicle data.
    /// </summary>
    public AIVehicleData aiVehicle;
    /// <summary>
    /// Current flight takeoff or landing flight identifier.
    /// </summary>
    public String currentFlightGuid;
}
