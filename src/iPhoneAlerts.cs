// Alert types for iPhoneUtilities.ShowAlertOfType (read back by DidDismissWithButtonIndex).
public static class iPhoneAlerts
{
	public const int ResetGame = 0;
}
