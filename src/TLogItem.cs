/// <summary>
/// One log entry passed to an EventLog handler.
/// </summary>
public class TLogItem
{
}
