/// <summary>
/// Holds one integer constant, ResetGame, with the value 0.
/// </summary>
public static class iPhoneAlerts
{
	public const int ResetGame = 0;
}
