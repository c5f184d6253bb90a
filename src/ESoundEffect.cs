/// <summary>
/// Sound effect identifiers, None at zero, then menu and message sounds.
/// </summary>
public enum ESoundEffect
{
  None,
  MenuClick,
  MenuSelectionChanged,
  MenuClickDisabled,
  MenuShowPage,
  MenuBack,
  AnimatedMessage
}
