// Structure for saving instance data of class GameSkyBridge
[System.Serializable]
public struct GameSkyBridgeData
{
  public int version;
  public float extendedLength;
  public float orientation;
  public float movementOrientation;
  public float controlOrientation;
  public float lift;
  public float wheelRotation;
  public float speed;

  /// <summary>
  /// Links the skybridge to a flight task by guid string instead of an object reference.
  /// </summary>
  public string flightTaskGuid;
  public bool done;

  public bool ai;
  public bool aiActive;
  public bool aiMoveToPlane;
  /// <summary>
  /// Target action area stored as a guid string, like the flight task link above.
  /// </summary>
  public string aiActionAreaTargetGuid;
  public float aiTime;
  public float aiDuration;
}
