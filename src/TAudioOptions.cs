using System;
using System.Runtime.Serialization;

/// <summary>
/// Volumes 0..1; music and effects are scaled by the main volume.
/// </summary>
[Serializable, DataContract]
public class TAudioOptions
{
	[DataMember] public float m_fMainVolume = 1f;
	[DataMember] public float m_fMusicVolume = 0.7f;
	[DataMember] public float m_fEffectsVolume = 1f;
}
