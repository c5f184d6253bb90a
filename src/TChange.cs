/// <summary>
/// Change flag: Set marks the owner (a flight or flight task) as changed, the list row that shows
/// it reads isChanged and calls Reset once it has refreshed.
/// </summary>
public class TChange
{
	bool		m_bChanged;

	//----------------------------------------------------------
	public bool isChanged
	{
		get { return m_bChanged; }
	}

	//----------------------------------------------------------
	public void Set()
	{
		m_bChanged = true;
	}

	//----------------------------------------------------------
	public void Reset()
	{
		m_bChanged = false;
	}
}
