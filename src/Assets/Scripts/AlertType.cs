/// <summary>
/// Holds one integer constant, GAME_CENTER, with the value 2.
/// </summary>
public static class AlertType
{
	public const int GAME_CENTER = 2;
}
