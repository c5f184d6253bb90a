using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Captures the local transforms of a subtree and puts them back later.
/// </summary>
public class TransformRestore
{
	private struct TSaved
	{
		public Transform m_xTransform;
		public Vector3 m_vPosition;
		public Quaternion m_qRotation;
		public Vector3 m_vScale;
	}

	private List<TSaved> m_axSaved = new List<TSaved>();

	public void Save(Transform xRoot)
	{
		m_axSaved.Clear();
		Add(xRoot);
	}

	private void Add(Transform xTransform)
	{
		TSaved xSaved;
		xSaved.m_xTransform = xTransform;
		xSaved.m_vPosition = xTransform.localPosition;
		xSaved.m_qRotation = xTransform.localRotation;
		xSaved.m_vScale = xTransform.localScale;
		m_axSaved.Add(xSaved);
		for (int i = 0; i < xTransform.childCount; i++)
		{
			Add(xTransform.GetChild(i));
		}
	}

	/// <summary>
	/// Transforms destroyed since Save are skipped.
	/// </summary>
	public void Restore()
	{
		foreach (TSaved xSaved in m_axSaved)
		{
			if (xSaved.m_xTransform == null) { continue; }
			xSaved.m_xTransform.localPosition = xSaved.m_vPosition;
			xSaved.m_xTransform.localRotation = xSaved.m_qRotation;
			xSaved.m_xTransform.localScale = xSaved.m_vScale;
		}
	}
}
