/*
 * Adds XP to the user and reports progress through the current level as a fraction: with level
 * bounds 1000 and 2000 and 1500 XP, it returns 500 / 1000 = 0.5; when the current level's minimum
 * is 0, raw XP is divided by the next minimum.
 */
using Assets.Scripts.Infra;

namespace Assets.Scripts.Managers
{
	public class ExperienceSyncManager : GenericSingleton<ExperienceSyncManager>
	{
		public void AddExperience(long amount)
		{
			if (amount == 0)
			{
				return;
			}

			GenericSingleton<UserDataManager>.Instance.User.Xp += amount;
		}

		public float GetExperiencePercentValue()
		{
			double currentXP = GenericSingleton<UserDataManager>.Instance.User.Xp;
			double nextLevelMinExp = GenericSingleton<UserDataManager>.Instance.NextLevelMinExp;
			double currentLevelMinExp = GenericSingleton<UserDataManager>.Instance.CurrentLevelMinExp;
			if (currentLevelMinExp > 0)
			{
				nextLevelMinExp -= currentLevelMinExp;
				currentXP -= currentLevelMinExp;
			}
			return (float)(currentXP / nextLevelMinExp);
		}
	}
}
