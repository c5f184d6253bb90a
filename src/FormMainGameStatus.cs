/*
 * Shows the player's money, date, clock, game speed, XP and level in a status bar, plus an icon
 * for the player character's current station. Per-frame updates only rewrite a text when its
 * watched value differs from the cached one. The station icons and the XP slider are set on every
 * call. Initialize finds the child widgets once, and UpdateInfo does nothing until it has run.
 * Show and Hide slide the bar in and out. The button handlers change game speed or time only while
 * the tutorials allow those controls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FormMainGameStatus : MonoBehaviour
{
	/// <summary>
	/// Set by Show and cleared by Hide. Start reads it to decide whether the bar stays active.
	/// </summary>
	private bool 				m_bShown 		= false;

	private TextMeshProUGUI 	m_xTextMoney;
	private TextMeshProUGUI 	m_xTextTime;
	private TextMeshProUGUI 	m_xTextSpeed;
	
	
	/// <summary>
	/// The starting values lie outside the game's normal range, so the first UpdateInfo differs on
	/// every field and fills all the texts.
	/// </summary>
	private double				moneyPrev 		= -99999;
				
	private int					timeMinutesPrev = -9999;
	
	private float				speedPrev 		= -9999;

	/// <summary>
	/// Cached along with speedPrev because the speed text depends on both values.
	/// </summary>
	private bool				waitForNextTaskPrev;

	private TextMeshProUGUI 	m_xTextDate;
	private int					datePrev = -9999;

	private TextMeshProUGUI 	m_xTextXP;
	private TextMeshProUGUI 	m_xTextLevel;
	private Image				m_xImgPlayer;
	private Image				m_xImgDriving;
	private Image				m_xImgService;
	private Image				m_xImgRefueling;
	
	private Slider				m_xSliderXP;

	private int					xpPrev = -9999;
	private int					levelPrev = -9999;

	/// <summary>
	/// Money is redrawn when the currency type changes, even if the amount is the same. That lets a
	/// currency switch re-format the text.
	/// </summary>
	private ECurrencyType 		lastCurrencyType;




	/// <summary>
	/// Called from Update every frame and once from Show. Each block compares the live value with
	/// its cached copy, writes the text, then stores the new value.
	/// </summary>
	public void UpdateInfo()
	{
		// m_xTextMoney is assigned first in Initialize, so a null here means the widgets have not
		// been looked up yet.
		if( m_xTextMoney == null )
			return;

		if( MainGame.me.Game.Money != moneyPrev || 
			MainGame.me.Game.currencyType != lastCurrencyType )
		{
			// The amount is cast to int for display, so a fractional balance is shown truncated.
			m_xTextMoney.text = eMath.NumToCurrency( (int)MainGame.me.Game.Money );
			moneyPrev = MainGame.me.Game.Money;

			lastCurrencyType = MainGame.me.Game.currencyType;
		}

		if( datePrev != MainGame.me.Game.Time.Day )
		{
			m_xTextDate.text = eMath.Date( MainGame.me.Game.Time );
			// Only the day number is cached. A date with the same day in another month would not
			// refresh the text.
			datePrev = MainGame.me.Game.Time.Day;
		}

		// Hour and minute are compared as minutes of the day, so a jump of whole hours refreshes too.
		if( timeMinutesPrev != MainGame.me.Game.Time.Hour * 60 + MainGame.me.Game.Time.Minute )
		{
			m_xTextTime.text = MainGame.me.Game.Time.ToString( "HH:mm" );
			timeMinutesPrev = MainGame.me.Game.Time.Hour * 60 + MainGame.me.Game.Time.Minute;
		}

		if( speedPrev != MainGame.me.Game.GetCurrentSpeed() || waitForNextTaskPrev != MainGame.me.m_bWaitUntilNextTask )
		{
			// While waiting for the next task, "00" is shown in place of the "x" multiplier text,
			// such as "x2".
			if( MainGame.me.m_bWaitUntilNextTask == false )
			{
				m_xTextSpeed.text = "x" + (int)MainGame.me.Game.GetCurrentSpeed();
			}
			else
			{
				m_xTextSpeed.text = "00";
			}

			speedPrev = MainGame.me.Game.GetCurrentSpeed();
			waitForNextTaskPrev = MainGame.me.m_bWaitUntilNextTask;
		}

		if( xpPrev != MainGame.me.Game.XP )
		{
			m_xTextXP.text = eMath.Num( MainGame.me.Game.XP ) + " XP";
			xpPrev = MainGame.me.Game.XP;
		}

		if( levelPrev != MainGame.me.Game.Level )
		{
			m_xTextLevel.text = LocalizationManager.L( "LevelReadout", MainGame.me.Game.Level.ToString() );
			levelPrev = MainGame.me.Game.Level;
		}


		TPersonnel xPersonnel = PersonnelManager.me.m_xPlayer;

		// Each image is tied to one station value, so at most one icon is active at a time. For
		// any other station, none are.
		m_xImgPlayer.gameObject.SetActive( xPersonnel.m_eStation == EStation.None );
		m_xImgDriving.gameObject.SetActive( xPersonnel.m_eStation == EStation.Driving );
		m_xImgService.gameObject.SetActive( xPersonnel.m_eStation == EStation.Service );
		m_xImgRefueling.gameObject.SetActive( xPersonnel.m_eStation == EStation.GasStation );

		// Level progress is scaled by 100 before it is set on the slider.
		m_xSliderXP.value = 100 * MainGame.me.Game.GetLevelProgress();
	}



	public void Show()
	{
		this.Initialize();

		// The slide-in is replayed when the bar is hidden, inactive, or still in a transition.
		// Calling Show again on a bar that is fully shown does not restart the animation.
		if( m_bShown == false || gameObject.activeSelf == false || UITransitionManager.me.isInTransition( gameObject ) == true )
		{
			m_bShown = true;
			UITransitionManager.AddTransition( gameObject, EUITransitionType.SlideIn, 0, -200, 0.25f );
		}
		// Refreshes straight away, so the bar does not show stale values while it slides in.
		UpdateInfo();

		m_bShown = true;
	}

	public void Hide()
	{
		// The slide-out only runs when the bar was shown. Hide on a hidden bar only clears the
		// flag.
		if( m_bShown == true )
		{
			UITransitionManager.AddTransition( gameObject, EUITransitionType.SlideOut, 0, -200, 0.25f );
		}

		m_bShown = false;
	}

	/// <summary>
	/// Pausing is refused while a vehicle or jet bridge is being controlled directly, as well as
	/// when the tutorial blocks the controls.
	/// </summary>
	public void OnGamePause()
	{
		if( TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() &&
			Vehicle.m_xActiveVehicle == null &&
			SkyBridge.m_xActiveJetBridge == null )
		{
			MainGame.me.Game.SetGameSpeed( EGameSpeed.Pause );
		}
	}

	public void OnSlowDown()
	{
		if( TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() )
			MainGame.me.Game.SlowDown();
	}

	public void OnSpeedUp()
	{
		if( TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() )
			MainGame.me.Game.SpeedUp();
	}

	/// <summary>
	/// All three tutorial gates must allow it. The day is then advanced through the administration
	/// form, as a normal next-day click.
	/// </summary>
	public void OnNextDay()
	{
		if( TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<TasksTutorial>().NextDayControlEnabled() )
		{
			FormManager.me.formAdministration.OnAddDayClick( bYesterday: false, bForceDetails: false );
		}
	}

	public void OnNextTask()
	{
		if( TutorialManager.GetTutorial<ControlsTutorial>().ControlsEnabled() &&
			TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled() )
		{
			MainGame.me.WaitUntilNextTask();
		}
	}

	/// <summary>
	/// Guarded by m_xTextMoney, so repeated calls from Show and Start look up the children only
	/// once.
	/// </summary>
	private void Initialize()
	{
		if( m_xTextMoney != null )
			return;

		// Seeds the currency cache so the first UpdateInfo is not triggered by a currency change
		// alone.
		lastCurrencyType = MainGame.me.Game.currencyType;

		m_xTextMoney 	= transform.FindDeepChild<TextMeshProUGUI>( "textMoney" );
		m_xTextDate 	= transform.FindDeepChild<TextMeshProUGUI>( "textDate" );
		m_xTextTime 	= transform.FindDeepChild<TextMeshProUGUI>( "textTime" );
		m_xTextSpeed 	= transform.FindDeepChild<TextMeshProUGUI>( "textSpeed" );
	
		m_xTextXP 		= transform.FindDeepChild<TextMeshProUGUI>( "textXP" );
		m_xTextLevel 	= transform.FindDeepChild<TextMeshProUGUI>( "textLevel" );
		m_xImgPlayer 	= transform.FindDeepChild<Image>( "imgPlayer" );
		m_xImgDriving 	= transform.FindDeepChild<Image>( "imgDriving" );
		m_xImgService 	= transform.FindDeepChild<Image>( "imgService" );
		m_xImgRefueling = transform.FindDeepChild<Image>( "imgRefueling" );

		m_xSliderXP 	= transform.FindDeepChild<Slider>( "sliderXP" );
	}

	/// <summary>
	/// If Show ran before Start, m_bShown is already true and the bar stays visible. Otherwise it
	/// starts hidden.
	/// </summary>
	private void Start()
	{
		this.Initialize();

		if( m_bShown == false )
			gameObject.SetActive( false );
	}

	private void Update()
	{
		UpdateInfo();
	}
}
