using System.Collections.Generic;

// Structure for saving instance data of class AICompany
[System.Serializable]
public struct AICompanyData
{
  /// <summary>
  /// Vehicles that belong to this company, stored by guid.
  /// </summary>
  public int version;
  public string guid;
  public List<string> vehicleGuids;
}
