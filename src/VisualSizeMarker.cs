using UnityEngine;

/// <summary>
/// The outline of an area (action area, parking space). Its visual is built for a unit-sized area,
/// so the object is scaled to the area's full size; the colour tints all its renderers.
/// </summary>
public class VisualSizeMarker : MonoBehaviour
{
	private Vector3 m_vSize = new Vector3(0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Half-extents of the marked area.
	/// </summary>
	public Vector3 Size
	{
		get { return m_vSize; }
		set
		{
			m_vSize = value;
			transform.localScale = value * 2.0f;
		}
	}

	public void SetColor(Color xColor)
	{
		foreach (Renderer xRenderer in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material xMaterial in xRenderer.materials)
			{
				xMaterial.SetColor("_Color", xColor);
			}
		}
	}
}
