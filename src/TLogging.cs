// Log item
public delegate void EventLog(TLogItem xItem);

/// <summary>
/// Log severities ordered from Debug at zero up to Exception at five.
/// </summary>
public enum ELogType
{
  Debug,
  Info,
  Game,
  Warning,
  Error,
  Exception
}
