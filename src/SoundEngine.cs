/*
 * Plays start, stop and looping run sounds for a Vehicle, with the loop's pitch following engine
 * RPM and its volume ramping in and out. Start adds three AudioSources only when a Vehicle
 * component is present and marks the engine valid. FixedUpdate samples the RPM ratio. Update
 * decides each frame whether sound should run and calls StartSounds or StopSounds, each guarded by
 * isRunning so it acts once per transition. It then applies the ramp, the options volume and the
 * pitch. TClip and SoundEngineDefinition hold clip segments and work out the overlap between
 * neighbouring segments.
 */
using UnityEngine;

[System.Serializable]
public class TClip
{
    public AudioClip Clip;
    public float Start;
    public float End;
    public float Volume = 1.0f;
    public float Pitch = 1.0f;
    [HideInInspector]
    public float m_fFadeIn;
    [HideInInspector]
    public float m_fFadeOut;
}

public class SoundEngineDefinition : MonoBehaviour
{
    public TClip[] Clips;

    public void Setup()
    {
        for (int i = 0; i < Clips.Length; ++i)
        {
            TClip clip = Clips[i];
            // Overlap is measured against neighbours in array order. If the previous clip ends at
            // 2.0 and this one starts at 1.5, this clip gets m_fFadeIn 0.5 and the previous one
            // gets m_fFadeOut 0.5. Where there is no overlap, the fade values are left unchanged.
            if (i > 0)
            {
                TClip prev_clip = Clips[i - 1];
                if (prev_clip.End > clip.Start)
                    clip.m_fFadeIn = prev_clip.End - clip.Start;
            }
            if (i < (Clips.Length - 1))
            {
                TClip next_clip = Clips[i + 1];
                if (next_clip.Start < clip.End)
                    clip.m_fFadeOut = clip.End - next_clip.Start;
            }
        }
    }
}

public class SoundEngine : MonoBehaviour
{
    [Header("Audio Clips")]
    public AudioClip audioStartClip;
    public AudioClip audioStopClip;
    public AudioClip audioRunningClip;

	private AudioSource audioStart;
	private AudioSource audioStop;
	private AudioSource audioRunning;

	private Vehicle vehicleRef;
	private bool isValid;
	private bool isRunning;
	private float runVolumeAmount;
	private float runVolumeRamp;

	[Header("Pitch = Min + RPMPercentage * Range")]
	public float RPMPitchMin = 0.50f;
	public float RPMPitchRange = 1.50f;
	private float enginePctRPM = 0.5f;

