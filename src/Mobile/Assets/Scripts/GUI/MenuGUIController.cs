/*
 * Menu-scene GUI controller: it registers itself as both its own static singleton and the shared
 * GUIController instance, and it listens for the persistent controller's Snuggle event. Its screen
 * changes also switch the level list's input and drawing and the play-button glow on only while
 * the "levelselect" screen is shown.
 */
using UnityEngine;

public class MenuGUIController : GUIController
{
    public static MenuGUIController singleton;

#region MonoBehaviour

    void Awake()
    {
        singleton = this;
        GUIController.sharedInstance = this;
    }

    void Start()
    {
        PersistentGameController.Singleton.SnuggleEvent += this.SnuggleSwitchHandler;
        Init();
    }

    void OnDestroy()
    {
        if(PersistentGameController.singleton != null) {
            PersistentGameController.singleton.SnuggleEvent -= this.SnuggleSwitchHandler;
        }
    }

    void SnuggleSwitchHandler()
    {
        // When the Snuggle option turns on while the "legalimmigration" screen is showing, the
        // menu returns to "start".
        if(Options.SnuggleEnabled && this.currentScreen.name == "legalimmigration") {
            GoToScreen("start");
        }
    }

#endregion

    public override void GoToScreen(string screenName)
    {
        base.GoToScreen(screenName);

        if(screenName == "levelselect") {
            LevelSelect.Singleton.playButtonGlowAnimation.Play();
            LevelSelect.Singleton.SnuggleSwitchHandler();
            LevelList.instance.InputEnabled = true;
            LevelList.instance.Draw = true;
        }
        else {
            LevelSelect.Singleton.playButtonGlowAnimation.Stop();
            LevelList.instance.InputEnabled = false;
            LevelList.instance.Draw = false;
        }
    }
}
