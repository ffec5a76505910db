/// <summary>
/// Platforms that PlatformSpecifics can match a material to.
/// </summary>
public enum Platform
{
	All,
	Standalone,
	WebPlayer,
	iPhone,
	iPhoneRetina,
	iPad,
	MeeGoNokia
}
