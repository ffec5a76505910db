/*
 * On non-iOS platforms, puts the forest or desert border material into slot 0 of the
 * PlatformSpecifics on this object and applies it. Underground levels also use desert. Any other
 * level type keeps the existing slot 0 but is still applied. The component then removes itself.
 */
using UnityEngine;

public class BorderThemeManager : MonoBehaviour {
    public Material forestMat;
    public Material desertMat;
    private void Awake() {
        LevelObject.LevelTypes lvlTheme = GameController.levelObj.LevelType;
        if(Utilities.IsiOS)
        {
            return;
        }
        PlatformSpecifics borderMat = GetComponent<PlatformSpecifics>();
        if (borderMat == null)
        {
            Debug.LogError("no platform specifics found...");
            return;
        }
        if (lvlTheme == LevelObject.LevelTypes.forest)
        {
            borderMat.materialPerPlatform[0] = new PlatformSpecifics.MaterialPerPlatform(Platform.All, forestMat);
        }
        else if (lvlTheme == LevelObject.LevelTypes.desert || lvlTheme == LevelObject.LevelTypes.underground)
        {
            borderMat.materialPerPlatform[0] = new PlatformSpecifics.MaterialPerPlatform(Platform.All, desertMat);
        }
        borderMat.ApplyMaterial(Platform.All);
        // Once the material has been applied, this component serves no further purpose.
        Destroy(this);
    }
}
