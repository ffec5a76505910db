/*
 * Holds game settings as static properties that read PlayerPrefs once, cache the result and write
 * it back on every set. With no stored value, music defaults to on, snuggle to off and Game Center
 * to on.
 */
using UnityEngine;

public class Options {
	
	private static bool musicEnabled = true;
	private static bool musicEnabledSet = false;
	public static bool MusicEnabled{
		get{
			if(!musicEnabledSet){
				musicEnabled = PlayerPrefs.GetInt("music", 1) == 1;
				musicEnabledSet = true;
			}
			return musicEnabled;
		}
		set{
			musicEnabled = value;
			musicEnabledSet = true;
			PlayerPrefs.SetInt("music", musicEnabled?1:0);
		}
	}
	
	private static bool snuggleEnabled = true;
	private static bool snuggleEnabledSet = false;
	public static bool SnuggleEnabled{
		get{
			// On iOS and MeeGo the getter always returns true and ignores the stored value, though
			// the setter still saves it.
			if(Utilities.IsiOS || Utilities.IsMeeGo){
				return true;
			}
			if(!snuggleEnabledSet){
				snuggleEnabled = PlayerPrefs.GetInt("snuggle", 0) == 1;
				snuggleEnabledSet = true;
			}
			return snuggleEnabled;
		}
		set{
			snuggleEnabled = value;
			snuggleEnabledSet = true;
			PlayerPrefs.SetInt("snuggle", snuggleEnabled?1:0);
		}
	}
	
	private static bool gameCenterEnabled = true;
	private static bool gameCenterEnabledSet = false;
	public static bool GameCenterEnabled{
		get{
			// An unavailable Game Center reads as disabled without changing the stored preference.
			if(!GameCenterAvailable){
				return false;	
			}
			if(!gameCenterEnabledSet){
				gameCenterEnabled = PlayerPrefs.GetInt("gameCenter", 1) == 1;
				gameCenterEnabledSet = true;
			}
			return gameCenterEnabled;
		}
		set{
			gameCenterEnabled = value;
			gameCenterEnabledSet = true;
			PlayerPrefs.SetInt("gameCenter", gameCenterEnabled?1:0);
		}
	}
	
	private static bool gameCenterAvailable = true;
	private static bool gameCenterAvailableSet = false;
	/// <summary>
	/// Asks GameCenterBinding once. The setter overrides the cached answer for the session and is
	/// not saved.
	/// </summary>
	public static bool GameCenterAvailable{
		get{
			if(!gameCenterAvailableSet){
				gameCenterAvailable = GameCenterBinding.isGameCenterAvailable();
				gameCenterAvailableSet = true;
			}
			return gameCenterAvailable;
		}
		set{
			gameCenterAvailable = value;
			gameCenterAvailableSet = true;
		}
	}
}
