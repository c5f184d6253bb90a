/*
 * Holds the player's money, level and XP and the in-game clock, and controls game speed. Update
 * ramps the internal speed multiplier toward the target for the chosen EGameSpeed, advances the
 * clock by that scaled time and maps the clock onto the sky. PauseGameSpeed and ResumeGameSpeed
 * lock speed changes and restore the speed that was active before the lock. AddDay jumps to the
 * next morning and runs the daily updates of the managers, which ends by pausing the game.
 * LoadData and GetSaveData copy the persistent fields to and from GameData.
 */
using UnityEngine;
using System;

[Serializable]
public class TGame
{	
	public double Money;
	public int Level = 1;
	public int XP;
	public DateTime Time = DateTime.Now;
	public int day;
    public TOD_Sky timeOfDaySky;

	[HideInInspector]
	public DateTime GameStartTime = DateTime.Now;
	[HideInInspector]
	public float GameplayTime;
	
	[HideInInspector]
	public EGameSpeed	m_eGameSpeed;
	[HideInInspector]
	private float 		m_fGameSpeed = 1.0f;

	private EGameSpeed  m_ePreviousGameSpeed;
	/// <summary>
	/// While true, SetGameSpeed ignores every request.
	/// </summary>
	private bool 		m_bGameSpeedPaused = false;

	[HideInInspector]
	public static int GAME_START_HOUR = 6;
	[HideInInspector]
	public static int GAME_END_HOUR = 22;

	[HideInInspector]
	public ECurrencyType currencyType;

	/// <summary>
	/// Any amount up to and including the balance passes, so a negative amount always passes.
	/// </summary>
	public bool CanPay(double fAmount)
	{
		return (fAmount <= this.Money);
	}
	
	public bool Pay(double fAmount)
	{
		if (!this.CanPay(fAmount))
		{
			return false;
		}

		this.Money -= fAmount;
        Statistics.SetMoney(this.Money, true);
        return true;
	}
	
	public void Earn(double fAmount)
	{
		this.Money += fAmount;
        Statistics.SetMoney(this.Money, true);

        // The amount is cast to int for the message, so 12.9 is shown as 12.
        FormManager.me.formWarning.Show(LocalizationManager.L("YouReceivedX", eMath.NumToCurrency(((int)fAmount)), "", "", ""), "", EWarningType.Info);
    }
	
	
	/// <summary>
	/// Returns the cumulative XP a level needs; a negative argument means the current level. For
	/// example, level 2 needs a total of 4000 XP, and every level from 8 up returns 900000.
	/// </summary>
	public int NextLevelXP(int iLevel = -1) 
	{
		int iL = iLevel >= 0 ? iLevel : this.Level;
		
		switch(iL)
		{
			case 0 : 	return 	0		;
			case 1 : 	return 	1000	;
			case 2 : 	return 	4000	;
			case 3 : 	return 	10000	;
			case 4 : 	return 	25000	;
			case 5 : 	return 	60000	;
			case 6 : 	return 	150000	;
			case 7 : 	return	400000	;
			default: return 	900000;
		}
	}

	/// <summary>
	/// Progress within the current level, from the previous level's threshold to the current one.
	/// For level 3 with 7000 XP: (7000-4000)/(10000-4000)=0.5. From level 9 up both thresholds are
	/// 900000, so the range is 0 and it returns 1.
	/// </summary>
	public float GetLevelProgress()
    {
		int levelStart = NextLevelXP(Level - 1);
		int levelRange = NextLevelXP() - levelStart;
		if (levelRange <= 0)
		{
			return 1f;
		}

        return (float)(XP - levelStart) / (float)levelRange;
    }
	
	public void AddXP(int iXP)
	{
		XP += iXP;
		// Raises at most one level per call, even if the XP passes several thresholds; the XP
		// message is shown only when no level is gained.
		if (this.XP >= this.NextLevelXP())
		{
			this.IncLevel();
		}
		else
		{
            FormManager.me.formWarning.Show(LocalizationManager.L("XPReadout", eMath.Num(iXP), "", "", ""),
			LocalizationManager.L("You received XP."), EWarningType.Info);	
		}
	}
	
