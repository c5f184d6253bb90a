using UnityEngine;

using System;
using System.Runtime.Serialization;

// Structure for saving instance data of class PersonnelTutorial
[DataContract()]
[Serializable()]
public struct PersonnelTutorialData
{
  [DataMember()]
  public int state;
  [DataMember()]
  public string personnelGuid;
}
