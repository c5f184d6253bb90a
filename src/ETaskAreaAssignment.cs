/// <summary>
/// Area assignment modes; Sequential at zero is the default.
/// </summary>
public enum ETaskAreaAssignment
{
  Sequential,
  Random,
  Airstrip,
}
