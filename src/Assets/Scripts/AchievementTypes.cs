// The names are the PlayerPrefs keys Achievement stores the values under.
public enum AchievementTypes
{
	createLevelAchievement,
	submitLevelAchievement,
	flipAchievement,
	fuzzyRun,
	highFlier,
	longWheelieAchievement,
	massacreAchievement,
	fuzzyCatchAchievement,
	fuzzyCatchAchievement10,
	fuzzyCatchAchievement50,
	fuzzyCatchAchievement200,
	medals50Achievement,
	medals100Achievement,
	medalsAllAchievement
}
