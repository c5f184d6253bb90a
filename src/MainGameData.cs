using System;
using static Ledger;

// Structure for saving instance data of class MainGame
[Serializable]
public struct MainGameData
{
  public int version;
  /// <summary>
  /// Wraps the core game data and the financial history.
  /// </summary>
  public GameData gameData;
  public string lastActiveVehicleGuid;
  public string lastActiveJetBridgeGuid;
  public bool   flightSetupUIShowing;
  public FinancialHistory financialHistory;
}
