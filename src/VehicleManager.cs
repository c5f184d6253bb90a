/*
 * Runs the game's vehicles: it keeps prefab templates, a shop stock of generated vehicles and the
 * player's owned fleet, and drives the buy, rent, sell, return and service actions on them. New
 * vehicles are cloned from a template with DuplicateVehicle, which gives the copy and its cargo
 * and switch children fresh ids, and are then given random plate, age, wear and price by
 * SetupRandomVehicle. Each Query method checks and asks for confirmation, and its callback runs
 * the matching action, which moves the vehicle between the stock and owned lists, books money and
 * refreshes the UI. UpdateDay restocks the shop and charges daily rent, and LinkData and
 * GetSaveData rebuild and save both lists as vehicle ids.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class VehicleManager : MonoBehaviour
{
	/// <summary>
	/// Singleton handle, set in the constructor, so every MonoBehaviour instance of this class
	/// overwrites it with itself.
	/// </summary>
	static public VehicleManager	me;
	public  List<Vehicle>			Vehicles;	// Used to store prefab vehicles

	//
	// Saved
    //
	[HideInInspector]
	public List<TVehicle>			m_axVehicle   = new List<TVehicle>();
	[HideInInspector]
	public List<TVehicle>			m_axAvailable = new List<TVehicle>();
	/// <summary>
	/// Rebuilt every frame in Update with the AI company vehicles that are currently driving; it is
	/// not kept between frames.
	/// </summary>
	public List<Vehicle>			m_axAIVehicle = new List<Vehicle>();
	/// <summary>
	/// Set only by LinkData; Start uses it to skip the reset when a save has already filled the
	/// lists.
	/// </summary>
	private bool					loaded;

	/// <summary>
	/// One plate prefix per line; CreateRandomLicensePlate picks a line at random and trims it, so
	/// stray carriage returns are removed.
	/// </summary>
	[TextArea(0, 10)]
	public string					LicensPlateCities = string.Empty;

	//---------------------------------------------------------------------------

	public VehicleManager()
	{
		me = this;
	}

	//---------------------------------------------------------------------------

	public Vehicle VehicleFind(ETaskType eTask)
	{
		// Returns the first prefab template whose task type matches, not a copy, or null when no
		// template has that type.
		foreach(Vehicle moVehicle in Vehicles)
		{
			if(moVehicle.m_xGameVehicle.TaskType == eTask)
			{
				return moVehicle;
			}
		}

		return null;
	}

	//---------------------------------------------------------------------------

	string RandomCha()
	{
		string Dictionairy = "ABCDEFGHIJKLMNOPRSTUVXYWZ0123456789";

		// Unity's integer Random.Range excludes its upper bound, so the index stays inside the
		// string and exactly one character is taken.
		return Dictionairy.Substring(UnityEngine.Random.Range(0, Dictionairy.Length), 1);
	}

	//---------------------------------------------------------------------------

	public string CreateRandomLicensePlate()
	{
		// Builds a plate as a prefix of at least three characters, a space, two random characters,
		// a space and three random characters; a two-letter prefix gets one leading space, so
		// every plate has at least ten characters.
		string[] asLicensePlateCities = LicensPlateCities.Split('\n');

		string sLicensePlate = asLicensePlateCities[UnityEngine.Random.Range(0, asLicensePlateCities.Length)].Trim();

		// Ensure that plate prefix is at least 3 characters
		while(sLicensePlate.Length < 3)
		{
			sLicensePlate = " " + sLicensePlate;
		}

		sLicensePlate += " ";
		for(int i=0; i<2; ++i)
		{
			sLicensePlate += RandomCha();
		}

		sLicensePlate += " ";

		for(int i=0; i<3; ++i)
		{
			sLicensePlate += RandomCha();
		}

		return sLicensePlate;
	}

	//---------------------------------------------------------------------------

	public float CreatePrice(TVehicle xVehicle)
	{
		// Mileage is passed to eMath.Blend with the 75000 and 250000 km bounds and the 1.0 and 0.5
		// factors; this factor is then scaled by condition and a random 0.7 to 1.2 before it sets
		// the price.
		float fConditionFactor			= eMath.Blend((float)xVehicle.m_fKm, 75000, 250000, 1.0f, 0.5f, true);
		float fUpgradePriceDifference 	= 0;
		foreach(TVehicleUpgrade xUpgrade in xVehicle.m_axUpgrade)
		{
			// Each level the upgrade has reached adds 70% of that level's price; an upgrade at
			// level 2 with level prices 100 and 200 adds 210.
			for(int i = 0; i < xUpgrade.m_iLevel; ++i)
			{
				fUpgradePriceDifference += xUpgrade.m_xUpgrade.Levels[i].Price * 0.7f;
			}
		}

		fConditionFactor *= xVehicle.m_fCondition;

		// Add some randomness
		fConditionFactor *=  UnityEngine.Random.Range(0.7f, 1.2f);

		// The combined factor places the price within the template's PriceRange, and the upgrade
		// value is scaled by the same factor, so worn vehicles get less for their upgrades too.
		float fTemp = eMath.Blend(fConditionFactor, 0, 1, xVehicle.m_xVehicle.PriceRange.x, xVehicle.m_xVehicle.PriceRange.y, false);

		return fTemp + fUpgradePriceDifference * fConditionFactor;
	}

	//---------------------------------------------------------------------------

	public void SetupRandomVehicle(TVehicle xVehicle)
	{
		xVehicle.m_sLicensePlate			= CreateRandomLicensePlate();

		// The integer range excludes 8, so the age is 1 to 7 years and the mileage is that age
		// times 25000 to 74999 km.
		int iRandomAge						= UnityEngine.Random.Range(1, 8);
		xVehicle.m_iYear					= 2017 - iRandomAge;
		xVehicle.m_fKm						= iRandomAge * UnityEngine.Random.Range(25000, 75000);
		xVehicle.m_fCondition				= UnityEngine.Random.Range(0.1f, 1.0f);
		// Maintenance condition follows the overall condition within plus or minus 50%, clamped to
		// 0..1.
		xVehicle.m_fMaintenanceCondition	= Mathf.Clamp(xVehicle.m_fCondition * UnityEngine.Random.Range(0.5f, 1.5f), 0f, 1f);
		xVehicle.m_fMaintenance				= UnityEngine.Random.Range(0.1f, 0.6f);
		// Chassis wear is drawn between the condition and 1, so it is never below the condition
		// value.
		xVehicle.m_fChassisWear				= UnityEngine.Random.Range(xVehicle.m_fCondition, 1.0f);
		// Shop expiry: the offer stays for 1 to 4 game days, after which CreateAvailableVehicles
		// drops it.
		xVehicle.m_xDate					= MainGame.me.Game.Time.AddDays(UnityEngine.Random.Range(1, 5));

		foreach(TVehicleUpgrade xVehicleUpgrade in xVehicle.m_axUpgrade)
		{
			// Levels run from 0 to m_iMaxLevel minus one, since the integer range excludes its
			// upper bound.
			xVehicleUpgrade.m_iLevel		= UnityEngine.Random.Range(0, xVehicleUpgrade.m_iMaxLevel);
		}

		// The price must be set after the mileage, condition and upgrade levels above, because
		// CreatePrice reads all of them.
		xVehicle.m_fPrice					= CreatePrice(xVehicle);
		// Daily rent is the price times 0.5 to 1.2, spread over 12 times 31 days and rounded up; a
		// price of 37200 with factor 1.0 gives 100 per day.
		xVehicle.m_fRentPrice				= Mathf.Ceil(xVehicle.m_fPrice * UnityEngine.Random.Range(0.5f, 1.2f) / 12 / 31);		// Random daily rent
	}
	
	//---------------------------------------------------------------------------

	public void CreateAvailableVehicles()
	{
		for(int i=0; i<m_axAvailable.Count; ++i)
		{
			TVehicle lxVehicle = m_axAvailable[i];

			// Each stock entry is dropped when its expiry has passed, or otherwise at random with
			// about a 10% chance per call.
			if(lxVehicle.m_xDate < MainGame.me.Game.Time ||
			   UnityEngine.Random.Range(0f, 1f) > 0.9f)
			{
				lxVehicle.Destroy();
				// The post-decrement keeps the index on the element that moved into the freed
				// slot, so no entry is skipped.
				m_axAvailable.RemoveAt(i--);
			}
		}

		if(m_axAvailable.Count > 20)
		{
			return;
		}

		// Tops the stock back up to 20 plus 1 to 4 extra; with 15 left and a roll of 3, 8 vehicles
		// are created and the stock becomes 23.
		int iNumToCreate = 20 - m_axAvailable.Count + UnityEngine.Random.Range(1, 5);

		List<Vehicle> axCandidates = new List<Vehicle>();
		foreach(Vehicle moVehicle in Vehicles)
		{
			// Don't show Sky Bridge vehicles
			if(moVehicle.m_xGameVehicle.TaskType == ETaskType.SkyBridge)
			{
				continue;
			}

			// Each model gets at least 2 entries in the weighted pool, plus up to
			// ShopProbability*10 more, so a higher ShopProbability means more draws.
			int iNumEntries = 2 + (int)UnityEngine.Random.Range(0, moVehicle.ShopProbability * 10);
			for(int i=0; i < iNumEntries; ++i)
			{
				axCandidates.Add(moVehicle);
			}
		}

		// With no model for the shop (none, or only Sky Bridges) the stock stays empty.
		for(int i = 0; i < iNumToCreate && axCandidates.Count > 0; ++i)
		{
			// Picks from the weighted pool with replacement, so the same model can appear several
			// times in one restock.
			int iVehicle		= UnityEngine.Random.Range(0, axCandidates.Count);
			Vehicle moVehicle	= DuplicateVehicle(axCandidates[iVehicle]);
			// Shop copies stay hidden; they are only shown once bought or rented.
			moVehicle.Hide();
			SetupRandomVehicle(moVehicle.m_xGameVehicle);
			// The object name joins the template name and the trimmed plate, which makes copies of
			// the same model easy to tell apart.
			moVehicle.name		= axCandidates[iVehicle].name + " " + moVehicle.m_xGameVehicle.m_sLicensePlate.Trim();
			m_axAvailable.Add(moVehicle.m_xGameVehicle);
		}
	}

	//---------------------------------------------------------------------------

	public Vehicle DuplicateVehicle(Vehicle xSource)
	{
		// Returns a registered copy of a template or vehicle, parented under this manager, with
		// new ids and without driver or service staff.
		Vehicle lxVehicle = (Vehicle)Vehicle.Instantiate(xSource);

		// Only a template without a source id records its own id, so copies remember which
		// template they came from.
		if(string.IsNullOrEmpty(xSource.m_sSourceGuid))
		{
			lxVehicle.m_sSourceGuid			= xSource.m_xLinkId.m_sId;
		}

		// The copy gets a new random id of the same type, so saves do not confuse it with the
		// template.
		lxVehicle.m_xLinkId					= TLinkId.CreateRandomTLinkId(xSource.m_xLinkId.m_sType);
		// Clears the staff copied from the source, so the new vehicle does not share the source's
		// driver or service worker.
		lxVehicle.m_xGameVehicle.m_xPersonnelDriver = null;
		lxVehicle.m_xGameVehicle.m_xPersonnelService = null;

		lxVehicle.m_xGameVehicle.ImportUpdates(xSource);

		lxVehicle.transform.SetParent(this.transform);

		// Update all TaskCargos
		{
			// The true argument includes inactive children, so cargo slots on hidden parts also
			// get new ids.
			TaskCargo[] axTaskCargos = lxVehicle.GetComponentsInChildren<TaskCargo>(true);
			if(axTaskCargos != null)
			{
				for(int i=0; i < axTaskCargos.Length; ++i)
				{
					TaskCargo lxTaskCargo	= axTaskCargos[i];
					// Records the cloned id as the source id before replacing it with a new random
					// id of the same type.
					lxTaskCargo.m_sSourceGuid			= lxTaskCargo.m_xLinkId.m_sId;
					lxTaskCargo.SetId(TLinkId.CreateRandomTLinkId(lxTaskCargo.m_xLinkId.m_sType));
				}
			}
		}

		// Update all VehicleSwitches
		{
			VehicleSwitch[] axVehicleSwitches = lxVehicle.GetComponentsInChildren<VehicleSwitch>(true);
			if(axVehicleSwitches != null)
			{
				for(int i=0; i < axVehicleSwitches.Length; ++i)
				{
					VehicleSwitch lxVehicleSwitch = axVehicleSwitches[i];
					// Same id handling as the cargo slots, applied to the vehicle's switch
					// components.
					lxVehicleSwitch.m_sSourceGuid			= lxVehicleSwitch.m_xLinkId.m_sId;
					lxVehicleSwitch.SetId(TLinkId.CreateRandomTLinkId(lxVehicleSwitch.m_xLinkId.m_sType));
				}
			}
		}

		// Registering lets the save system write this copy and find it again by id in LinkData.
		TSaveLoadManager.Register(lxVehicle);

		return lxVehicle;
	}

	//---------------------------------------------------------------------------

	public Vehicle CreateVehicle(ETaskType eType)
	{
		// Create list of valid vehicles
		List<Vehicle> axCandidates = new List<Vehicle>();
		foreach(Vehicle moCandidate in Vehicles)
		{
			if(moCandidate.m_xGameVehicle.TaskType == eType)
			{
				axCandidates.Add(moCandidate);
			}
		}

		// Make sure that it is a valid list
		if(axCandidates.Count == 0)
		{
			// No template has the requested task type, so nothing is created and the caller gets
			// null.
			return null;
		}

		// Create a random vehicle from list
		Vehicle moTemplateVehicle	= axCandidates[UnityEngine.Random.Range(0, axCandidates.Count)];
		// Unlike shop stock, this copy is not hidden and is not added to either list; the caller
		// decides what to do with it.
		Vehicle moVehicle			= DuplicateVehicle(moTemplateVehicle);
		SetupRandomVehicle(moVehicle.m_xGameVehicle);
		moVehicle.name				= moTemplateVehicle.name + " " + moVehicle.m_xGameVehicle.m_sLicensePlate.Trim();
		return moVehicle;
	}

	//---------------------------------------------------------------------------

	public void UpdateUI()
	{
		// Update FormList forms if currently visible
		FormManager.me.formList.Refresh("Vehicles");
		// Both list forms and the properties form are refreshed after every change to the lists or
		// a vehicle's status.
		FormManager.me.formList.Refresh("AvailableVehicles");

		// Update FormProperties if visible
		FormManager.me.formVehicleProperties.Refresh();
	}

	//---------------------------------------------------------------------------

	public void VehicleBuy(TVehicle xVehicle, ParkingSpace xSpace)
	{
		// Moves the vehicle from the shop stock into the owned list before paying, so the ledger
		// and the UI refresh see it as owned.
		xVehicle.m_bOwned	= true;
		m_axAvailable.Remove(xVehicle);
		m_axVehicle.Add(xVehicle);
		// Funds were checked when VehicleBuyQuery opened the confirm. The game-over check below runs
		// after the payment.
		MainGame.me.Game.Pay(xVehicle.m_fPrice);
		MainGame.me.ledger.BuyVehicle(xVehicle, xVehicle.m_fPrice);
		FormManager.me.formVehicleProperties.Hide();
		// Makes the shop copy visible; the next-frame park then puts it in the space chosen by
		// VehicleBuyQuery.
		xVehicle.m_xVehicle.Show();

		FormManager.me.formWarning.Show(LocalizationManager.L("Vehicle bought"), LocalizationManager.L("XIsAvailable", xVehicle.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Info);

		// Check for game over
		MainGame.me.CheckGameOver(false);

		// Refresh any visible UI
		UpdateUI();

		// Delay moving the vehicle 1 frame to make sure that it is first activated
		MainGame.me.DelayUpdateFrame(() =>
			{
				// The parking space was found at query time and is not checked again when the
				// confirm callback arrives.
				xSpace.Park(xVehicle);
				MainGame.me.ActivateParkingCamera(xVehicle.m_xVehicle.transform, false);
			}, 1);
	}

	//---------------------------------------------------------------------------

	public void VehicleBuyQuery(TVehicle xVehicle)
	{
		// Purchase happens in three steps: funds, then a free space of the right size for new
		// vehicles, then a confirm dialog; only a Yes answer calls VehicleBuy.
		if(!MainGame.me.Game.CanPay(xVehicle.m_fPrice))
		{
			// The shown amount is cast to int, so any fraction of the price is cut off in the
			// message.
			FormManager.me.formWarning.Show(LocalizationManager.L("Buy"), LocalizationManager.L("NoFundsForBuyX", eMath.NumToCurrency((int)xVehicle.m_fPrice), string.Empty, string.Empty, string.Empty), EWarningType.Error);
			return;
		}

		ParkingSpace xSpace = MainGame.me.FindParkingSpace(xVehicle.VehicleSize, EParkingUsage.NewVehicles);
		if(xSpace == null)
		{
			FormManager.me.formWarning.Show(LocalizationManager.L("No parking"), LocalizationManager.L("NoParkingAvailableSizeX", LocalizationManager.L(xVehicle.VehicleSize.ToString()), string.Empty, string.Empty, string.Empty), EWarningType.Error);
			return;
		}

		FormManager.me.formQuery.Show(LocalizationManager.L("Buy"), LocalizationManager.L("ConfirmBuyXForY", xVehicle.ToString(), eMath.NumToCurrency((int)xVehicle.m_fPrice), string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleBuy(xVehicle, xSpace);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void VehicleRent(TVehicle xVehicle, ParkingSpace xSpace)
	{
		// A rented vehicle counts as owned and sits in the owned list; only the first day's rent
		// is paid here, and UpdateDay charges the following days.
		xVehicle.m_bOwned	= true;
		xVehicle.m_bRented	= true;
		MainGame.me.Game.Pay(xVehicle.m_fRentPrice);
		MainGame.me.ledger.RentVehicle(xVehicle, xVehicle.m_fRentPrice);
		m_axAvailable.Remove(xVehicle);
		m_axVehicle.Add(xVehicle);
		FormManager.me.formVehicleProperties.Hide();
		xVehicle.m_xVehicle.Show();

		FormManager.me.formWarning.Show(LocalizationManager.L("Vehicle rented"), LocalizationManager.L("XAvailableRentForY", xVehicle.ToString(), eMath.NumToCurrency((int)xVehicle.m_fRentPrice), string.Empty, string.Empty), EWarningType.Info);

		// Check for game over
		MainGame.me.CheckGameOver(false);

		// Refresh any visible UI
		UpdateUI();

		// Delay moving the vehicle 1 frame to make sure that it is first activated
		MainGame.me.DelayUpdateFrame(() =>
			{
				xSpace.Park(xVehicle);
				MainGame.me.ActivateParkingCamera(xVehicle.m_xVehicle.transform, false);
			}, 1);
	}

	//---------------------------------------------------------------------------

	public void VehicleRentQuery(TVehicle xVehicle)
	{
		// Mirrors VehicleBuyQuery but checks the daily rent instead of the full price.
		if(!MainGame.me.Game.CanPay(xVehicle.m_fRentPrice))
		{
			FormManager.me.formWarning.Show(LocalizationManager.L("Rent"), LocalizationManager.L("NoFundsForRentX", eMath.NumToCurrency((int)xVehicle.m_fRentPrice), string.Empty, string.Empty, string.Empty), EWarningType.Error);
			return;
		}

		ParkingSpace xSpace = MainGame.me.FindParkingSpace(xVehicle.VehicleSize, EParkingUsage.NewVehicles);
		if(xSpace == null)
		{
			FormManager.me.formWarning.Show(LocalizationManager.L("No parking"), LocalizationManager.L("NoParkingAvailableSizeX", LocalizationManager.L(xVehicle.VehicleSize.ToString()), string.Empty, string.Empty, string.Empty), EWarningType.Error);
			return;
		}

		FormManager.me.formQuery.Show(LocalizationManager.L("Rent"), LocalizationManager.L("ConfirmRentXForY", xVehicle.ToString(), eMath.NumToCurrency((int)xVehicle.m_fRentPrice), string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleRent(xVehicle, xSpace);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void VehicleReject(TVehicle xVehicle)
	{
		// Rejecting discards the shop offer, removing both the object and its stock entry, without
		// any payment.
		xVehicle.Destroy();
		m_axAvailable.Remove(xVehicle);

		// Check for game over
		MainGame.me.CheckGameOver(false);

		FormManager.me.formVehicleProperties.Hide();

		// Refresh any visible UI
		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleSell(TVehicle xVehicle)
	{
		// The payout is read from the price after Delete has run, which takes half the stored
		// price rounded down; a price of 12345 pays 6172.
		xVehicle.Delete();

		// The same floored half-price is computed again for the ledger and the message, so all
		// three show the same amount.
		MainGame.me.Game.Earn(Mathf.Floor(xVehicle.m_fPrice * 0.5f));
		MainGame.me.ledger.SellVehicle(xVehicle, Mathf.Floor(xVehicle.m_fPrice * 0.5f));

		FormManager.me.formVehicleProperties.Hide();

		FormManager.me.formWarning.Show(LocalizationManager.L("Vehicle sold"), LocalizationManager.L("XSoldForY", xVehicle.ToString(), eMath.NumToCurrency(Mathf.FloorToInt(xVehicle.m_fPrice * 0.5f)), string.Empty, string.Empty), EWarningType.Info);

		// Refresh any visible UI
		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleSellQuery(TVehicle xVehicle)
	{
		FormManager.me.formQuery.Show(LocalizationManager.L("Sell"), LocalizationManager.L("ConfirmSellXForY", xVehicle.ToString(), eMath.NumToCurrency(Mathf.FloorToInt(xVehicle.m_fPrice * 0.5f)), string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleSell(xVehicle);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void VehicleReturn(TVehicle xVehicle)
	{
		// The ledger is written first, while the vehicle still holds its state; a return pays
		// nothing back, as the zero amount in the message shows.
		MainGame.me.ledger.ReturnVehicle(xVehicle);

		xVehicle.Delete();

		FormManager.me.formVehicleProperties.Hide();

		FormManager.me.formWarning.Show(LocalizationManager.L("Vehicle returned"), LocalizationManager.L("XReturnedYRent", xVehicle.ToString(), eMath.NumToCurrency(0L), string.Empty, string.Empty), EWarningType.Info);

		// Check for game over
		MainGame.me.CheckGameOver(false);

		// Refresh any visible UI
		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleReturnQuery(TVehicle xVehicle)
	{
		// A vehicle whose rent is due cannot be returned; the player only gets a warning and no
		// confirm dialog.
		if(xVehicle.m_eStatus == EVehicleStatus.RentDue)
		{
			FormManager.me.formWarning.Show(LocalizationManager.L("Return"), LocalizationManager.L("VehicleRentXDue", xVehicle.ToString(), string.Empty, string.Empty, string.Empty), EWarningType.Warning);
			return;
		}

		FormManager.me.formQuery.Show(LocalizationManager.L("Return"), LocalizationManager.L("ConfirmReturnXRentY", xVehicle.ToString(), eMath.NumToCurrency(0L), string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleReturn(xVehicle);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public TVehicle VehicleFind(Vector3 vPos, ETaskType eType)
	{
		// Finds the nearest owned vehicle that is parked and has the given task type, or null when
		// none qualifies.
		TVehicle lxVehicle			= null;
		float lfgDistance			= 0;

		foreach(TVehicle lxTVehicle in m_axVehicle)
		{
			if(lxTVehicle.m_eStatus != EVehicleStatus.Parked)
			{
				continue;
			}

			if(lxTVehicle.TaskType != eType)
			{
				continue;
			}

			float lfDistance	= (lxTVehicle.m_xVehicle.transform.position - vPos).magnitude;
			// The null test takes the first match whatever its distance; after that only a
			// strictly shorter distance wins, so ties keep the earlier vehicle.
			if(lxVehicle == null || lfDistance < lfgDistance)
			{
				lfgDistance		= lfDistance;
				lxVehicle		= lxTVehicle;
			}
		}

		return lxVehicle;
	}

	//---------------------------------------------------------------------------

	public void VehicleRefuel(TVehicle xVehicle)
	{
		// Stops the vehicle before starting the refuel task, then marks it Refueling so the UI
		// refresh shows the new status.
		xVehicle.m_xVehicle.StopVehicle();
		xVehicle.StartTask(EVehicleTask.Refuel, "");
		xVehicle.m_eStatus							= EVehicleStatus.Refueling;

		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleRefuelQuery(TVehicle xVehicle)
	{
		FormManager.me.formQuery.Show(LocalizationManager.L("Refuel"), LocalizationManager.L("ConfirmRefuelX", xVehicle.ToString(), string.Empty, string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleRefuel(xVehicle);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void VehicleUpgrade(TVehicle xVehicle, int iUpgrade)
	{
		xVehicle.m_xVehicle.StopVehicle();
		xVehicle.m_eStatus = EVehicleStatus.Upgrade;
		// The upgrade index picks the entry in m_axUpgrade, and its name is passed to the task as
		// the argument.
		xVehicle.StartTask(EVehicleTask.Upgrade, xVehicle.m_axUpgrade[iUpgrade].m_sName);

		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleUpgradeQuery(TVehicle xVehicle, int iUpgrade)
	{
		FormManager.me.formQuery.Show(LocalizationManager.L("Upgrade"), LocalizationManager.L("ConfirmUpgradeX", xVehicle.ToString(), string.Empty, string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleUpgrade(xVehicle, iUpgrade);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void AssignServiceWorker(TVehicle xVehicle)
	{
		// If the vehicle isn't parked, return
		if(xVehicle == null || xVehicle.m_xParkingSpace == null)
		{
			return;
		}

		// Get the service object
		Service lxService	= xVehicle.m_xParkingSpace.transform.GetComponentInParent<Service>();
		// If the service object doesn't exist, return
		if(lxService == null)
		{
			return;
		}

		lxService.m_xGameService.AssignVehicle(xVehicle);
	}
	//---------------------------------------------------------------------------

	public void VehicleMaintenance(TVehicle xVehicle)
	{
		xVehicle.m_xVehicle.StopVehicle();
		xVehicle.m_eStatus = EVehicleStatus.Maintenance;
		xVehicle.StartTask(EVehicleTask.Maintenance, string.Empty);
		// Assign a service worker
		AssignServiceWorker(xVehicle);

		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleMaintenanceQuery(TVehicle xVehicle)
	{
		FormManager.me.formQuery.Show(LocalizationManager.L("Maintenance"), LocalizationManager.L("ConfirmMaintenanceX", xVehicle.ToString(), string.Empty, string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleMaintenance(xVehicle);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void VehicleCancelTask(TVehicle xVehicle)
	{
		// Cancelling puts the vehicle back to Parked, cancels the current task and frees its
		// service worker.
		xVehicle.m_eStatus = EVehicleStatus.Parked;
		xVehicle.m_xTask.CancelTask(xVehicle);
		
		xVehicle.UnassignVehicleService();

		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleManualTask(TVehicle xVehicle)
	{
		xVehicle.m_eStatus = EVehicleStatus.Parked;
		// Finishes the current task at once through TaskDone instead of cancelling it; the status
		// and worker handling match VehicleCancelTask.
		xVehicle.m_xTask.TaskDone(xVehicle);

		xVehicle.UnassignVehicleService();

		UpdateUI();
	}

	//---------------------------------------------------------------------------

	public void VehicleCancelTaskQuery(TVehicle xVehicle, int iUpgrade)
	{
		// The dialog shows the current task's info string so the player sees what will be
		// cancelled.
		FormManager.me.formQuery.Show(LocalizationManager.L("Cancel task"), LocalizationManager.L("ConfirmCancelVehicleTask", xVehicle.ToString(), xVehicle.m_xTask.GetInfoString(false), string.Empty, string.Empty), LocalizationManager.L("Yes"), LocalizationManager.L("No"), (bool bOk) =>
			{
				if(bOk)
				{
					VehicleCancelTask(xVehicle);
				}
			}, false, true);
	}

	//---------------------------------------------------------------------------

	public void DriveToParking(TVehicle vehicle, EParkingUsage parkingUsage)
	{
		if(vehicle == null)
			return;
		
		// If the vehicle needs to go to parking type X and the vehicle's parking type is already X, leave it
		if(vehicle.m_xParkingSpace != null && vehicle.m_xParkingSpace.m_xParking.Usage == parkingUsage)
			return;
		
		ParkingSpace parkingSpace = MainGame.me.FindParkingSpace(vehicle.VehicleSize, parkingUsage);
		if(parkingSpace != null)
		{
			// Start and end directions are used so the vehicle leaves along its heading and enters
			// the space facing its forward axis, over 5 and 3 units.
			TRoadNavigationSettings settings = new TRoadNavigationSettings();

			settings.m_bUseStartDirection = true;
			settings.m_bUseEndDirection = true;
			settings.m_vEndDirection = parkingSpace.transform.forward;

			settings.m_fStartDirectionLength = 5;
			settings.m_fEndDirectionLength = 3;
			settings.m_fUseDirectPath = 0;

			AIVehicle lxAIVehicle = vehicle.m_xVehicle.m_xAIVehicle;
			lxAIVehicle.m_xGameAIVehicle.m_bReverse = false;

			// Unpark the vehicle if it is parked
			if(vehicle.m_xParkingSpace != null)
			{
				// The old space is freed before the new one is claimed, so the vehicle is never
				// linked to two spaces.
				vehicle.m_xParkingSpace.Unpark();
			}

			// Both links are set before driving starts, so the space is taken while the vehicle is
			// still on the road.
			parkingSpace.m_xParkedVehicle	= vehicle;
			vehicle.m_xParkingSpace			= parkingSpace;
			// The vehicle counts as Outside until it arrives.
			vehicle.m_eStatus				= EVehicleStatus.Outside;

			lxAIVehicle.NavigateTo(MainGame.PutOnGround(parkingSpace.transform.position, true), settings);
			// Set after NavigateTo so the AI treats this trip as a custom route.
			lxAIVehicle.m_xGameAIVehicle.m_bCustomNavigate = true;
		}
		else
		{
			Debug.LogError("No parking place at [" + parkingUsage.ToString() + "] for [" + vehicle.m_xVehicle.name + "]", vehicle.m_xVehicle);
		}
	}

	//---------------------------------------------------------------------------

	public void UpdateDay()
	{
		// Daily tick: restock and refresh the UI first, then settle rent and update upgrade
		// factors for every owned vehicle.
		CreateAvailableVehicles();
		UpdateUI();

		// Update all owned vehicles
		foreach(TVehicle lxVehicle in m_axVehicle)
		{
			if(lxVehicle.m_bRented)
			{
				// If the player can pay, pay for this day
				if(MainGame.me.Game.CanPay(lxVehicle.m_fRentPrice))
				{
					// If the vehicle is late on the rent due to the player not being able to pay for it, reset it to outside or parked
					if(lxVehicle.m_eStatus == EVehicleStatus.RentDue)
					{
						if(lxVehicle.m_xParkingSpace != null)
						{
							lxVehicle.m_eStatus = EVehicleStatus.Parked;
						}
						else
						{
							lxVehicle.m_eStatus = EVehicleStatus.Outside;
						}
					}

					MainGame.me.Game.Pay(lxVehicle.m_fRentPrice);
					MainGame.me.ledger.PayVehicleRent(lxVehicle, lxVehicle.m_fRentPrice);
				}
				else
				{
					// Failure to pay the rent for this vehicle will mark the vehicle as rent due and remove its driver and service assignments
					lxVehicle.m_eStatus = EVehicleStatus.RentDue;
					// A vehicle whose rent is due loses its driver and service worker until a
					// later day when the rent can be paid.
					lxVehicle.UnassignVehicleDriving();
					lxVehicle.UnassignVehicleService();
				}
			}

			// Runs for every owned vehicle, rented or bought.
			lxVehicle.m_xVehicle.UpdateUpgradeFactors();
		}
	}

	//---------------------------------------------------------------------------

	public void Clear()
	{
		// Deletes the first owned vehicle until the list is empty, stopping after at most 1000
		// passes; the Clear below then empties whatever is left.
		for (int lTry = 0; lTry < 1000; ++lTry)
		{
			if(m_axVehicle.Count == 0)
				break;

			m_axVehicle[0].Delete();
		}
		m_axVehicle.Clear();

		// Each shop offer is deleted and the stock list is emptied afterwards.
		foreach(TVehicle lxVehicle in m_axAvailable)
		{
			lxVehicle.Delete();
		}
		m_axAvailable.Clear();
	}

	//---------------------------------------------------------------------------

	void Start()
	{
		// Registers the manager with the save system before any reset, so it takes part in saving
		// either way.
		TSaveLoadManager.Register(this);

		// Setting driver and service to null to avoid them being initialized
		if(!loaded)
		{
			// Without loaded data, the templates lose any staff links and both lists start empty.
			foreach (Vehicle myVehicle in Vehicles)
			{
				myVehicle.m_xGameVehicle.m_xPersonnelDriver = null;
				myVehicle.m_xGameVehicle.m_xPersonnelService = null;
			}
			
			Clear();
		}
	}

	//---------------------------------------------------------------------------

	void Update()
	{
		// Update all owned vehicles
		float lfDeltaTime = MainGame.me.Game.GetDeltaTime;
		foreach(TVehicle lxVehicle in m_axVehicle)
		{
			lxVehicle.Update(lfDeltaTime);
		}

		// Rebuilds the list of driving AI vehicles from every AI company each frame.
		m_axAIVehicle.Clear();
		foreach(AICompany moAICompany in MainGame.me.AICompany)
		{
			foreach(Vehicle myVehicle in moAICompany.m_axVehicle)
			{
				if(myVehicle.m_xAIVehicle.m_xGameAIVehicle.m_bDriving)
				{
					m_axAIVehicle.Add(myVehicle);
				}
			}
		}
	}

	//---------------------------------------------------------------------------

	public void LoadData(VehicleManagerData vehicleManagerData)
	{
	}
	
	//---------------------------------------------------------------------------
	
	public void LinkData(TGameState gameState, VehicleManagerData vehicleManagerData)
	{
		// Rebuilds the owned list from saved ids; an id with no matching vehicle is logged and
		// skipped, so the list may come out shorter than the save.
		m_axVehicle.Clear();
		for(int iVehicle=0; iVehicle<vehicleManagerData.vehicleGuids.Count; ++iVehicle)
		{
			Vehicle lxVehicle = gameState.GetItemForGuid<Vehicle>(vehicleManagerData.vehicleGuids[iVehicle], null);
			if(lxVehicle != null)
			{
				m_axVehicle.Add(lxVehicle.m_xGameVehicle);
			}
			else
			{
				Debug.LogError("Could not find owned Vehicle (" + vehicleManagerData.vehicleGuids[iVehicle] + ")");
			}
		}

		// The shop stock is restored the same way from its own id list.
		m_axAvailable.Clear();
		for(int iVehicle=0; iVehicle<vehicleManagerData.availableGuids.Count; ++iVehicle)
		{
			Vehicle lxVehicle = gameState.GetItemForGuid<Vehicle>(vehicleManagerData.availableGuids[iVehicle], null);
			if(lxVehicle != null)
			{
				m_axAvailable.Add(lxVehicle.m_xGameVehicle);
			}
			else
			{
				Debug.LogError("Could not find available Vehicle (" + vehicleManagerData.availableGuids[iVehicle] + ")");
			}
		}

		// Marks the manager as filled from a save so Start does not clear these lists.
		loaded = true;
	}

	//---------------------------------------------------------------------------

	public VehicleManagerData GetSaveData()
	{
		VehicleManagerData savedData;
		
		savedData = new VehicleManagerData();
		// Writes the format version as 0 together with the ids of owned and shop vehicles.
		savedData.version = 0;
		
		savedData.vehicleGuids = new List<string>();
		for(int iVehicle=0; iVehicle<m_axVehicle.Count; ++iVehicle)
		{
			// Stores the scene vehicle's link id, the same id LinkData looks up again through
			// GetItemForGuid.
			savedData.vehicleGuids.Add(m_axVehicle[iVehicle].m_xVehicle.m_xLinkId.m_sId);
		}
		
		savedData.availableGuids = new List<string>();
		for(int iVehicle=0; iVehicle<m_axAvailable.Count; ++iVehicle)
		{
			savedData.availableGuids.Add(m_axAvailable[iVehicle].m_xVehicle.m_xLinkId.m_sId);
		}
		
		return savedData;
	}
}

//---------------------------------------------------------------------------

[Serializable]
public class SaveVehicle
{
	/// <summary>
	/// The XmlElement attribute writes this field as an element named Vehicle instead of the field
	/// name.
	/// </summary>
	[XmlElement("Vehicle")]
	public TVehicle	m_xGameVehicle		= null;
	/// <summary>
	/// Defaults to a link of type Vehicle with an empty id until one is assigned.
	/// </summary>
	public TLinkId	m_xLinkId			= new TLinkId("Vehicle", "");
}
