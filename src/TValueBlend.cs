/*
 * Maps an input to an output by passing two input points, their two results and the RangeLimit
 * flag to eMath.Blend. Its public fields are serialized for the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class TValueBlend
{
	public float Value0;

	public float Result0;

	public float Value1 = 1f;

	public float Result1 = 1f;

	public bool RangeLimit = true;

	public TValueBlend()
	{
	}

	/// <summary>
	/// Both values come first and then both results, not value and result in pairs.
	/// </summary>
	public TValueBlend(float fValue0, float fValue1, float fResult0, float fResult1)
	{
		Set(fValue0, fValue1, fResult0, fResult1);
	}

	public void Set(float fValue0, float fValue1, float fResult0, float fResult1)
	{
		Value0 = fValue0;
		Value1 = fValue1;
		Result0 = fResult0;
		Result1 = fResult1;
	}

	public float Evaluate(float fValue)
	{
		return eMath.Blend(fValue, Value0, Value1, Result0, Result1, RangeLimit);
	}
}
