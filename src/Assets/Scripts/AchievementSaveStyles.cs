/// <summary>
/// Three choices with the values 0, 1 and 2 in order; no behaviour of its own.
/// </summary>
public enum AchievementSaveStyles
{
	Additive,
	Subtractive,
	IfHigher
}
