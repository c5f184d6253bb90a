using System;

// Structure for saving instance data of class PersonnelUpgrade
[Serializable]
public struct PersonnelUpgradeData
{
  public int version;
  /// <summary>
  /// Upgrade level of a staff skill.
  /// </summary>
  public int level;
}
