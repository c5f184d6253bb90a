/*
 * Holds one vehicle upgrade's progress, which consists of the current level, the level count, the
 * next price and the upgrade time, all read from the VehicleUpgrade definition in m_xUpgrade.
 * Update refreshes those cached values from the definition, GetToolTip forwards to one level's own
 * tooltip, and LoadData and GetSaveData persist the cached values.
 */
using System;

[Serializable]
public class TVehicleUpgrade
{
	public TVehicleUpgrade()
	{
	}

	public string GetToolTip(int iLevel, bool bEstTime = false, bool bRequirements = false)
	{
		// A level outside the definition's range gives an empty tooltip rather than an exception.
		if (iLevel < 0 || iLevel >= m_xUpgrade.Levels.Length)
		{
			return string.Empty;
		}
		TVehicleUpgradeLevel vehicleUpgradeLevel = m_xUpgrade.Levels[iLevel];
		return vehicleUpgradeLevel.GetToolTip(bEstTime, bRequirements);
	}

	public void Update()
	{
		if (m_xUpgrade == null)
		{
			return;
		}
		// With no definition, Update leaves the cached values untouched. Once m_iLevel reaches the
		// level count, the price becomes -1 and the time 0. For example, with 3 levels and
		// m_iLevel 3, the price is -1.
		m_iMaxLevel = m_xUpgrade.Levels.Length;
		if (m_iLevel < m_iMaxLevel)
		{
			m_fNextLevelPrice = m_xUpgrade.Levels[m_iLevel].Price;
			m_fUpgradeTime = m_xUpgrade.Levels[m_iLevel].UpgradeTime;
		}
		else
		{
			m_fNextLevelPrice = -1f;
			m_fUpgradeTime = 0f;
		}
	}

	public void LoadData(VehicleUpgradeData vehicleUpgradeData)
	{
		m_sName = vehicleUpgradeData.name;
		m_iLevel = vehicleUpgradeData.level;
		m_iMaxLevel = vehicleUpgradeData.maxLevel;
		m_fNextLevelPrice = vehicleUpgradeData.nextLevelPrice;
		m_fUpgradeTime = vehicleUpgradeData.upgradeTime;
	}

	public VehicleUpgradeData GetSaveData()
	{
		VehicleUpgradeData result = new VehicleUpgradeData();
		result.version = 0;
		result.name = this.m_sName;
		result.level = this.m_iLevel;
		result.maxLevel = this.m_iMaxLevel;
		result.nextLevelPrice = this.m_fNextLevelPrice;
		result.upgradeTime = this.m_fUpgradeTime;
		return result;
	}

	public string m_sName = string.Empty;

	public int m_iLevel;

	public int m_iMaxLevel = 1;

	public float m_fNextLevelPrice;

	public float m_fUpgradeTime = 24f;

	public VehicleUpgrade m_xUpgrade;
}
