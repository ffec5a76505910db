// Alert types for iPhoneUtilities.ShowAlertOfType (read back by DidDismissWithButtonIndex).
public static class AlertType
{
	public const int GAME_CENTER = 2;
}
