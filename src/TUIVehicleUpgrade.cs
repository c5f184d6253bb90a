/*
 * Drives one vehicle upgrade row. Initialize must run first; it finds the name, price, five star
 * images and upgrade button under the given transform by name. Update shows the row, offers the
 * price and button only when the vehicle may be upgraded where it stands, and colors the stars by
 * the upgrade's current and maximum level.
 */
using UnityEngine;
using TMPro;

public class TUIVehicleUpgrade
{
    public GameObject m_xUpgrade = null;
	public TextMeshProUGUI m_xTextName = null;
	public TextMeshProUGUI m_xTextPrice= null;
	public UnityEngine.UI.Image[] m_axImageStars = null;
	public UnityEngine.UI.Button m_xButtonUpgrade = null;
	
	public void Initialize( Transform xTransform )
	{
		m_xUpgrade = xTransform.gameObject;
		m_xTextName = xTransform.FindDeepChild<TextMeshProUGUI>("textUpgrade");
		m_xTextPrice = xTransform.FindDeepChild<TextMeshProUGUI>("textPrice");
		m_axImageStars = new UnityEngine.UI.Image[5];
		m_axImageStars[0] = xTransform.FindDeepChild<UnityEngine.UI.Image>("Star1");
		m_axImageStars[1] = xTransform.FindDeepChild<UnityEngine.UI.Image>("Star2");
		m_axImageStars[2] = xTransform.FindDeepChild<UnityEngine.UI.Image>("Star3");
		m_axImageStars[3] = xTransform.FindDeepChild<UnityEngine.UI.Image>("Star4");
		m_axImageStars[4] = xTransform.FindDeepChild<UnityEngine.UI.Image>("Star5");
		m_xButtonUpgrade = xTransform.FindDeepChild<UnityEngine.UI.Button>("btnUpgrade");
	}

	public void Hide()
	{
		m_xUpgrade.SetActive(false);
	}
	
	public void Update( TVehicle xVehicle, TVehicleUpgrade xUpgrade )
	{
		m_xUpgrade.SetActive(true);
		
		bool bAllowPurchase = 	((xVehicle.m_bRented == false) &&
								(xVehicle.m_xParkingSpace != null) &&
								(xVehicle.m_xParkingSpace.Function == EParkingSpaceFunction.Service));
		int iModifier = Service.GetWorkshopModifier(xVehicle.m_xParkingSpace);
		if( xVehicle.m_eStatus != EVehicleStatus.Parked )
		{
			bAllowPurchase = false;
		}
		
		m_xTextName.text = LocalizationManager.L(xUpgrade.m_sName);
		// The next level must also stay below the workshop modifier: at level 2, a modifier of 3
		// hides the button and a modifier of 4 shows it.
		if( (xUpgrade.m_iLevel < xUpgrade.m_iMaxLevel) && 
				bAllowPurchase &&
				xUpgrade.m_iLevel + 1 < iModifier )
		{
			m_xTextPrice.gameObject.SetActive(true);
			m_xButtonUpgrade.gameObject.SetActive(true);
			ToolTip xTT = m_xButtonUpgrade.GetComponent<ToolTip>();
			bool bColor = true;
			string sPrice = eMath.NumToCurrency((int)xUpgrade.m_fNextLevelPrice);
			if( MainGame.me.Game.CanPay(xUpgrade.m_fNextLevelPrice) == false )
			{
				bAllowPurchase = false;
			}
			// When the game level is below the upgrade level, the price is replaced by a level
			// readout.
			if( MainGame.me.Game.Level < xUpgrade.m_iLevel )
			{
				bAllowPurchase = false;
				sPrice = LocalizationManager.L("LevelReadout",xUpgrade.m_iLevel.ToString(), string.Empty, string.Empty, string.Empty);
			}
			if( xTT != null )
			{
				xTT.Text = xUpgrade.GetToolTip(xUpgrade.m_iLevel, true, false);
			}
			m_xTextPrice.color = ( bColor ? Color.black : Color.red );
			m_xTextPrice.text = sPrice;
			// The button is clickable only if the next level can be paid for.
			m_xButtonUpgrade.interactable = MainGame.me.Game.CanPay(xUpgrade.m_fNextLevelPrice);
		}
		else
		{
			m_xTextPrice.gameObject.SetActive(false);
			m_xButtonUpgrade.gameObject.SetActive(false);
		}
		
		int iMax = xUpgrade.m_iMaxLevel;
		// Stars beyond the max level are hidden, reached levels are white and the rest are gray,
		// and each star's tooltip marks levels not yet reached. Example: level 2 with max 4 gives
		// two white stars, two gray and one hidden.
		for( int i=0;i<m_axImageStars.Length;i++)
		{
			m_axImageStars[i].gameObject.SetActive(i<iMax);
			m_axImageStars[i].color = ((xUpgrade.m_iLevel > i) ? Color.white : eGfx.Color(0x727272FF));
			ToolTip xTT = m_axImageStars[i].GetComponent<ToolTip>();
			xTT.Text = xUpgrade.GetToolTip(i, false, (i >= xUpgrade.m_iLevel));
		}
	}
}