	private void IncLevel()
	{
		// Level is capped at 10.
		if (this.Level >= 10) return;
		this.Level++;
        Statistics.SetLevel(this.Level, true);
        if(this.Level == 3)
        {
            MainGame.me.Service.Enable(true);
        }


        FormManager.me.formWarning.Show(LocalizationManager.L("LevelReadout", this.Level.ToString(),"","",""),
		LocalizationManager.L("CongratsOnProgress"), EWarningType.Info);		
		
        FormAnimatedMessage.Create(LocalizationManager.L("New level"));

        if (MainGame.me != null)
        {
            MainGame.me.UpdateLevel();
        }
    }
	
	public float GetDeltaTime
	{
		get
		{
			// While waiting for the next task, this returns a fixed step of 1 instead of frame
			// time.
			if (MainGame.me.m_bWaitUntilNextTask) {
				return 1;
			}

			return UnityEngine.Time.deltaTime * MainGame.me.Game.m_fGameSpeed;
		}
	}
    
    
	public void Update(float dt)
	{
        // The speed is updated before the clock advances, so this frame already uses the ramped
        // multiplier; GameplayTime accumulates dt without scaling.
        UpdateSpeed();
		this.GameplayTime += dt;
		this.Time = this.Time.AddSeconds(dt * this.m_fGameSpeed);
        UpdateSky();
    }

    private void UpdateSky()
    {
        // Maps the game day, 6:00 to 22:00, onto sky hours 8 to 19.45. For example, 14:00 gives
        // (14-6)/16=0.5 and a sky hour of 8+11.45*0.5=13.725. Times outside the day extrapolate
        // beyond that range. timeOfDaySky must be assigned.
        float START = 8;
        float END = 19.45f;
        float RANGE = END - START;

        float DAY_RANGE = GAME_END_HOUR - GAME_START_HOUR;
        float timeFloat = Time.Hour + Time.Minute/60f + Time.Second/3600f;
        float timeProgress = (timeFloat - GAME_START_HOUR)/DAY_RANGE;
        float worldTime = START + RANGE * timeProgress;

        timeOfDaySky.Cycle.Hour = worldTime;
    }

    public void AddDay()
	{
		this.Time = this.Time.AddDays(1.0f);
		// Whatever the current hour, the clock lands on the next calendar day at
		// GAME_START_HOUR:00:00.
		this.Time = new DateTime(Time.Year, Time.Month, Time.Day, GAME_START_HOUR, 0, 0);
		day++;
        Statistics.SetDay(day, true);

        this.UpdateDay();
	}
	
	public void SpeedUp()
	{
		if (this.m_eGameSpeed == EGameSpeed.TimeX20)
		{
			return;
		}
		
		// Speed cannot change while a vehicle or jet bridge is active.
		if (Vehicle.m_xActiveVehicle != null || SkyBridge.m_xActiveJetBridge != null)
		{
			return;
		}

        // Moves to the enum member whose underlying value is one higher.
        this.SetGameSpeed(this.m_eGameSpeed + 1);
    }
	
	public void SlowDown()
	{
		if (this.m_eGameSpeed == EGameSpeed.Pause)
		{
			return;
		}
		
		if (Vehicle.m_xActiveVehicle != null || SkyBridge.m_xActiveJetBridge != null)
		{
			return;
		}

        this.SetGameSpeed(this.m_eGameSpeed - 1);
    }
	
	public void SetGameSpeed(EGameSpeed eSpeed)
	{
		// A repeated speed or a locked pause is ignored, and then neither the tutorial flag nor
		// the sky is touched.
		if (this.m_eGameSpeed == eSpeed || this.m_bGameSpeedPaused)
		{
			return;
		}

        TutorialManager.GetTutorial<ControlsTutorial>().SetTimeSpeedUsed();

		if(eSpeed == EGameSpeed.Pause)
		{
			MainGame.me.StopWaitUntilNextTask();
		}
		
		this.m_eGameSpeed = eSpeed;
		
		UpdateSky();
	}

    public void PauseGameSpeed()
    {
        if (this.m_bGameSpeedPaused)
        {
            return;
        }

        // The speed is saved and set to Pause before the lock flag is raised, because SetGameSpeed
        // returns early once the flag is true.
        m_ePreviousGameSpeed = this.m_eGameSpeed;
        SetGameSpeed(EGameSpeed.Pause);

        this.m_bGameSpeedPaused = true;
    }

