using System.Collections.Generic;

/// <summary>
/// List helpers.
/// </summary>
public static class eMisc
{
	//----------------------------------------------------------
	public static T Random<T>(List<T> axList)
	{
		return axList[UnityEngine.Random.Range(0, axList.Count)];
	}

	//----------------------------------------------------------
	/// <summary>
	/// Removes the first element and returns it.
	/// </summary>
	public static T PopFirst<T>(List<T> axList)
	{
		T xFirst = axList[0];
		axList.RemoveAt(0);
		return xFirst;
	}
}
