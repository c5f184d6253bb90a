using System;

// Structure for saving instance data of class GameActionArea
[Serializable]
public struct GameActionAreaData
{
  public int version;
  /// <summary>
  /// Guids of the source area and the active area.
  /// </summary>
  public string sourceAreaGuid;
  public string activeAreaGuid;
}
