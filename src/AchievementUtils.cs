/*
 * Extension method that unlocks an Achievement for a profile by passing its ToString text to
 * K20Achievements.UnlockAchievement.
 */
using UnityEngine;

using static Ralleno.Framework20.Profiles;
using K20Achievements = Ralleno.Framework20.Achievements;

public static class AchievementUtils
{
    #region Backwards-compatible dispatch for old-school achievements
    public static void Unlock(this Achievement self, Profile profile)
    {
        K20Achievements.UnlockAchievement(profile, self.ToString());
    }
    #endregion
}
