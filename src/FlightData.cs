/*
 * Serializable snapshot of a flight: schedule and gate times, pay, passenger count, task progress
 * counters and its nested FlightTaskData list. Direction, type, status and plane state are kept as
 * strings, and the agency, gate setup, airstrip part, plane and other flight are referenced by
 * guid strings.
 */
using System;
using System.Collections.Generic;

// Structure for saving instance data of class Flight
[Serializable()]
public struct FlightData
{
  public int version;
  public string guid;
  public string name;
  public string city;
  public bool userHandled;
  public bool firstTaskActivated;
  public float pay;
  public DateTime time;
  public DateTime gateTime;
  public int passengers;
  public string direction;
  public string type;
  public string flightStatus;
  public List<FlightTaskData> flightTasks;
  public bool taxiTask;
  public int taskTotal;
  public int taskDone;
  public int optionalTaskCanceled;
  public bool tasksCompleted;
  public int lastTaskDone;

  public string target;
  public string planeState;
  public bool animation;

  public string agencyGuid;

  public string gateSetupGuid;
  public string airstripPartGuid;
  public string planeGuid;

  public string otherFlightGuid;
}
