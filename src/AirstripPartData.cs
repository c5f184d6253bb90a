// Structure for saving instance data of class AirstripPart
[System.Serializable]
public struct AirstripPartData
{
  public int version;
  public string guid;
  /// <summary>
  /// Guid of the plane on this airstrip part.
  /// </summary>
  public string planeGuid;
}
