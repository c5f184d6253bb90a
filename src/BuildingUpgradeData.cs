// Structure for saving instance data of class BuildingUpgrade
[System.Serializable]
public struct BuildingUpgradeData
{
  public int  version;
  /// <summary>
  /// Current upgrade level of the building.
  /// </summary>
  public int  level;
}
