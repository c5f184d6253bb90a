/// <summary>
/// Switch input axes for two operations, each vertical or horizontal, None at zero.
/// </summary>
public enum ESwitchActionInput
{
  None,
  Operation0Vertical,
  Operation0Horizontal,
  Operation1Vertical,
  Operation1Horizontal,
};