    public void ResumeGameSpeed()
    {
        if (!this.m_bGameSpeedPaused)
        {
            return;
        }
        

        // The flag must be cleared first, or SetGameSpeed would ignore the restore.
        this.m_bGameSpeedPaused = false;
        SetGameSpeed(m_ePreviousGameSpeed);
    }

    /// <summary>
    /// Nominal multiplier for display; GetCurrentWorkingSpeed gives the much larger clock rates
    /// actually used.
    /// </summary>
    public float GetCurrentSpeed()
	{
		switch(this.m_eGameSpeed)
		{
			case EGameSpeed.Pause 	: return 0.0f;
			case EGameSpeed.Normal 	: return 1.0f;
			case EGameSpeed.TimeX2 	: return 2.0f;
			case EGameSpeed.TimeX5 	: return 5.0f;
			case EGameSpeed.TimeX10 : return 10.0f;
			case EGameSpeed.TimeX20 : return 20.0f;
		}
		
		return 1.0f;
	}

    /// <summary>
    /// Waiting for the next task forces 20 regardless of the selected speed.
    /// </summary>
    public float GetCurrentWorkingSpeed()
    {
        if (MainGame.me.m_bWaitUntilNextTask)
        {
            return 20.0f;
        }

        switch (this.m_eGameSpeed)
        {
            case EGameSpeed.Pause: return 0.0f;
            case EGameSpeed.Normal: return 1.0f;
            case EGameSpeed.TimeX2: return 20.0f;
            case EGameSpeed.TimeX5: return 50.0f;
            case EGameSpeed.TimeX10: return 100.0f;
            case EGameSpeed.TimeX20: return 200.0f;
        }

        return 1.0f;
    }

    public void UpdateSpeed()
    {
        float desiredSpeed = GetCurrentWorkingSpeed();

        // In wait mode the speed jumps straight to the target with no ramp.
        if (MainGame.me.m_bWaitUntilNextTask)
        {
            m_fGameSpeed = desiredSpeed;
            return;
        }

        // Ramps at 100 units per real second, so going from Normal to TimeX20 (1 to 200) takes
        // about 2 seconds; each branch clamps so it cannot overshoot.
        float dsp = UnityEngine.Time.deltaTime * 100;

        if (this.m_fGameSpeed < desiredSpeed)
        {
            this.m_fGameSpeed += dsp;

            if (this.m_fGameSpeed > desiredSpeed)
            {
                this.m_fGameSpeed = desiredSpeed;
            }
        }

        if (this.m_fGameSpeed > desiredSpeed)
        {
            this.m_fGameSpeed -= dsp;

            if (this.m_fGameSpeed < desiredSpeed)
            {
                this.m_fGameSpeed = desiredSpeed;
            }
        }
    }
	
	public void UpdateDay()
	{
        MainGame.me.RoadNavigation.Clear();
        MainGame.me.PlaneNavigation.Clear();

        PersonnelManager.me.UpdateDay();		
		VehicleManager.me.UpdateDay();
		FlightManager.me.UpdateDay();

        foreach(AICompany ai in MainGame.me.AICompany)
        {
            ai.UpdateDay();
        }

		// Ends every new day paused, with no active flight selected and wait mode turned off.
		this.SetGameSpeed(EGameSpeed.Pause);
		FormManager.me.formFlightList.m_xActiveFlight = null;

		MainGame.me.m_bWaitUntilNextTask = false;
	}

    public void LoadData(GameData gameData)
    {

        this.Money = gameData.money;
        this.Level = gameData.level;
        this.XP = gameData.xp;
        this.Time = gameData.time;
        this.day = gameData.day;
        this.GameStartTime = gameData.gameStartTime;
        this.GameplayTime = gameData.gameplayTime;
        // The enum is parsed from its stored name, with the current value passed as the second
        // argument.
        this.currencyType = TSaveLoadManager.GetEnum(gameData.currencyType, this.currencyType);
    }

    public GameData GetSaveData()
    {
        GameData gameData = new GameData();
        gameData.version = 0;

        gameData.money = this.Money;
        gameData.level = this.Level;
        gameData.xp = this.XP;
        gameData.time = this.Time;
        gameData.day = this.day;
        gameData.gameStartTime = this.GameStartTime;
        gameData.gameplayTime = this.GameplayTime;
        gameData.currencyType = this.currencyType.ToString();

        return gameData;
    }
}
