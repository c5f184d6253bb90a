/*
 * Holds minimum personnel skill levels; Check passes when both the engineer and truck driver
 * levels reach their required values.
 */
using System;

[Serializable]
public class TRequirements
{
	public int PersonnelHeavyDriver;

	public int PersonnelEngineer;

	public int GameLevel = 1;

	public int MaintenanceEngineer = 1;

	public bool Check(TPersonnel xPersonnel)
	{
		if (PersonnelEngineer > xPersonnel.m_xEngineer.m_iLevel)
		{
			return false;
		}
		if (PersonnelHeavyDriver > xPersonnel.m_xTruckDriver.m_iLevel)
		{
			return false;
		}
		return true;
	}
}
