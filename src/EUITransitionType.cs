/// <summary>
/// UI transition direction, SlideIn at zero or SlideOut at one.
/// </summary>
public enum EUITransitionType
{
  SlideIn,
  SlideOut
}
