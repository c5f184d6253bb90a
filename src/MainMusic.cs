using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu and game music plus the UI sound effects. Plays through AudioSources on an object made
/// on first use that lives across scenes; clips come from Resources "Sound/&lt;name&gt;".
/// Volumes follow the options (main × music, main × effects).
/// </summary>
public static class MainMusic
{
	private static GameObject m_xObject;
	private static AudioSource m_xMusic;
	private static Dictionary<ESoundEffect, AudioSource> m_dEffects = new Dictionary<ESoundEffect, AudioSource>();

	//----------------------------------------------------------
	public static void Play(ESoundEffect eEffect)
	{
		if (eEffect == ESoundEffect.None)
			return;

		Init();

		AudioSource xSource;
		if (!m_dEffects.TryGetValue(eEffect, out xSource))
		{
			xSource = m_xObject.AddComponent<AudioSource>();
			xSource.playOnAwake = false;
			xSource.loop = false;
			xSource.clip = Resources.Load<AudioClip>("Sound/" + eEffect.ToString());
			m_dEffects[eEffect] = xSource;
		}

		xSource.volume = EffectsVolume();
		xSource.Play();
	}

	//----------------------------------------------------------
	public static void StartMenuMusic()
	{
		StartMusic("Sound/MenuMusic");
	}

	//----------------------------------------------------------
	public static void StartGameMusic()
	{
		StartMusic("Sound/GameMusic");
	}

	//----------------------------------------------------------
	public static void StopMusic()
	{
		if (m_xMusic != null)
		{
			m_xMusic.Stop();
		}
	}

	//----------------------------------------------------------
	static void StartMusic(string sPath)
	{
		Init();

		m_xMusic.Stop();
		m_xMusic.clip = Resources.Load<AudioClip>(sPath);
		m_xMusic.loop = true;
		m_xMusic.volume = MusicVolume();
		m_xMusic.Play();
	}

	//----------------------------------------------------------
	static void Init()
	{
		if (m_xObject != null)
			return;

		m_xObject = new GameObject("MainMusic");
		Object.DontDestroyOnLoad(m_xObject);
		m_xObject.AddComponent<VolumeFollower>();
		m_xMusic = m_xObject.AddComponent<AudioSource>();
		m_xMusic.playOnAwake = false;
		m_dEffects.Clear();
	}

	//----------------------------------------------------------
	static TAudioOptions Audio()
	{
		return MainOptionsManager.me != null ? MainOptionsManager.me.m_xOptions.m_xAudio : new TAudioOptions();
	}

	static float MusicVolume()
	{
		return Audio().m_fMainVolume * Audio().m_fMusicVolume;
	}

	static float EffectsVolume()
	{
		return Audio().m_fMainVolume * Audio().m_fEffectsVolume;
	}

	/// <summary>
	/// Keeps the running music at the option volume while the sliders move.
	/// </summary>
	private class VolumeFollower : MonoBehaviour
	{
		void Update()
		{
			if (m_xMusic != null)
			{
				m_xMusic.volume = MusicVolume();
			}
		}
	}
}
