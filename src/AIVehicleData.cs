/*
 * Serializable snapshot of an AI vehicle's driving limits, blocked state and nested GameAIVehicle
 * data; other vehicles and the action area are referenced by guid strings, not object references.
 */
using System;
using System.Collections.Generic;

// Structure for saving instance data of class AIVehicle
[System.Serializable]
public struct AIVehicleData
{
  public int version;
  public bool exists;

  public float topSpeed;
  public float minDriveSpeed;
  public float maxLookAheadDistance;
  public float pathEndStoppingDistance;
  public float topSpeedAccelerationTime;
  public float brakeTime;
  public float minTurningRadius;
  public float vehicleLength;
  public GameAIVehicleData gameAIVehicle;
  public List<string> aiVehicleBlockedByGuids;
  public bool blocked;
  public DateTime timeBlockedStart;
  public string actionAreaGuid;
}
