using System;
using System.Collections.Generic;
using UnityEngine;
using Ralleno.Framework20;
using Profile = Ralleno.Framework20.Profiles.Profile;
using File = Ralleno.Framework20.UserData.File;
using FileDefinition = Ralleno.Framework20.UserData.FileDefinition;
using Result = Ralleno.Framework20.UserData.Result;

/// <summary>
/// Holds the player's options and keeps them in the profile's user data file "Options". Loading
/// the options also loads the profile's statistics file.
/// </summary>
public class MainOptionsManager : MonoBehaviour
{
	public static MainOptionsManager me;

	/// <summary>
	/// Defaults until Load has read the profile's file, and again after Unload.
	/// </summary>
	[HideInInspector] public TOptions m_xOptions = new TOptions();
	/// <summary>
	/// True from Load until the statistics and their achievements are loaded.
	/// </summary>
	[HideInInspector] public bool LoadingStatistiscs = false;

	public event Action<bool> OnSaveCompleted;

	private const string OPTIONS_KEY = "Options";
	private static readonly FileDefinition OPTIONS_FILE_DEFINITION = new FileDefinition(fileName: OPTIONS_KEY, showFileNotFound: false, showNoHardwareSpace: true, showProgressDialogue: false, softWriteFail: false, encryptionDefinition: null, ps4Definition: null);
	private static readonly FileDefinition STATISTICS_FILE_DEFINITION = new FileDefinition(fileName: "Statistics", showFileNotFound: false, showNoHardwareSpace: true, showProgressDialogue: false, softWriteFail: false, encryptionDefinition: null, ps4Definition: null);

	private Profile m_xProfile;
	private File m_xFile;

	// Set on construction, so the menu finds it whatever order the scene's Awake calls run in.
	public MainOptionsManager()
	{
		me = this;
	}

	//----------------------------------------------------------
	/// <summary>
	/// Joins the platform's user data read: adds itself to pendingUserDataReads and reports
	/// through Platform.NotifyUserDataReadCompleted once the options are read.
	/// </summary>
	public void Load(Profile profile, List<object> pendingUserDataReads)
	{
		if (m_xFile != null)
		{
			m_xFile.Unmount();
			m_xFile = null;
		}

		m_xProfile = profile;
		LoadingStatistiscs = true;
		pendingUserDataReads.Add(this);

		UserData.RegisterDataType(typeof(TOptions));
		UserData.OnFileMounted += UserData_OnOptionsMounted;
		UserData.OnFileMounted += UserData_OnStatisticsMounted;
		UserData.Mount(profile, null, OPTIONS_FILE_DEFINITION);
		UserData.Mount(profile, null, STATISTICS_FILE_DEFINITION);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Writes the options; OnSaveCompleted tells the outcome (false at once with no profile
	/// loaded).
	/// </summary>
	public void Save()
	{
		if (m_xFile == null)
		{
			if (OnSaveCompleted != null)
			{
				OnSaveCompleted(false);
			}
			return;
		}

		m_xFile.Set(OPTIONS_KEY, m_xOptions, UserData.WriteMode.Serialize);
		m_xFile.OnWriteCompleted += OptionsFile_OnWriteCompleted;
		m_xFile.Write();
	}

	//----------------------------------------------------------
	/// <summary>
	/// Drops the profile and its options; the defaults apply again.
	/// </summary>
	public void Unload(Profile profile)
	{
		if (m_xFile != null)
		{
			m_xFile.Unmount();
			m_xFile = null;
		}

		m_xProfile = null;
		m_xOptions = new TOptions();
		LoadingStatistiscs = false;
	}

	//----------------------------------------------------------
	void UserData_OnOptionsMounted(File file, Result result)
	{
		if (file.filename != OPTIONS_FILE_DEFINITION.fileName)
			return;

		UserData.OnFileMounted -= UserData_OnOptionsMounted;

		if (result.IsSuccess())
		{
			m_xFile = file;
			file.OnReadCompleted += OptionsFile_OnReadCompleted;
			file.Read();
		}
		else
		{
			Platform.NotifyUserDataReadCompleted(this);
		}
	}

	//----------------------------------------------------------
	/// <summary>
	/// A file not yet written keeps the defaults. A stored language is selected again, unless its
	/// file is gone.
	/// </summary>
	void OptionsFile_OnReadCompleted(File file, Result result)
	{
		file.OnReadCompleted -= OptionsFile_OnReadCompleted;

		if (result.IsSuccess())
		{
			m_xOptions = file.Get<TOptions>(OPTIONS_KEY, new TOptions());
		}

		if (!string.IsNullOrEmpty(m_xOptions.m_sLanguage))
		{
			TLocaLanguage xLanguage = LocalizationManager.m_xActiveLanguage;
			if (!LocalizationManager.SelectLanguage(m_xOptions.m_sLanguage))
			{
				LocalizationManager.m_xActiveLanguage = xLanguage;
			}
			LocalizationManager.Update(m_xOptions.m_sLanguage);
		}

		Platform.NotifyUserDataReadCompleted(this);
	}

	//----------------------------------------------------------
	void OptionsFile_OnWriteCompleted(File file, Result result)
	{
		file.OnWriteCompleted -= OptionsFile_OnWriteCompleted;

		if (OnSaveCompleted != null)
		{
			OnSaveCompleted(result.IsSuccess());
		}
	}

	//----------------------------------------------------------
	void UserData_OnStatisticsMounted(File file, Result result)
	{
		if (file.filename != STATISTICS_FILE_DEFINITION.fileName)
			return;

		UserData.OnFileMounted -= UserData_OnStatisticsMounted;

		if (result.IsSuccess())
		{
			file.OnReadCompleted += StatisticsFile_OnReadCompleted;
			file.Read();
		}
		else
		{
			LoadingStatistiscs = false;
		}
	}

	//----------------------------------------------------------
	/// <summary>
	/// Statistics keep the file for their own writes, also when it has not been written yet.
	/// </summary>
	void StatisticsFile_OnReadCompleted(File file, Result result)
	{
		file.OnReadCompleted -= StatisticsFile_OnReadCompleted;

		Statistics.OnInitialized += Statistics_OnInitialized;
		Statistics.Load(m_xProfile, file);
	}

	//----------------------------------------------------------
	void Statistics_OnInitialized(Profile profile, bool success)
	{
		Statistics.OnInitialized -= Statistics_OnInitialized;
		LoadingStatistiscs = false;
	}
}
