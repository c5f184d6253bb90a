using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The driving HUD: speed, gear, fuel and engine temperature gauges and the warning lamps
/// (EVehicleHudSignal), found by name among its children. A HUD without a lamp simply skips it.
/// </summary>
public class VehicleHud : MonoBehaviour
{
	public VehicleSwitchBoard SwitchBoard;

	/// <summary>
	/// Below this share of the tank the fuel lamp lights.
	/// </summary>
	public float FuelLowLevel = 0.1f;

	private bool m_bInitialized = false;
	private Vehicle m_xVehicle;

	private TextMeshProUGUI m_xTextSpeed;
	private TextMeshProUGUI m_xTextGear;
	private Slider m_xSliderFuel;
	private Slider m_xSliderTemp;
	private Image[] m_axSignal;

	private void Initialize()
	{
		if (m_bInitialized) { return; }
		m_bInitialized = true;

		m_xTextSpeed = transform.FindDeepChild<TextMeshProUGUI>("textSpeed");
		m_xTextGear = transform.FindDeepChild<TextMeshProUGUI>("textGear");
		m_xSliderFuel = transform.FindDeepChild<Slider>("sliderFuel");
		m_xSliderTemp = transform.FindDeepChild<Slider>("sliderTemp");

		// Lamps are named after the signal, e.g. "signalParkingBrake".
		m_axSignal = new Image[(int)EVehicleHudSignal.Count];
		for (int i = 1; i < m_axSignal.Length; i++)
		{
			m_axSignal[i] = transform.FindDeepChild<Image>("signal" + (EVehicleHudSignal)i);
		}
	}

	public void Show()
	{
		Initialize();
		gameObject.SetActive(true);
	}

	public void Hide(bool bInstant)
	{
		if (bInstant || !gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			return;
		}
		UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0, -200, 0.25f);
	}

	public void StartVehicle(Vehicle xVehicle)
	{
		// Shown for every started vehicle: operating only, its switch panel is all that is used.
		Show();
		m_xVehicle = xVehicle;
		SwitchBoard.m_xVehicle = xVehicle;
		UpdateVehicle(xVehicle);
	}

	public void StopVehicle()
	{
		m_xVehicle = null;
		SwitchBoard.m_xVehicle = null;
		SwitchBoard.Hide();
	}

	public void UpdateVehicle(Vehicle xVehicle)
	{
		if (xVehicle != m_xVehicle) { return; }
		TVehicle xGame = xVehicle.m_xGameVehicle;

		m_xTextSpeed.text = ((int)xVehicle.m_fSpeed).ToString();
		m_xTextGear.text = xVehicle.m_iGear < 0 ? "R" : (xVehicle.m_iGear == 0 ? "N" : xVehicle.m_iGear.ToString());
		m_xSliderFuel.maxValue = xVehicle.FuelCapacity;
		m_xSliderFuel.value = xGame.m_fFuel;
		m_xSliderTemp.maxValue = xVehicle.Temp.MaxTemp;
		m_xSliderTemp.value = xGame.m_fEngineTemp;

		bool[] abOn = new bool[m_axSignal.Length];
		abOn[(int)EVehicleHudSignal.ParkingBrake] = xVehicle.m_fHandBrake > 0.0f;
		abOn[(int)EVehicleHudSignal.FuelLowWarning] = xGame.m_fFuel < xVehicle.FuelCapacity * FuelLowLevel;
		// Each incident has the number of its warning lamp.
		if (xGame.m_eIncident != EVehicleIncident.None) { abOn[(int)xGame.m_eIncident] = true; }
		for (int i = 1; i < m_axSignal.Length; i++)
		{
			if (m_axSignal[i] != null) { m_axSignal[i].gameObject.SetActive(abOn[i]); }
		}

		// The switch panel is up while the vehicle's switches are in use.
		if (xGame.m_bEnableSwitchBoard != SwitchBoard.gameObject.activeSelf)
		{
			if (xGame.m_bEnableSwitchBoard) { SwitchBoard.Show(); } else { SwitchBoard.Hide(); }
		}
	}
}
