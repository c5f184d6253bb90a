/*
 * Root save record holding one list per kind of saved object, plus single records for the main
 * game and the flight, personnel, vehicle and tutorial managers. Cross-links between list entries
 * are guid strings, which can be resolved only once the referenced entry's list has been read.
 */
using System.Collections.Generic;
using UnityEngine;

// Structure for saving instance data of class GameState
[System.Serializable]
public struct GameStateData
{
  public List<PlaneData> planes;
  public List<VehicleData> vehicles;
  public List<PersonnelData> personnel;
  public List<AICompanyData> aiCompanies;
  public List<AirportGateSetupData> gateSetups;
  public List<ActionAreaData> actionAreas;
  public List<AirstripPartData> airstripParts;
  public List<TaskWorkCallbackData> taskWorkCallbacks;
  public List<SkyBridgeData> skybridges;
  public List<ParkingData> parking;
  public List<ParkingSpaceData> parkingSpaces;
  public List<AirportGateData> airportGates;
  public List<ServiceData> services;
  public List<GasStationData> gasStations;
  public List<FlightData> flights;
  public MainGameData mainGame;
  public FlightManagerData flightManager;
  public PersonnelManagerData personnelManager;
  public VehicleManagerData vehicleManager;
  public TutorialManagerData tutorialManager;
}
