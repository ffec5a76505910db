// The prefabs the game loads by name with Resources.Load, built as blank-art assets.
namespace Player
{
	internal static class Prefabs
	{
		public static void Register()
		{
		}
	}
}
