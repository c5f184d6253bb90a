// Structure for saving instance data of class GameGasStation
[System.Serializable]
public struct GameGasStationData
{
  public int version;
  /// <summary>
  /// Two worker slots and their upgrade levels.
  /// </summary>
  public string  worker0Guid;
  public string  worker1Guid;
  public int     upgradeWorker;
  public int     upgradePump;
}
