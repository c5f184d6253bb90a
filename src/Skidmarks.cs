using UnityEngine;

/// <summary>
/// Strips of marks on the ground: tyre skids, and the navigation, people and fuel paths. Each mark
/// links to the previous mark of its strip. Only the marks' indices are counted; nothing is kept
/// or drawn here.
/// </summary>
public class Skidmarks : MonoBehaviour
{
	public Material skidmarksMaterial;
	private int m_iNext = 0;

	/// <summary>
	/// A new strip holder under xParent, with its own copy of the material of the Skidmarks on
	/// xParent, so each path can be coloured on its own.
	/// </summary>
	public static Skidmarks Create(Transform xParent)
	{
		GameObject xObject = new GameObject("Skidmarks");
		xObject.transform.SetParent(xParent);
		Skidmarks xMarks = xObject.AddComponent<Skidmarks>();
		Skidmarks xTemplate = xParent.GetComponent<Skidmarks>();
		if (xTemplate != null && xTemplate.skidmarksMaterial != null)
		{
			xMarks.skidmarksMaterial = Instantiate(xTemplate.skidmarksMaterial);
		}
		return xMarks;
	}

	/// <summary>
	/// Adds a mark joined to the mark at iLastIndex (-1 starts a strip) and returns its index.
	/// A mark with no intensity ends the strip and returns -1.
	/// </summary>
	public int AddSkidMark(Vector3 vPos, Vector3 vNormal, float fIntensity, float fWidth, int iLastIndex)
	{
		if (fIntensity <= 0.0f) { return -1; }
		return m_iNext++;
	}

	public void Clear()
	{
		m_iNext = 0;
	}
}
