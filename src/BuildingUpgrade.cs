using UnityEngine;

/// <summary>
/// One upgrade track of a building. m_iLevel counts the upgrades bought; Level[i] is the (i+1)th
/// upgrade, reached once m_iLevel > i.
/// </summary>
public class BuildingUpgrade : MonoBehaviour
{
	public TBuildingUpgradeLevel[]		Level = new TBuildingUpgradeLevel[ 0 ];

	[HideInInspector]
	public int							m_iLevel;

	//----------------------------------------------------------
	/// <summary>
	/// Shows the objects of the levels reached and hides those of the others.
	/// </summary>
	public void Activate()
	{
		for( int i = 0; i < Level.Length; i++ )
		{
			Level[ i ].Update( m_iLevel > i );
		}
	}

	//----------------------------------------------------------
	/// <summary>
	/// The value of the highest level reached; 1 (no change) before the first upgrade.
	/// </summary>
	public float GetActiveValue()
	{
		int		iLevel = m_iLevel < Level.Length ? m_iLevel : Level.Length;

		if( iLevel <= 0 )
		{
			return 1.0f;
		}

		return Level[ iLevel - 1 ].Value;
	}

	//----------------------------------------------------------
	public void LoadData( BuildingUpgradeData xData )
	{
		m_iLevel = xData.level;
		Activate();
	}

	//----------------------------------------------------------
	public BuildingUpgradeData GetSaveData()
	{
		BuildingUpgradeData		xData = new BuildingUpgradeData();

		xData.version = 0;
		xData.level = m_iLevel;

		return xData;
	}
}
