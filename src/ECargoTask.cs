public enum ECargoTask
{
  None,
  /// <summary>
  /// Shows all when done
  /// </summary>
  ShowAllWhenDone,
  /// <summary>
  /// Hides all when done
  /// </summary>
  HideAllWhenDone,
  /// <summary>
  /// What happens to cargo pieces when the task is done.
  /// </summary>
  ShowOnlyMainWhenDone,
}
