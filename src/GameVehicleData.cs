/*
 * Serializable state of a vehicle: ownership and rental flags, prices, mileage, fuel, temperature
 * and wear values, upgrades, assigned personnel, parking space and current task. Status, incident,
 * camera mode and type fields are strings, and links to other objects are guid strings.
 */
using System;
using System.Collections.Generic;

// Structure for saving instance data of class GameVehicle
[System.Serializable]
public struct GameVehicleData
{
  public int version;
  public string licensePlate;
  public bool owned;
  public bool rented;
  public bool deleted;
  public string status;

  public DateTime date;
  public bool lockedOnTask;

  public float price;
  public float rentPrice;
  /// <summary>
  /// Mileage uses double, unlike the float values, keeping precision as totals grow large.
  /// </summary>
  public double km;
  public double kmLastUpdate;
  public int year;
  public float fuel;
  public float engineTemp;
  public float nextIncidentKm;
  public string incident;

  public float condition;
  public float maintenanceCondition;
  public float maintenance;
  public float chassisWear;

  public List<VehicleUpgradeData> upgrades;
  public string driverPersonnelGuid;
  public string servicePersonnelGuid;
  public float  monthlyMaintenanceCost;

  public string parkingSpaceGuid;

  public VehicleTaskData task;
  public bool hasNavigation;

  public bool enableSwitchBoard;
  public string cameraMode;

  public List<bool>  switchEnable;
  public bool activeForOperateOnly;
  public string aiCompanyGuid;

  public string vehicleType;
  public string taskType;
  public string vehicleSize;
  public string activeMiniDisplay;
}
