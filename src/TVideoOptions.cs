using System;
using System.Runtime.Serialization;

/// <summary>
/// Video options; resolution and fullscreen are kept by Screen itself.
/// </summary>
[Serializable, DataContract]
public class TVideoOptions
{
	/// <summary>
	/// Quality level for QualitySettings.SetQualityLevel.
	/// </summary>
	[DataMember] public int m_iDetail = 2;
}
