using System;
using System.Runtime.Serialization;

/// <summary>
/// The player's options, stored per profile by MainOptionsManager.
/// </summary>
[Serializable, DataContract]
public class TOptions
{
	[DataMember] public TAudioOptions m_xAudio = new TAudioOptions();
	[DataMember] public TControlsOptions m_xControls = new TControlsOptions();
	[DataMember] public TVideoOptions m_xVideo = new TVideoOptions();
	[DataMember] public bool m_bTutorials = true;
	[DataMember] public ECurrencyType m_eCurrencyType = ECurrencyType.Auto;
	/// <summary>
	/// Name of the language file; empty keeps the system language.
	/// </summary>
	[DataMember] public string m_sLanguage = string.Empty;
}
