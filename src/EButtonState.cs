/// <summary>
/// Button state, and the texture states covering hover, pressed and disabled looks.
/// </summary>
public enum EButtonState
{
  Normal,
  Active,
}

public enum EButtonTextureState
{
  Normal,
  NormalOver,
  Active,
  ActiveOver,
  Pressed,
  Disabled,
}
