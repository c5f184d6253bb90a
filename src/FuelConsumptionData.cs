// Structure for saving instance data of class FuelConsumption
[System.Serializable]
public struct FuelConsumptionData
{
  public int version;
  /// <summary>
  /// Running fuel statistics.
  /// </summary>
  public float fuelConsumption;
  public float fuelUsed;
  public float distance;
  public float avgFuelConsumption;
  public float moveSum;
}
