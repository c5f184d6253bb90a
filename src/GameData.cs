using System;

// Structure for saving instance data of class Game
[Serializable]
public struct GameData
{
  public int version;
  /// <summary>
  /// double gives room for large sums.
  /// </summary>
  public double money;
  public int level;
  public int xp;
  public DateTime time;
  public int day;
  public DateTime gameStartTime;
  public float gameplayTime;
  /// <summary>
  /// Currency enum value stored as a string.
  /// </summary>
  public string currencyType;
}
