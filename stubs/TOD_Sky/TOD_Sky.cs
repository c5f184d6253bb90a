// Stand-in for the TOD (time of day) sky asset's TOD_Sky and TOD_CycleParameters; the asset is not available here.
using System;
using UnityEngine;

[Serializable]
public class TOD_CycleParameters
{
	public float Hour;
}

public class TOD_Sky : MonoBehaviour
{
	public TOD_CycleParameters Cycle = new TOD_CycleParameters();
}
