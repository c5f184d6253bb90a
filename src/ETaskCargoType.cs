/// <summary>
/// Cargo role in a task, Main at zero or SubCargo.
/// </summary>
public enum ETaskCargoType
{
  Main,
  SubCargo,
}