	private void Cleanup()
	{
		// Object.Destroy is deferred to the end of the frame, so child indices stay valid while
		// this loop runs.
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild (i);
			if (child.name == "_audio")
			{
				GameObject.Destroy (child.gameObject);
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		// isValid stays false without a Vehicle, which makes Update do nothing.
		isValid = false;
		vehicleRef = GetComponent<Vehicle>();
		if (vehicleRef == null)
			return;

		audioStart = gameObject.AddComponent<AudioSource>();
		audioStart.clip = audioStartClip;
		audioStart.loop = false;
		audioStart.playOnAwake = false;

		audioStop = gameObject.AddComponent<AudioSource>();
        audioStop.clip = audioStopClip;
		audioStop.loop = false;
		audioStop.playOnAwake = false;

		audioRunning = gameObject.AddComponent<AudioSource>();
        audioRunning.clip = audioRunningClip;
		audioRunning.loop = true;
		audioRunning.playOnAwake = false;

		isValid = true;
	}

	void FixedUpdate ()
	{
		if (vehicleRef.m_bActive == false)
		{
			// An inactive vehicle keeps its last RPM ratio unless it is an AI vehicle that is
			// validly driving, the game is unpaused and the vehicle camera is active on it. The
			// same test in Update decides whether it is audible.
			if (MainGame.me.Game.m_eGameSpeed == EGameSpeed.Pause || vehicleRef.m_bAI == false || vehicleRef.m_xAIVehicle.m_xGameAIVehicle.m_bValid == false || vehicleRef.m_xAIVehicle.m_xGameAIVehicle.m_bDriving == false || MainGame.me.VehicleCamera.LastVehicle != vehicleRef || MainGame.me.VehicleCamera.m_xCamera.activeAssociatedCamera() == false)
				return;
		}
		enginePctRPM = vehicleRef.m_fRPM / vehicleRef.TopRPM;
    }
	
	private void StartSounds()
	{
        if (isRunning == true)
            return;

        // The start clip plays only for the active vehicle; an AI vehicle heard through the camera
        // begins with the fading-in loop only.
        if (vehicleRef.m_bActive == true)
		{
			if (MainOptionsManager.me != null && MainOptionsManager.me.m_xOptions != null)
				audioStart.volume = MainOptionsManager.me.m_xOptions.m_xAudio.m_fEffectsVolume * MainOptionsManager.me.m_xOptions.m_xAudio.m_fMainVolume;
			else
				audioStart.volume = 1;
			audioStart.Play ();
		}

		// The loop restarts from silence and rises by 2 per second, reaching full volume after 0.5
		// s.
		runVolumeAmount = 0;
		runVolumeRamp = 2;

        isRunning = true;
    }

	private void StopSounds()
	{
        if (isRunning == false)
            return;

		// The stop clip is played for player vehicles only and is silenced while the main menu is
		// visible; AI vehicles just fade out.
		if (vehicleRef.m_bAI == false)
		{
			if (MainGameMenu.me == null || MainGameMenu.me.MainMenu.m_bVisible == false)
			{
				if (MainOptionsManager.me != null && MainOptionsManager.me.m_xOptions != null)
					audioStop.volume = MainOptionsManager.me.m_xOptions.m_xAudio.m_fEffectsVolume * MainOptionsManager.me.m_xOptions.m_xAudio.m_fMainVolume;
				else
					audioStop.volume = 1;
			}
			else
			{
				audioStop.volume = 0;
			}
			audioStop.Play ();
		}

		// The negative ramp fades the loop down within 0.5 s, and Update stops the source when the
		// volume reaches 0.
		runVolumeRamp = -2;

        isRunning = false;

    }

    // Update is called once per frame
    void Update()
    {
		if (isValid == false)
			return;

		// Active vehicles always sound; an inactive one sounds only while every condition of the
		// test below holds.
		bool stopped = false;
		if (vehicleRef.m_bActive == false)
		{
			if (MainGame.me.Game.m_eGameSpeed == EGameSpeed.Pause || vehicleRef.m_bAI == false || vehicleRef.m_xAIVehicle.m_xGameAIVehicle.m_bValid == false || vehicleRef.m_xAIVehicle.m_xGameAIVehicle.m_bDriving == false || MainGame.me.VehicleCamera.LastVehicle != vehicleRef || MainGame.me.VehicleCamera.m_xCamera.activeAssociatedCamera() == false)
			{
				StopSounds ();
				stopped = true;
			}
		}
		if (stopped == false)
			StartSounds();
		// Play is needed only when the loop was stopped by a finished fade-out or has never
		// started.
		if (audioRunning.isPlaying == false && isRunning == true)
		{
			audioRunning.Play ();
		}

		float optionsScale = 1;
		if (MainOptionsManager.me != null && MainOptionsManager.me.m_xOptions != null)
			optionsScale = MainOptionsManager.me.m_xOptions.m_xAudio.m_fEffectsVolume * MainOptionsManager.me.m_xOptions.m_xAudio.m_fMainVolume;

		// The volume integrates the ramp over frame time and is clamped to 0..1.
		runVolumeAmount += runVolumeRamp * Time.deltaTime;
		if (runVolumeAmount <= 0)
		{
			runVolumeAmount = 0;
			if (audioRunning.isPlaying)
			{
				Debug.Log("Stopping audio");
				audioRunning.Stop ();
			}
		}
		else if (runVolumeAmount > 1)
			runVolumeAmount = 1;

		audioRunning.volume = runVolumeAmount * optionsScale;
		// For example, enginePctRPM 0.5 with the default values gives 0.50 + 0.5 * 1.50 = 1.25.
		audioRunning.pitch = RPMPitchMin + (enginePctRPM * RPMPitchRange);
	}
    
}
