/// <summary>
/// Three aspect-ratio values with implicit underlying numbers 0, 1 and 2.
/// </summary>
public enum AspectRatios
{
	fourByThree,
	sixteenByNine,
	sixteenByTen
}
