using System;

/// <summary>
/// A reference to a real level object.
/// </summary>
[Serializable]
public struct TaskCargoData
{
    /// <summary>
    /// Data structure version. To manage the data format changes.
    /// </summary>
    public Int32 version;
    /// <summary>
    /// The type of transformable object identifier. The same as the prefab asset guid.
    /// </summary>
    public String sourceGuid;
    /// <summary>
    /// The real level object identifier.
    /// </summary>
    public String guid;
    /// <summary>
    /// The object active state.
    /// </summary>
    public Boolean active;
    /// <summary>
    /// The position X axis value.
    /// </summary>
    public Single posX;
    /// <summary>
    /// The position Y axis value.
    /// </summary>
    public Single posY;
    /// <summary>
    /// The position Z axis value.
    /// </summary>
    public Single posZ;
    /// <summary>
    /// The rotation X axis value.
    /// </summary>
    public Single qtX;
    /// <summary>
    /// The rotation Y axis value.
    /// </summary>
    public Single qtY;
    /// <summary>
    /// The rotation Z axis value.
    /// </summary>
    public Single qtZ;
    /// <summary>
    /// The rotation W value.
    /// </summary>
    public Single qtW;
}
