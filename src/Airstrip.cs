/*
 * Runway made of AirstripParts, optionally paired with an Opposite strip. Start makes the pairing
 * mutual and links each part back to this strip. A plane may use it only when every part, and
 * every part of the opposite strip, is free or already holds that plane.
 */
using UnityEngine;

public class Airstrip : MonoBehaviourLink
{
	private void Start()
	{
		if (this.Opposite != null)
		{
			this.Opposite.Opposite = this;
		}
		this.m_axAirstripPart = base.GetComponentsInChildren<AirstripPart>();
		AirstripPart[] axAirstripPart = this.m_axAirstripPart;
		for (int i = 0; i < axAirstripPart.Length; i++)
		{
			axAirstripPart[i].m_xAirstrip = this;
		}
		TSaveLoadManager.Register<Airstrip>(this);
	}

	public bool IsAvailable(Plane plane, bool checkOpposite = true)
	{
		for (int i = 0; i < this.m_axAirstripPart.Length; i++)
		{
			if (!this.m_axAirstripPart[i].IsAvailable(plane))
			{
				return false;
			}
		}
		// The opposite is checked with checkOpposite false, so the pair never recurse into each
		// other.
		return !checkOpposite || !(this.Opposite != null) || this.Opposite.IsAvailable(plane, false);
	}

	public Airstrip Opposite;

	[HideInInspector]
	public AirstripPart[] m_axAirstripPart;

	[HideInInspector]
	public TSchedule m_xShedule = new TSchedule();
}
