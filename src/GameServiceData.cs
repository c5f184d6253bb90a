// Structure for saving instance data of class GameService
[System.Serializable]
public struct GameServiceData
{
  public int version;
  /// <summary>
  /// Workers and upgrade levels of the workshop and the lift.
  /// </summary>
  public string  worker0Guid;
  public string  worker1Guid;
  public int     upgradeWorker;
  public int     upgradeWorkshop;
  public int     upgradeLift;
}
