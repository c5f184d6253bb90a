using System.Collections.Generic;

// Structure for saving instance data of class PersonnelManager
[System.Serializable]
public struct PersonnelManagerData
{
  public int version;
  public string playerPersonnelGuid;
  /// <summary>
  /// All staff, and the candidates available for hire.
  /// </summary>
  public List<string> personnelGuids;
  public List<string> availableGuids;
}
