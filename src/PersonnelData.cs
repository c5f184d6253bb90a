/*
 * Serializable record of one staff member: identity, hire mode and work status stored as strings,
 * assigned station and building, off-time and sick or injured day counts, three skill upgrade
 * records, level, pay factors, and the vehicles driven or serviced, linked by guid strings.
 */
using System;

// Structure for saving instance data of class Personnel
[Serializable]
public struct PersonnelData
{
  public int version;

  public string guid;

  public string name;
  public string function;
  public int image;

  public bool player;

  public DateTime date;
  public string mode;
  public bool fired;

  public string workStatus;
  public string previousWorkStatus;

  public string station;
  public string gameBuildingGuid;
  
  public DateTime nextOffTimeDate;
  public int offTimeDays;

  public PersonnelUpgradeData driver;
  public PersonnelUpgradeData truckDriver;
  public PersonnelUpgradeData engineer;
  public int xp;
  public int level;
  public int availableUpgrade;
  public float salaryFactor;
  public float monthlyCost;
  public float reliable;
  public int sickDays;
  public int injuredDays;
  public int hiredDays;

  public string drivingVehicleGuid;
  public string serviceVehicleGuid;

  public bool vehicleCharacterSet;
  public VehicleCharacterData vehicleCharacter;
}
