/*
 * Scene names as compile-time constants, so scene-loading code shares one spelling of each.
 */
using UnityEngine;

public class LevelNames {

	
	public const string mainMenu = "MainMenu";
	public const string game = "GameLevel";
	public const string levelEditor = "LevelEditorScene";
	public const string levelEditorMenu = "LevelEditorMenu";
	public const string brassMonkeyController = "BrassMonkeyController";
}
