// The value indexes LevelSelect_Overlay.highlightMaterials.
public enum HighlightType
{
	All
}
