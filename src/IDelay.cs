/// <summary>
/// Delayed action contract: Execute returns a bool to its caller.
/// </summary>
public interface IDelay
{
  bool Execute();
}
