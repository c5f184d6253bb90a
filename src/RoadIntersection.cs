using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A junction of the road network. RoadSections lists the sections that start or end here (filled
/// by RoadSection.UpdateConnections); the navigation moves from section to section through it.
/// </summary>
public class RoadIntersection : MonoBehaviour
{
	public List<RoadSection>		RoadSections = new List<RoadSection>();
}
