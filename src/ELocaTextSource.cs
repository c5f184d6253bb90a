// Enumerates sources for loading the loca file
public enum ELocaTextSource
{
  /// <summary>
  /// Where the loca file is loaded from.
  /// </summary>
  User,
  Automatic,
  Editor,
}
