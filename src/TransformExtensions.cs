using UnityEngine;

/// <summary>
/// Name lookup through a whole hierarchy.
/// </summary>
public static class TransformExtensions
{
	//----------------------------------------------------------
	/// <summary>
	/// Depth-first search of every child below xParent, inactive ones included; the first object
	/// named sName wins, null if none.
	/// </summary>
	public static Transform FindDeepChild(this Transform xParent, string sName)
	{
		for (int i = 0; i < xParent.childCount; i++)
		{
			Transform xChild = xParent.GetChild(i);
			if (xChild.name == sName)
				return xChild;

			Transform xFound = xChild.FindDeepChild(sName);
			if (xFound != null)
				return xFound;
		}

		return null;
	}

	//----------------------------------------------------------
	/// <summary>
	/// The component T of the first object named sName, or null.
	/// </summary>
	public static T FindDeepChild<T>(this Transform xParent, string sName) where T : Component
	{
		Transform xFound = xParent.FindDeepChild(sName);
		return xFound != null ? xFound.GetComponent<T>() : null;
	}
}
