/*
 * Serializable state of one flight task: status flags, start, end and done times, the activeTask
 * and mainTask numbers with its TaskData list, and guid strings for the area, vehicle, skybridge,
 * parking space and linked tasks.
 */
using System;
using System.Collections.Generic;

// Structure for saving instance data of class FlightTask
[System.Serializable]
public struct FlightTaskData
{
  public int version;

  public string guid;
  
  public bool active;
  public bool working;
  public bool completed;
  public bool started;
  public bool canceled;
  
  public bool inheritedVehicle;
  public bool deducedVehicle;

  public bool ai;
  public bool aiStarted;

  public bool timeSet;
  public DateTime timeStart;
  public DateTime timeEnd;
  public DateTime timeDone;

  public int activeTask;
  public int mainTask;
  public List<TaskData> tasks;
  public string activeAreaGuid;
  public string areaGuid;

  public string vehicleGuid;
  public string skybridgeGuid;
  public string parkingSpaceGuid;

  public string primaryTaskGuid;
  public string secondaryTaskGuid;

  public bool hasVisualization;
  public int cost;
}
