/// <summary>
/// Placement of the tutorial box and its arrow.
/// </summary>
public enum ETutorialArrowPosition
{
  Hidden,
  Left,
  Right,
}

public enum ETutorialPosition
{
  CenterLeft,
  CenterRight,
  Left,
  Right,
  ScreenCenter
}
