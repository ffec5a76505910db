// The value indexes LevelSelect_Overlay.highlightMaterials.
// All (0) darkens the whole overlay, as ResetHighlightArea does with highlightMaterials[0];
// Area cuts the overlay around the bounds given to SetHighlightArea.
public enum HighlightType
{
	All,
	Area
}
