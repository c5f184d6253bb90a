// Stand-in for the Ralleno framework's Ralleno.Framework20 Achievements and AchievementData; the library is not available here.
// Unlocked ids are kept in the profile's achievements file (key "Achievements").
using System;
using System.Collections.Generic;
using Profile = Ralleno.Framework20.Profiles.Profile;

namespace Ralleno.Framework20
{
	[Serializable]
	public class AchievementData
	{
		public string id;
	}

	public static class Achievements
	{
		const string KEY = "Achievements";

		public static event Action<Profile, bool> OnAchievementsLoaded;
		internal static void Prune() => OnAchievementsLoaded = Platform.Prune(OnAchievementsLoaded);

		static Dictionary<Profile, UserData.File> s_dFiles = new Dictionary<Profile, UserData.File>();

		public static void Initialize(Build.SKUInfo sku)
		{
		}

		public static void SetAchievementsFile(Profile p, UserData.File f)
		{
			if (p != null) s_dFiles[p] = f;
		}

		// Fills data with one entry per achievement the profile has unlocked.
		public static void LoadAchievements(Profile p, List<AchievementData> data)
		{
			UserData.File xFile = FileOf(p);
			data.Clear();
			foreach (string sId in Unlocked(xFile)) data.Add(new AchievementData { id = sId });
			Platform.Queue(() => OnAchievementsLoaded?.Invoke(p, xFile != null));
		}

		// Recorded in the file now; it reaches the disk with the file's next Write.
		public static void UnlockAchievement(Profile p, string id)
		{
			UserData.File xFile = FileOf(p);
			if (xFile == null) return;
			List<string> asIds = new List<string>(Unlocked(xFile));
			if (asIds.Contains(id)) return;
			asIds.Add(id);
			xFile.Set(KEY, asIds.ToArray(), UserData.WriteMode.Queued);
		}

		static UserData.File FileOf(Profile p) => p != null && s_dFiles.TryGetValue(p, out UserData.File xFile) ? xFile : null;

		static string[] Unlocked(UserData.File xFile) => xFile != null ? xFile.Get(KEY, new string[0]) : new string[0];
	}
}
