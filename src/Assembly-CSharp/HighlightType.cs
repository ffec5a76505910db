// The value indexes LevelSelect_Overlay.highlightMaterials.
// All (0) darkens the whole overlay, as ResetHighlightArea does with highlightMaterials[0].
public enum HighlightType
{
	All
}
