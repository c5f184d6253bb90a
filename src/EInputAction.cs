/// <summary>
/// Abstract input actions, with None at zero for no action.
/// </summary>
public enum EInputAction
{
  None,
  Up,
  Down,
  Left,
  Right,
  Accept,
  Back,
  Alternate,
}
