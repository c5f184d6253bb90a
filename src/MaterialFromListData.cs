// Structure for saving instance data of class MaterialFromList
[System.Serializable]
public struct MaterialFromListData
{
  public int version;
  /// <summary>
  /// Index of the material in the list.
  /// </summary>
  public int materialNumber;
}
