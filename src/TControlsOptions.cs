using System;
using System.Runtime.Serialization;

/// <summary>
/// Camera control options; Sensitivity runs 0..1.
/// </summary>
[Serializable, DataContract]
public class TControlsOptions
{
	[DataMember] public float Sensitivity = 0.5f;
	[DataMember] public bool InvertY = false;
}
