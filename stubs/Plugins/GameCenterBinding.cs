// Stand-in for GameCenterBinding, the binding of the iOS Game Center plugin (Prime31) in Unity's Plugins folder.
// It holds only the members the game calls. Game Center is Apple's sign-in service and is not on this machine:
// it is not available and no player is signed in, so the player's alias and identifier are empty.
public static class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return false;
	}

	public static string playerAlias()
	{
		return string.Empty;
	}

	public static string playerIdentifier()
	{
		return string.Empty;
	}
}
