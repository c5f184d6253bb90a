using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Math and number formatting helpers.
/// </summary>
public static class eMath
{
	/// <summary>
	/// km/h to m/s.
	/// </summary>
	public const float fKmh2ms = 1f / 3.6f;

	//----------------------------------------------------------
	/// <summary>
	/// Maps fValue linearly from fIn0..fIn1 to fOut0..fOut1; bClamp keeps the result inside
	/// fOut0..fOut1.
	/// </summary>
	public static float Blend(float fValue, float fIn0, float fIn1, float fOut0, float fOut1, bool bClamp = false)
	{
		if (fIn1 == fIn0)
			return fValue < fIn0 ? fOut0 : fOut1;

		float t = (fValue - fIn0) / (fIn1 - fIn0);
		if (bClamp)
			t = Mathf.Clamp(t, 0f, 1f);

		return fOut0 + t * (fOut1 - fOut0);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Wraps an angle in degrees into -180..180.
	/// </summary>
	public static float ClampAngle(float fAngle)
	{
		fAngle %= 360f;
		if (fAngle > 180f)
			fAngle -= 360f;
		else if (fAngle < -180f)
			fAngle += 360f;

		return fAngle;
	}

	//----------------------------------------------------------
	public static Vector3 Vec3D(Vector2 v, float fY)
	{
		return new Vector3(v.x, fY, v.y);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Crossing of the line through a0,a1 with the line through b0,b1; false when they are
	/// parallel.
	/// </summary>
	public static bool LineIntersect2D(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, out Vector2 vIntersection)
	{
		Vector2 vA = a1 - a0;
		Vector2 vB = b1 - b0;
		float fDenom = vA.x * vB.y - vA.y * vB.x;
		if (Mathf.Abs(fDenom) < 1e-6f)
		{
			vIntersection = a0;
			return false;
		}

		Vector2 vD = b0 - a0;
		float t = (vD.x * vB.y - vD.y * vB.x) / fDenom;
		vIntersection = a0 + vA * t;
		return true;
	}

	//----------------------------------------------------------
	static CultureInfo Culture()
	{
		return LocalizationManager.m_xActiveLanguage != null ? LocalizationManager.m_xActiveLanguage.currentCulture : CultureInfo.CurrentCulture;
	}

	//----------------------------------------------------------
	public static string Date(DateTime xDate)
	{
		return xDate.ToString("d", Culture());
	}

	//----------------------------------------------------------
	/// <summary>
	/// Whole number with thousands separators of the active language.
	/// </summary>
	public static string Num(int i)
	{
		return i.ToString("N0", Culture());
	}

	//----------------------------------------------------------
	/// <summary>
	/// Money in the game's currency (the options' one outside a game); Auto follows the system
	/// language.
	/// </summary>
	public static string NumToCurrency(long i)
	{
		ECurrencyType eCurrency = ECurrencyType.Auto;
		if (MainGame.me != null)
			eCurrency = MainGame.me.Game.currencyType;
		else if (MainOptionsManager.me != null)
			eCurrency = MainOptionsManager.me.m_xOptions.m_eCurrencyType;

		if (eCurrency == ECurrencyType.Auto)
		{
			switch (Ralleno.Framework20.Platform.systemLanguage)
			{
				case Ralleno.Framework20.Language.English:
				case Ralleno.Framework20.Language.EnglishUS:	eCurrency = ECurrencyType.Dollars;	break;
				case Ralleno.Framework20.Language.EnglishUK:	eCurrency = ECurrencyType.Pounds;	break;
				default:										eCurrency = ECurrencyType.Euros;	break;
			}
		}

		string sSign = i < 0 ? "-" : string.Empty;
		string sNum = Math.Abs(i).ToString("N0", Culture());
		switch (eCurrency)
		{
			case ECurrencyType.Dollars:	return sSign + "$" + sNum;
			case ECurrencyType.Pounds:	return sSign + "£" + sNum;
			default:					return sSign + sNum + " €";
		}
	}
}
