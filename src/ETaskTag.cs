/// <summary>
/// Task tags, None at zero or PlaneTaxi at one.
/// </summary>
public enum ETaskTag
{
  None,
  PlaneTaxi,
}
