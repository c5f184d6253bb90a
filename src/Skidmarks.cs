using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Strips of marks on the ground: tyre skids, and the navigation, people and fuel paths. Each mark
/// links to the previous mark of its strip; the oldest marks are reused once MaxMarks is reached.
/// The marks are kept as points; nothing is drawn here.
/// </summary>
public class Skidmarks : MonoBehaviour
{
	private struct TMark
	{
		public Vector3 m_vPosition;
		public Vector3 m_vNormal;
		public float m_fIntensity;
		public float m_fWidth;
		public int m_iLastIndex;
	}

	public Material skidmarksMaterial;
	public int MaxMarks = 1024;

	private List<TMark> m_axMark = new List<TMark>();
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
	/// Intensity is clamped to 0..1; a mark with no intensity ends the strip and returns -1.
	/// </summary>
	public int AddSkidMark(Vector3 vPos, Vector3 vNormal, float fIntensity, float fWidth, int iLastIndex)
	{
		fIntensity = Mathf.Clamp(fIntensity, 0.0f, 1.0f);
		if (fIntensity <= 0.0f) { return -1; }

		TMark xMark;
		xMark.m_vPosition = vPos;
		xMark.m_vNormal = vNormal;
		xMark.m_fIntensity = fIntensity;
		xMark.m_fWidth = fWidth;
		xMark.m_iLastIndex = iLastIndex;

		int iIndex = m_iNext;
		if (iIndex < m_axMark.Count) { m_axMark[iIndex] = xMark; } else { m_axMark.Add(xMark); }
		m_iNext = (m_iNext + 1) % MaxMarks;
		return iIndex;
	}

	public void Clear()
	{
		m_axMark.Clear();
		m_iNext = 0;
	}
}
