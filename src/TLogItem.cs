using System;

/// <summary>
/// One log entry passed to an EventLog handler: its severity, its text and when it was logged.
/// </summary>
public class TLogItem
{
	public ELogType		m_eType;
	public string		m_sText;
	public DateTime		m_xTime;

	//----------------------------------------------------------
	public TLogItem( ELogType eType, string sText )
	{
		m_eType = eType;
		m_sText = sText;
		m_xTime = DateTime.Now;
	}
}
